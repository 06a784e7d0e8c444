/*
 * Shows an object, or a list of named items, as a read-only tree grid of its members, built from
 * FenraNix.UI.Utils.ObjectNode. The grid is created on first handle creation. After that, setting
 * Value or changing Items rebuilds the grid's data source; before the handle exists, rebuilds are
 * skipped and the data is loaded in OnHandleCreated. Each row is a DataSourceItem wrapping one
 * node: it exposes name, value text and type text, an icon index into the image list built in
 * CreateListControl, and children that are built only when first read. Pressing F3 on a row with a
 * non-null value asks UIManager to open that value in a window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Views;

[DefaultProperty(nameof(Value))]
public class ObjectBrowserControl : UserControl, IObjectBrowserControl
{
    #region Fields

    /// <summary>
    /// Stays null until CreateListControl runs on first handle creation.
    /// </summary>
    private ITreeListControl _grid;
    private object _value;

    #endregion

    #region IControl

    public IControlVisualController VisualController { get; }

    #endregion

    #region IObjectBrowserControl

    public object Value
    {
        get => _value;
        set
        {
            // Both sides are typed object, so this is a reference comparison: assigning the same
            // instance does not rebuild, but a freshly boxed equal value does.
            if (_value != value)
            {
                _value = value;
                RefreshDataSource();
            }
        }
    }

    public IList<ObjectBrowserItem> Items { get; }

    public bool ReadOnly
    {
        // The browser is always read-only; the setter ignores its value.
        get => true;
        set { }
    }

    /// <summary>
    /// Both flags are read only when the data source is rebuilt, so changing them alone does not
    /// refresh the grid.
    /// </summary>
    public bool IncludeStaticMembers { get; set; } = true;

    public bool IncludeNonPublicMembers { get; set; } = true;

    #endregion

    #region Constructors

    public ObjectBrowserControl()
    {
        VisualController = new WinFormsControlInfo(this);
        // Any change to Items (add, remove, replace, clear) triggers a rebuild, which is skipped
        // while the handle does not exist.
        Items = new ObservableCollection<ObjectBrowserItem>();
        ((ObservableCollection<ObjectBrowserItem>)Items).CollectionChanged += (s, e) => { RefreshDataSource(); };
    }

    #endregion

    #region Event handlers

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // The first handle creation builds the grid, and that build also loads the data; a
        // recreated handle only reloads the data into the existing grid.
        if (_grid == null)
            CreateListControl();
        else
            RefreshDataSource();
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (keyData == Keys.F3)
        {
            // Only fires when the focused row is a DataSourceItem whose wrapped value is non-null;
            // returning true consumes the key, and any other case falls through to the base
            // handling.
            if (_grid.FocusedItem is DataSourceItem { ObjectValue: { } node })
            {
                UIManager.Post(this, () => { UIManager.ShowWindowAsync(node); });
                return true;
            }
        }

        return base.ProcessCmdKey(ref msg, keyData);
    }

    #endregion

    #region Helpers

    private void CreateListControl()
    {
        // The order of these Add calls fixes the indexes GetNodeIcon returns: 0 class, 1
        // interface, 2 element, 3–8 fields, 9–14 properties. Within each member group the order is
        // private, private static, protected, protected static, public, public static.
        var imageList = new ImageList();
        imageList.Images.Add(ObjectBrowserControlIcons.Class);
        imageList.Images.Add(ObjectBrowserControlIcons.Interface);
        imageList.Images.Add(ObjectBrowserControlIcons.Element);
        imageList.Images.Add(ObjectBrowserControlIcons.FieldPrivate);
        imageList.Images.Add(ObjectBrowserControlIcons.FieldPrivateStatic);
        imageList.Images.Add(ObjectBrowserControlIcons.FieldProtected);
        imageList.Images.Add(ObjectBrowserControlIcons.FieldProtectedStatic);
        imageList.Images.Add(ObjectBrowserControlIcons.FieldPublic);
        imageList.Images.Add(ObjectBrowserControlIcons.FieldPublicStatic);
        imageList.Images.Add(ObjectBrowserControlIcons.PropertyPrivate);
        imageList.Images.Add(ObjectBrowserControlIcons.PropertyPrivateStatic);
        imageList.Images.Add(ObjectBrowserControlIcons.PropertyProtected);
        imageList.Images.Add(ObjectBrowserControlIcons.PropertyProtectedStatic);
        imageList.Images.Add(ObjectBrowserControlIcons.PropertyPublic);
        imageList.Images.Add(ObjectBrowserControlIcons.PropertyPublicStatic);

        // The grid is configured for viewing only, with no new-item row, no editing and no
        // automatic expansion.
        _grid = WinFormsPlatform.Instance.ControlFactory.CreateTreeListControl();
        ((IControlLayoutController)_grid.VisualController).Alignment = ControlLayoutAlignment.Fill;
        _grid.AllowNewItem = false;
        _grid.AllowEditCollection = false;
        _grid.AllowEditItems = false;
        _grid.ShowIndicator = false;
        _grid.AutoExpand = false;

        _grid.StateImageList = imageList;
        // The grid finds each row's icon index and child rows through these DataSourceItem
        // property names, so renaming those properties breaks the binding.
        _grid.StateImageIndexFieldName = nameof(DataSourceItem.ImageIndex);
        _grid.ChildNodesFieldName = nameof(DataSourceItem.Children);
        // Only the Name column takes part in search.
        _grid.Columns.Add(new ListColumn()
        {
            Caption = nameof(DataSourceItem.Name),
            AutoSize = true,
            Editable = false,
            FieldName = nameof(DataSourceItem.Name),
            UseInSearch = true
        });
        _grid.Columns.Add(new ListColumn()
        {
            Caption = nameof(DataSourceItem.Value),
            AutoSize = true,
            Editable = false,
            FieldName = nameof(DataSourceItem.Value),
            UseInSearch = false
        });
        _grid.Columns.Add(new ListColumn()
        {
            Caption = nameof(DataSourceItem.Type),
            AutoSize = true,
            Editable = false,
            FieldName = nameof(DataSourceItem.Type),
            UseInSearch = false
        });
        // This runs from OnHandleCreated, so IsHandleCreated is already true and the data loads
        // before the grid is added.
        RefreshDataSource();

        var control = (Control)_grid;
        Controls.Add(control);
    }

    private void RefreshDataSource()
    {
        // Before the handle exists _grid may still be null; OnHandleCreated loads the data later.
        if (!IsHandleCreated)
            return;
        // With nothing to show, the grid keeps whatever data source it already has.
        if (Value == null && Items.Count == 0)
            return;

        // Value takes precedence over Items. With Value set, the root node itself is not shown and
        // its children become the top rows. Otherwise each item becomes a root row built from its
        // own value and name.
        _grid.DataSource = Value != null
            ? FenraNix.UI.Utils.ObjectNode.Create(Value, null, IncludeStaticMembers, IncludeNonPublicMembers).Children
            .Select(x => new DataSourceItem(x)).ToList()
            : Items.Select(x => new DataSourceItem(FenraNix.UI.Utils.ObjectNode.Create(x.Value, x.Name, IncludeStaticMembers, IncludeNonPublicMembers))).ToList();

        // Only a lone Items root triggers ExpandToLevel(0); with Value set, the top rows are
        // already the members.
        if (Value == null && Items.Count == 1)
            _grid.ExpandToLevel(0);
    }

    #endregion

    #region DataSourceItem

    private class DataSourceItem
    {
        private readonly FenraNix.UI.Utils.ObjectNode m_objectNode;
        private IList<DataSourceItem> m_children;

        public string Name => m_objectNode.Name;

        /// <summary>
        /// A null value gives null text rather than a string.
        /// </summary>
        public string Value => m_objectNode.Value?.ToString();

        internal object ObjectValue => m_objectNode.Value;

        /// <summary>
        /// When the declared type and the runtime type differ, the text reads "runtime (declared)",
        /// for example a field declared as an interface but holding a concrete class.
        /// </summary>
        public string Type => m_objectNode.ValueType == m_objectNode.ValueRealType
            ? m_objectNode.ValueType.GetFullGenericNameOrAlias()
            : $"{m_objectNode.ValueRealType.GetFullGenericNameOrAlias()} ({m_objectNode.ValueType.GetFullGenericNameOrAlias()})";

        public int ImageIndex { get; }

        /// <summary>
        /// The child rows are built on first read and then cached, so the nested tree is only
        /// walked as far as the grid asks for it.
        /// </summary>
        public IList<DataSourceItem> Children => m_children ??= m_objectNode.Children.Select(x => new DataSourceItem(x)).ToList();

        public DataSourceItem(FenraNix.UI.Utils.ObjectNode objectNode)
        {
            m_objectNode = objectNode;
            ImageIndex = GetNodeIcon(objectNode);
        }

        private int GetNodeIcon(FenraNix.UI.Utils.ObjectNode node)
        {
            // Root nodes, which have no parent, get index 7, the public-field icon.
            if (node.Parent == null)
                return 7;

            switch (node.NodeType)
            {
                case ObjectNodeType.Object:
                    return node.ValueType.IsInterface
                        ? 1
                        : 0;
                case ObjectNodeType.Element:
                    return 2;
                case ObjectNodeType.BaseType:
                    return 0;
                case ObjectNodeType.DictionaryEntry:
                    return 2;
                case ObjectNodeType.Interface:
                    return 1;
                case ObjectNodeType.Field:
                    // Protected and FamilyOrAssembly share the protected icons; Private, Assembly
                    // and FamilyAndAssembly share the private icons. A static member uses the next
                    // index, for example a private static field gives 4.
                    switch (node.AccessType)
                    {
                        case ObjectNodeAccessType.Protected:
                        case ObjectNodeAccessType.FamilyOrAssembly:
                            return node.IsStatic
                                ? 6
                                : 5;
                        case ObjectNodeAccessType.Private:
                        case ObjectNodeAccessType.Assembly:
                        case ObjectNodeAccessType.FamilyAndAssembly:
                            return node.IsStatic
                                ? 4
                                : 3;
                        case ObjectNodeAccessType.Public:
                            return node.IsStatic
                                ? 8
                                : 7;
                    }

                    break;
                // Property icons follow the same layout as field icons, shifted by 6.
                case ObjectNodeType.Property:
                    switch (node.AccessType)
                    {
                        case ObjectNodeAccessType.Protected:
                        case ObjectNodeAccessType.FamilyOrAssembly:
                            return node.IsStatic
                                ? 12
                                : 11;
                        case ObjectNodeAccessType.Private:
                        case ObjectNodeAccessType.Assembly:
                        case ObjectNodeAccessType.FamilyAndAssembly:
                            return node.IsStatic
                                ? 10
                                : 9;
                        case ObjectNodeAccessType.Public:
                            return node.IsStatic
                                ? 14
                                : 13;
                    }

                    break;
            }

            // Any other node type or access type gets -1, meaning no icon.
            return -1;
        }
    }

    #endregion
}
