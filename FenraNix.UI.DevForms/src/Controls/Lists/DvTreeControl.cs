/*
 * Adapts the DevExpress TreeList to a list-control interface and binds it in one of two ways: to
 * an ordinary data source, or, when a child-nodes field name is set, to an object graph walked in
 * virtual mode from a hidden sentinel root. In virtual mode the child-node handler stores each
 * child list with an accessor and a snapshot of its items. RefreshItems compares these to choose
 * between a full rebuild and an in-place re-read of cell values, and collection-change
 * notifications feed the same rebuild. A focus request made before load is parked and applied in
 * OnLoadedCore or in the first RefreshItems that finds nodes. Columns are exposed as IListColumn
 * proxies kept in each column's Tag, and editor values are posted on every change. Drag-and-drop
 * defers to arrange interfaces or moves items between child lists, and layout models sync both
 * ways with IListWithLayout sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Menu;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using FenraNix.Utils;
using FenraNix.UI.Components;
using FenraNix.UI.Components.States;
using FenraNix.UI.Components.Styles;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.DevForms.Controls.Menus;
using FenraNix.UI.DevForms.Resources;
using FenraNix.UI.DevForms.Utils;
using FenraNix.UI.Drawing;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Utils;
using FenraNix.UI.WinForms.Windows;

namespace FenraNix.UI.DevForms.Controls.Lists
{
    [DefaultProperty(nameof(DataSource))]
    public class DvTreeControl : TreeList, ITreeListControl
    {
        #region Events

        public event EventHandler DataSourceChanged;
        public event EventHandler FocusedItemChanged;
        public event EventHandler FindFilterTextChanged;
        public event EventHandler<UIItemEventArgs> ItemClick;
        public event EventHandler CustomItemInsert;
        public event EventHandler<UIItemEventArgs> CustomItemDelete;

        #endregion

        #region Fields

        private bool _readOnly;
        private bool _allowEditCollection = true;
        private bool _allowEditItems;
        private string _childNodesFieldName;
        private string _stateImageIndexFieldName;
        private bool _showBorder = true;
        /// <summary>
        /// The data source as the caller set it; in virtual mode base.DataSource holds
        /// _emptyDataSource instead.
        /// </summary>
        private object _realDataSource;
        private string _findFilterText;
        /// <summary>
        /// Sentinel passed to base.DataSource in virtual mode. The child-nodes handler recognizes
        /// it by reference as the request for the root level and resolves the real roots from
        /// _realDataSource.
        /// </summary>
        private readonly object _emptyDataSource = new object();
        /// <summary>
        /// Collections whose CollectionChanged is subscribed. Because this is a set, a list seen
        /// more than once by BindNotifyCollections gets only one handler.
        /// </summary>
        private readonly HashSet<INotifyCollectionChanged> _notifyCollections = new HashSet<INotifyCollectionChanged>();
        /// <summary>
        /// Keyed by each child list handed to the tree in virtual mode. The accessor re-reads that
        /// list from its owner, and the clone is a snapshot of its items taken at that time.
        /// RefreshItems rebuilds when an accessor now returns a different list or the items no
        /// longer match the snapshot.
        /// </summary>
        private readonly Dictionary<IList, (Func<IList> Accessor, IList<object> Clone)> _knownCollections = new Dictionary<IList, (Func<IList>, IList<object>)>();
        /// <summary>
        /// False until the control has loaded, or until RefreshItems has found nodes. While it is
        /// false, FocusedItem reads and writes only _focusedRow and leaves the tree's focus alone.
        /// </summary>
        private bool _focusedRowInitialized;
        private object _focusedRow;
        private IItemStateStyleProvider _stateStyleProvider;
        /// <summary>
        /// Set while RefreshNodeValues rewrites virtual cells, so the list-changed notifications
        /// this causes skip the base handling in OnDataListChanged.
        /// </summary>
        private bool _ignoreOnDataListChanged;
        /// <summary>
        /// Cleared by RaiseInvalidValueException while PostEditor runs. This is how TryPostEditor
        /// learns that validation rejected a value without an exception being thrown.
        /// </summary>
        private bool _tryPostEditorOk;
        /// <summary>
        /// Set after each posted editor value; the next RaiseHiddenEditor consumes it and calls
        /// RefreshItems once.
        /// </summary>
        private bool _pendingRefreshOnEditorClosed;
        /// <summary>
        /// Holds the first row auto-height computed by the base class; CalcNodeAutoHeight returns
        /// this value for every later row.
        /// </summary>
        private int? _calcNodeAutoHeightValue;
        /// <summary>
        /// Focus state captured at BeginUpdate and reported by HasFocus until EndUpdate; null means
        /// the base property is used.
        /// </summary>
        private bool? _hasFocus;
        /// <summary>
        /// Lazily built proxy view of Columns; see ITreeListControl.Columns.
        /// </summary>
        private IList<IListColumn> _columns;

        #endregion

        #region IInnerListControl

        public IControlVisualController VisualController { get; }

        /// <summary>
        /// ReadOnly, AllowEditCollection and AllowEditItems all funnel into RefreshReadOnly. That
        /// method recomputes editability and drag-and-drop together, so setting any one of them
        /// re-applies the effect of the others.
        /// </summary>
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                if (_readOnly != value)
                {
                    _readOnly = value;
                    RefreshReadOnly();
                }
            }
        }
        public bool AllowEditCollection
        {
            get => _allowEditCollection;
            set
            {
                if (_allowEditCollection != value)
                {
                    _allowEditCollection = value;
                    RefreshReadOnly();
                }
            }
        }
        public bool AllowEditItems
        {
            get => _allowEditItems;
            set
            {
                if (_allowEditItems != value)
                {
                    _allowEditItems = value;
                    RefreshReadOnly();
                }
            }
        }
        /// <summary>
        /// Fixed at false; assignments are ignored.
        /// </summary>
        public bool AllowNewItem
        {
            get => false;
            set { }
        }
        public bool AllowSorting
        {
            get => OptionsCustomization.AllowSort;
            set => OptionsCustomization.AllowSort = value;
        }
        /// <summary>
        /// The DevExpress border style is written only when this flag changes, so a BorderStyle set
        /// directly stays in place until the flag flips.
        /// </summary>
        public bool ShowBorder
        {
            get => _showBorder;
            set
            {
                if (_showBorder != value)
                {
                    _showBorder = value;
                    BorderStyle = ShowBorder
                        ? BorderStyles.Default
                        : BorderStyles.NoBorder;
                }
            }
        }
        /// <summary>
        /// RefreshDragAndDrop also writes OptionsView.ShowIndicator, so the value set here is
        /// replaced whenever editability or the data source changes.
        /// </summary>
        public bool ShowIndicator
        {
            get => OptionsView.ShowIndicator;
            set => OptionsView.ShowIndicator = value;
        }

        /// <summary>
        /// Virtual mode is on whenever ChildNodesFieldName is non-empty; nodes then come from the
        /// VirtualTree handlers rather than from base data binding.
        /// </summary>
        public bool IsVirtualMode => !String.IsNullOrEmpty(ChildNodesFieldName);
        public bool AutoExpand { get; set; }
        /// <summary>
        /// Used only in virtual mode when the data source is not an IList: the root object itself
        /// is skipped, and its child list supplies the top level.
        /// </summary>
        public bool SkipRootDataSource { get; set; }
        /// <summary>
        /// Switching into or out of virtual mode swaps the three virtual-tree handlers and
        /// re-points base.DataSource. Leaving virtual mode restores the real source; entering it
        /// sets the sentinel, or null when there is no source. Either way the tree reloads its
        /// nodes.
        /// </summary>
        public string ChildNodesFieldName
        {
            get => _childNodesFieldName;
            set
            {
                if (_childNodesFieldName != value)
                {
                    _childNodesFieldName = value;
                    // The accessor is replaced only for a non-empty name. After the name is
                    // cleared the old accessor remains, but it is read only by the virtual
                    // child-nodes handler, which is detached below.
                    if (!String.IsNullOrEmpty(value))
                        ChildNodesFieldNameAccessor = new DynamicPropertyCache(value);

                    if (String.IsNullOrEmpty(_childNodesFieldName))
                    {
                        VirtualTreeGetChildNodes -= TreeListControl_VirtualTreeGetChildNodes;
                        VirtualTreeGetCellValue -= TreeListControl_VirtualTreeGetCellValue;
                        VirtualTreeSetCellValue -= TreeListControl_VirtualTreeSetCellValue;
                        base.DataSource = _realDataSource;
                    }
                    else
                    {
                        VirtualTreeGetChildNodes += TreeListControl_VirtualTreeGetChildNodes;
                        VirtualTreeGetCellValue += TreeListControl_VirtualTreeGetCellValue;
                        VirtualTreeSetCellValue += TreeListControl_VirtualTreeSetCellValue;
                        base.DataSource = _realDataSource != null ? _emptyDataSource : null;
                    }
                }
            }
        }
        private DynamicPropertyCache ChildNodesFieldNameAccessor { get; set; }
        /// <summary>
        /// The state-image handler is attached only for a non-empty name. RefreshDataSource then
        /// reloads, so existing nodes pick up or drop their state images.
        /// </summary>
        public string StateImageIndexFieldName
        {
            get => _stateImageIndexFieldName;
            set
            {
                if (_stateImageIndexFieldName != value)
                {
                    _stateImageIndexFieldName = value;
                    if (String.IsNullOrEmpty(_stateImageIndexFieldName))
                        GetStateImage -= DvTreeControl_GetStateImage;
                    else
                        GetStateImage += DvTreeControl_GetStateImage;

                    RefreshDataSource();
                }
            }
        }

        public ContextMenuSource ItemMenu { get; set; }
        /// <summary>
        /// Compared by reference. A new provider triggers a repaint, so the state stripe drawn in
        /// TreeListControl_CustomDrawNodeCell_State updates.
        /// </summary>
        public IItemStateStyleProvider ItemStateStyleProvider
        {
            get => _stateStyleProvider;
            set
            {
                if (!ReferenceEquals(_stateStyleProvider, value))
                {
                    _stateStyleProvider = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// A new source (compared with Equals) first tears down collection subscriptions and the
        /// old layout link. It is then bound to base.DataSource according to the mode and a layout
        /// is applied. Finally drag-and-drop and data are refreshed, the tree is optionally
        /// expanded, and DataSourceChanged is raised.
        /// </summary>
        public object DataSource
        {
            get => _realDataSource;
            set
            {
                if (!Equals(_realDataSource, value))
                {
                    // These subscriptions belong to the previous graph; the virtual handler
                    // re-binds lists of the new graph as it loads them.
                    UnbindNotifyCollections();

                    if (_realDataSource is IListWithLayout oldLayoutList)
                        oldLayoutList.LayoutChanged -= DataSource_LayoutChanged;

                    _realDataSource = value;
                    base.DataSource = String.IsNullOrEmpty(ChildNodesFieldName)
                        ? value
                        : value != null
                            ? _emptyDataSource
                            : null;

                    if (_realDataSource is IListWithLayout newLayoutList)
                    {
                        // A layout set while no source existed (_layoutModel) takes precedence
                        // over the one the list carries.
                        Layout = _layoutModel ?? newLayoutList.Layout;
                        newLayoutList.LayoutChanged += DataSource_LayoutChanged;
                    }
                    else if (_layoutModel != null)
                        Layout = _layoutModel;

                    RefreshDragAndDrop();
                    RefreshDataSource();

                    // Expands ten levels deep; deeper nodes stay collapsed.
                    if (AutoExpand)
                        ExpandToLevel(10);

                    DataSourceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Before initialization the parked value is returned. Afterwards, a missing or hidden
        /// focused node falls back to the first visible root, so with nodes present an item can be
        /// reported even when nothing is focused. With no visible node the getter returns null.
        /// </summary>
        public object FocusedItem
        {
            get
            {
                if (!_focusedRowInitialized)
                    return _focusedRow;

                var node = FocusedNode;
                if (node == null || !node.Visible)
                {
                    if (Nodes.Count > 0)
                        node = Nodes.FirstOrDefault(x => x.Visible);
                }

                if (node == null || !node.Visible)
                    return null;

                return GetDataRecordByNode(node);
            }
            set
            {
                if (!_focusedRowInitialized)
                {
                    _focusedRow = value;
                    return;
                }

                // DBNull and null are ignored; they do not clear focus.
                if (value is DBNull)
                    value = null;
                if (value == null)
                    return;

                // Do not use object.Equals because obj can imelemnt it in any way
                if (!ReferenceEquals(FocusedItem, value))
                {
                    // In virtual mode the search may expand and collapse nodes (see
                    // FindNodeByItem); the update block batches those changes.
                    BeginUpdate();

                    try
                    {
                        var node = FindNodeByItem(value);
                        // When no node matches, the value is parked again and
                        // _focusedRowInitialized is reset, so the next RefreshItems that finds
                        // nodes retries; FocusedNode is still set to null below.
                        if (node == null)
                        {
                            _focusedRow = value;
                            _focusedRowInitialized = false;
                        }

                        FocusedNode = node;
                    }
                    finally
                    {
                        EndUpdate();
                    }
                }
            }
        }
        /// <summary>
        /// FindFilterTextChanged is raised before the base filter text is assigned, so handlers see
        /// the new value while the tree is still filtered by the old one.
        /// </summary>
        public string FindFilterText
        {
            get => _findFilterText;
            set
            {
                if (_findFilterText != value)
                {
                    _findFilterText = value;
                    FindFilterTextChanged?.Invoke(this, EventArgs.Empty);
                    base.FindFilterText = _findFilterText;
                }
            }
        }
        public ISectionController SectionController { get; set; }

        public bool ColumnHeadersVisible { get; set; } = true;
        #endregion
        #region Constructor

        public DvTreeControl()
        {
            DevFormsStyleController.Register(this);
            VisualController = new WinFormsControlInfo(this);

            OptionsFilter.FilterMode = FilterMode.Extended;
            OptionsBehavior.EnableFiltering = true;
            OptionsBehavior.ExpandNodesOnFiltering = true;

            // Forwards the base focus event, so FocusedItemChanged fires with the TreeList's own
            // sender and event arguments.
            FocusedNodeChanged += (sender, args) => FocusedItemChanged?.Invoke(sender, args);
            NodeCellStyle += DvTreeControl_NodeCellStyle;
            CustomDrawNodeCell += TreeListControl_CustomDrawNodeCell;
            // Two handlers share CustomDrawNodeCell: the icon painter may mark the event handled,
            // and the second handler paints the state stripe.
            CustomDrawNodeCell += TreeListControl_CustomDrawNodeCell_State;

            OptionsView.AutoWidth = WinFormsSettings.Current.ColumnsAutoWidth;
            OptionsBehavior.ImmediateEditor = true;
            OptionsBehavior.EditorShowMode = TreeListEditorShowMode.MouseDownFocused;
            OptionsNavigation.AutoMoveRowFocus = true;
            OptionsNavigation.UseTabKey = true;
            OptionsNavigation.MoveOnEdit = true;
            OptionsNavigation.EnterMovesNextColumn = true;

            // Both editability flags start from the base Editable option, overriding the field
            // initializer of _allowEditCollection.
            _allowEditItems = OptionsBehavior.Editable;
            _allowEditCollection = OptionsBehavior.Editable;
        }

        #endregion
        #region Cleanup

        /// <summary>
        /// Detaches from notifying collections and from the layout source, then forgets the real
        /// source; base.DataSource is left as it is.
        /// </summary>
        void IControlWithCleanupBindings.CleanupBindings()
        {
            UnbindNotifyCollections();

            if (_realDataSource is IListWithLayout layoutList)
                layoutList.LayoutChanged -= DataSource_LayoutChanged;
            _realDataSource = null;
        }

        #endregion
        /// <summary>
        /// Applies a focus request made before load. The parked item is cleared and then set
        /// through FocusedItem, which is now initialized and searches the tree; if no node matches,
        /// the setter parks it again.
        /// </summary>
        protected override void OnLoadedCore()
        {
            base.OnLoadedCore();

            if (!_focusedRowInitialized)
            {
                _focusedRowInitialized = true;
                if (_focusedRow != null)
                {
                    var item = _focusedRow;
                    _focusedRow = null;
                    FocusedItem = item;
                }
            }
        }
        /// <summary>
        /// The whole tree is rebuilt outside virtual mode, or when any known child list has been
        /// replaced on its owner or its items differ from the snapshot. Otherwise each node's cells
        /// are re-read, and layout is recalculated only if some value changed. For example,
        /// renaming an item takes the in-place path. Adding an item to a plain List&lt;T&gt;, which
        /// raises no notification, differs from the snapshot and forces a rebuild.
        /// </summary>
        public void RefreshItems()
        {
            if (!IsVirtualMode || _knownCollections.Any(x => !ReferenceEquals(x.Key, x.Value.Accessor()) || !x.Key.Cast<object>().SequenceEqual(x.Value.Clone)))
            {
                RebuildAllTree();
            }
            else
            {
                var requireRefreshLayout = false;
                foreach (var item in Nodes)
                    requireRefreshLayout |= RefreshNodeValues(item);

                if (requireRefreshLayout)
                    base.LayoutChanged();
            }

            // Completes a focus request parked before nodes existed; the request is consumed even
            // when no node matches.
            if (Nodes.Count > 0 && !_focusedRowInitialized)
            {
                var item = _focusedRow;
                _focusedRow = null;
                _focusedRowInitialized = true;

                var node = FindNodeByItem(item);
                if (node != null)
                    FocusedNode = node;
            }
        }
        /// <summary>
        /// Keeps the scroll position across RefreshDataSource by restoring the top visible node
        /// index.
        /// </summary>
        private void RebuildAllTree()
        {
            var top = TopVisibleNodeIndex;

            RefreshDataSource();

            TopVisibleNodeIndex = top;
        }
        /// <summary>
        /// Returns whether any cell of the node or its descendants changed. The focused cell of an
        /// open editor is skipped so the user's pending input is not overwritten.
        /// </summary>
        private bool RefreshNodeValues(TreeListNode node)
        {
            var focusedColumn = FocusedColumn;
            var focusedNode = FocusedNode;
            var editor = ActiveEditor;

            bool RefreshCore(TreeListNode n)
            {
                var changed = false;

                foreach (var column in Columns)
                {
                    if (editor == null || column != focusedColumn || n != focusedNode)
                    {
                        // Once a change is known for this node, the remaining cells are refreshed
                        // without the before-and-after comparison.
                        if (changed)
                            RefreshVirtualCellCore(n, column);
                        else
                        {
                            var previousValue = GetRowCellValue(n, column);
                            RefreshVirtualCellCore(n, column);
                            var currentValue = GetRowCellValue(n, column);
                            changed = !Equals(previousValue, currentValue);
                        }
                    }
                }

                // Children are refreshed even when the parent already changed, and their results
                // are OR-ed in.
                foreach (var child in n.Nodes)
                    changed |= RefreshCore(child);

                return changed;
            }

            // The flag is reset in finally, so an exception during a refresh does not leave
            // list-change handling switched off.
            _ignoreOnDataListChanged = true;

            try
            {
                return RefreshCore(node);
            }
            finally
            {
                _ignoreOnDataListChanged = false;
            }
        }
        /// <summary>
        /// Drops list-change notifications while RefreshNodeValues runs; all others go to the base
        /// class.
        /// </summary>
        protected override void OnDataListChanged(object sender, ListChangedEventArgs e)
        {
            if (!_ignoreOnDataListChanged)
                base.OnDataListChanged(sender, e);
        }

        /// <summary>
        /// Called by the tree for the sentinel root and for each node whose children it needs. A
        /// root request clears _knownCollections because the whole tree is being loaded again. The
        /// chosen accessor is run once to get the children and kept, with a snapshot of the items,
        /// for RefreshItems.
        /// </summary>
        private void TreeListControl_VirtualTreeGetChildNodes(object sender, VirtualTreeGetChildNodesInfo e)
        {
            if (ReferenceEquals(e.Node, _emptyDataSource))
                _knownCollections.Clear();

            Func<IList> accessor = null;
            if (ReferenceEquals(e.Node, _emptyDataSource))
            {
                // Root resolution: an IList source gives the top-level items directly; with
                // SkipRootDataSource, the root's child-field list does; otherwise the single root
                // object is wrapped in a one-item list.
                if (_realDataSource is IList)
                    accessor = () => (IList)_realDataSource;

                else if (SkipRootDataSource)
                    accessor = () => PropertyUtils.GetValue(_realDataSource, ChildNodesFieldName) as IList;

                else
                {
                    // The wrapper is created once per request and captured by the accessor, which
                    // returns that same instance, so RefreshItems does not see it as replaced.
                    var ds = new List<object> { _realDataSource };
                    accessor = () => ds;
                }
            }
            else if (ChildNodesFieldNameAccessor != null)
                accessor = () => ChildNodesFieldNameAccessor.GetValue(e.Node) as IList;

            // A child value that is not an IList, or a null property value, gives the node no
            // children.
            e.Children = accessor != null ? accessor() : null;
            if (e.Children != null)
                _knownCollections[e.Children] = (accessor, e.Children.Cast<object>().ToList());

            if (e.Children is INotifyCollectionChanged list)
                BindNotifyCollections(list);

            // Columns are built on the first load; later calls return at once because columns
            // already exist.
            PopulateColumnsInternal();
        }
        /// <summary>
        /// Cells are read through the column's cached property accessor; a column without one shows
        /// the node's default string form.
        /// </summary>
        private void TreeListControl_VirtualTreeGetCellValue(object sender, VirtualTreeGetCellValueInfo e)
        {
            var col = (CustomTreeListColumn)e.Column;

            e.CellData = col.FieldAccessor == null
                ? DataHelper.ToStringDefault(e.Node)
                : col.FieldAccessor.GetValue(e.Node);
        }
        /// <summary>
        /// Writes through the node's property descriptor and skips unknown or read-only properties.
        /// The focused cell is refreshed later through BeginInvoke, after the tree has finished its
        /// own set-value processing.
        /// </summary>
        private void TreeListControl_VirtualTreeSetCellValue(object sender, VirtualTreeSetCellValueInfo e)
        {
            if (!String.IsNullOrEmpty(e.Column.FieldName))
            {
                var property = TypeDescriptor.GetProperties(e.Node).Find(e.Column.FieldName, false);
                if (property != null && !property.IsReadOnly)
                {
                    property.SetValue(e.Node, e.NewCellData);

                    BeginInvoke(new Action(() =>
                    {
                        var node = FocusedNode;
                        var column = FocusedColumn;

                        if (node != null && column != null)
                            RefreshCell(node, column);
                    }));
                }
            }
        }

        /// <summary>
        /// Editing requires AllowEditItems and not ReadOnly; AllowEditCollection takes no part here
        /// and governs only drag-and-drop. For example, ReadOnly false with AllowEditItems true
        /// gives Editable true and the ReadOnly option false.
        /// </summary>
        private void RefreshReadOnly()
        {
            OptionsBehavior.Editable = _allowEditItems && !_readOnly;
            OptionsBehavior.ReadOnly = !OptionsBehavior.Editable;
            RefreshDragAndDrop();
        }

        /// <summary>
        /// Returns true only if PostEditor neither throws nor triggers RaiseInvalidValueException.
        /// The flag is set before the call so that override can clear it.
        /// </summary>
        private bool TryPostEditor()
        {
            _tryPostEditorOk = true;
            try
            {
                PostEditor();
            }
            catch
            {
                return false;
            }

            return _tryPostEditorOk;
        }
        protected override void RaiseInvalidValueException(InvalidValueExceptionEventArgs e)
        {
            _tryPostEditorOk = false;
            base.RaiseInvalidValueException(e);
        }
        /// <summary>
        /// Every change in the active editor is posted at once, so values reach the item while the
        /// user types; the refresh of other cells waits until the editor closes.
        /// </summary>
        protected override void OnActiveEditor_ValueChanged(object sender, EventArgs e)
        {
            base.OnActiveEditor_ValueChanged(sender, e);

            TryPostEditor();

            _pendingRefreshOnEditorClosed = true;
        }
        /// <summary>
        /// Runs RefreshItems once after the editor closes, so values derived from the edited one
        /// are re-read once rather than on every keystroke.
        /// </summary>
        protected override void RaiseHiddenEditor()
        {
            base.RaiseHiddenEditor();

            if (_pendingRefreshOnEditorClosed)
            {
                _pendingRefreshOnEditorClosed = false;
                RefreshItems();
            }
        }

        /// <summary>
        /// Subscriptions added here are dropped together by UnbindNotifyCollections when the data
        /// source changes or bindings are cleaned up.
        /// </summary>
        public void BindNotifyCollections(INotifyCollectionChanged collection)
        {
            if (_notifyCollections.Add(collection))
                collection.CollectionChanged += Collection_CollectionChanged;
        }
        public void UnbindNotifyCollection(INotifyCollectionChanged collection)
        {
            if (_notifyCollections.Remove(collection))
                collection.CollectionChanged -= Collection_CollectionChanged;
        }
        public void UnbindNotifyCollections()
        {
            foreach (var c in _notifyCollections)
                c.CollectionChanged -= Collection_CollectionChanged;

            _notifyCollections.Clear();
        }

        /// <summary>
        /// The stored snapshot of a known list is updated before the rebuild, so a later
        /// RefreshItems compares against the current contents.
        /// </summary>
        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is IList list && _knownCollections.TryGetValue(list, out var v))
                _knownCollections[list] = (v.Accessor, list.Cast<object>().ToList());
            RebuildAllTree();
        }
        /// <summary>
        /// The index is read from the record by reflection each time the tree asks for it; the
        /// property must hold a boxed int for the cast to succeed.
        /// </summary>
        private void DvTreeControl_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            var row = GetDataRecordByNode(e.Node);
            if (row == null)
                return;

            e.NodeImageIndex = (int)PropertyUtils.GetValue(row, StateImageIndexFieldName);
        }

        /// <summary>
        /// Drag-and-drop and the row indicator follow AllowEditCollection. The four drag handlers
        /// are added or removed only when AllowDrop actually changes, so repeated calls do not
        /// attach them twice.
        /// </summary>
        private void RefreshDragAndDrop()
        {
            var oldAllowListDrop = AllowDrop;
            var newAllowListDrop = AllowEditCollection;
            AllowDrop = newAllowListDrop;
            OptionsDragAndDrop.DragNodesMode = newAllowListDrop ? DragNodesMode.Single : DragNodesMode.None;
            OptionsView.ShowIndicator = newAllowListDrop;

            if (oldAllowListDrop != newAllowListDrop)
            {
                if (newAllowListDrop)
                {
                    DragDrop += TreeListControl_DragDrop;
                    DragLeave += TreeListControl_DragLeave;
                    DragOver += TreeListControl_DragOver;
                    GiveFeedback += TreeListControl_GiveFeedback;
                }
                else
                {
                    DragDrop -= TreeListControl_DragDrop;
                    DragLeave -= TreeListControl_DragLeave;
                    DragOver -= TreeListControl_DragOver;
                    GiveFeedback -= TreeListControl_GiveFeedback;
                }
            }
        }
        /// <summary>
        /// The data is reloaded only when MoveOrCheck reports that the drop succeeded.
        /// </summary>
        private void TreeListControl_DragDrop(object sender, DragEventArgs e)
        {
            var args = e.GetDXDragEventArgs(this);

            if (MoveOrCheck(args, false))
                RefreshDataSource();

            SetDefaultCursor();
        }
        private void TreeListControl_DragLeave(object sender, EventArgs e)
        {
            SetDefaultCursor();
        }
        /// <summary>
        /// A drag with no source node offers Copy when it is over a column header or a target node.
        /// MoveOrCheck in check-only mode then vetoes positions the data cannot accept.
        /// </summary>
        private void TreeListControl_DragOver(object sender, DragEventArgs e)
        {
            var args = e.GetDXDragEventArgs(this);
            if (args.Node == null)
            {
                if (args.HitInfo.HitInfoType == HitInfoType.Column || args.TargetNode != null)
                    args.Effect = DragDropEffects.Copy;
                else
                    args.Effect = DragDropEffects.None;
            }

            if (!MoveOrCheck(args, true))
                args.Effect = DragDropEffects.None;

            SetDragCursor(args.Effect);
        }
        /// <summary>
        /// Turns off the default drag cursors so the Cursor set by SetDragCursor is shown.
        /// </summary>
        private static void TreeListControl_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
        }
        /// <summary>
        /// Strategies are tried in order: an IListArrangeSupport data source, an
        /// INodeArrangeSupport item, a parent-key reassignment, then a move between child lists.
        /// With onlyCheck true nothing is changed. DragInsertPosition.None returns true without any
        /// check.
        /// </summary>
        private bool MoveOrCheck(DXDragEventArgs args, bool onlyCheck)
        {
            if (args.DragInsertPosition == DragInsertPosition.None)
                return true;

            var item = GetDataRecordByNode(args.Node);
            if (item == null)
                return false;

            var target = GetDataRecordByNode(args.TargetNode);
            if (target == null)
                return false;

            // Insert position maps to an operation: AsChild is Copy, Before is MoveBefore, and
            // After or any other position is MoveAfter.
            var operation = ListArrangeOperation.MoveAfter;
            if (args.DragInsertPosition == DragInsertPosition.AsChild)
                operation = ListArrangeOperation.Copy;
            else if (args.DragInsertPosition == DragInsertPosition.Before)
                operation = ListArrangeOperation.MoveBefore;

            if (DataSource is IListArrangeSupport arrangeSupport)
            {
                if (!onlyCheck)
                    return arrangeSupport.Arrange(operation, item, target);
                return arrangeSupport.CanArrange(operation, item, target);
            }

            if (item is INodeArrangeSupport itemArrangeSupport)
            {
                if (!onlyCheck)
                    return itemArrangeSupport.Arrange(operation, target);
                return itemArrangeSupport.CanArrange(operation, target);
            }

            // This branch is taken when either ChildNodesFieldName or ParentFieldName is empty;
            // the child-list move below needs both to be set.
            if (String.IsNullOrEmpty(ChildNodesFieldName) || String.IsNullOrEmpty(ParentFieldName))
            {
                // Dropping an item as a child in a key/parent layout sets the item's parent field
                // to the target's key. Only the check path returns true here; the drop path
                // assigns the key and then falls through to false.
                if (!String.IsNullOrEmpty(KeyFieldName) && !String.IsNullOrEmpty(ParentFieldName) && operation == ListArrangeOperation.Copy)
                {
                    var parentProperty = TypeUtils.GetProperty(item, ParentFieldName);
                    var keyProperty = TypeUtils.GetProperty(target, KeyFieldName);
                    if (keyProperty?.GetMethod != null && parentProperty.SetMethod != null)
                    {
                        if (onlyCheck)
                            return true;

                        parentProperty.SetValue(item, keyProperty.GetValue(target));
                    }
                }

                return false;
            }

            // Both the source and the destination list must allow adding and removing.
            var sourceCollection = this.GetOwnerCollection(item);
            if (sourceCollection == null)
                return false;
            if (!sourceCollection.AllowAdd() || !sourceCollection.AllowRemove())
                return false;

            var destinationCollection =
                args.DragInsertPosition == DragInsertPosition.AsChild
                    ? this.GetChildCollection(target)
                    : this.GetOwnerCollection(target);

            if (destinationCollection == null)
                return false;
            if (!destinationCollection.AllowAdd() || !destinationCollection.AllowRemove())
                return false;

            if (!onlyCheck)
            {
                // The item is removed before the index is computed, so IndexOf measures the
                // destination after removal. For example, with the target at index 2, After
                // inserts at 3, Before at 2, and AsChild at 0 of the target's child list.
                sourceCollection.Remove(item);

                var index = args.DragInsertPosition == DragInsertPosition.AsChild
                    ? 0
                    : args.DragInsertPosition == DragInsertPosition.After
                        ? destinationCollection.IndexOf(target) + 1
                        : destinationCollection.IndexOf(target);

                destinationCollection.Insert(index, item);
            }

            return true;
        }
        private void SetDefaultCursor()
        {
            Cursor = Cursors.Default;
        }
        /// <summary>
        /// Move and Copy both show the hand cursor; other effects leave the cursor unchanged.
        /// </summary>
        private void SetDragCursor(DragDropEffects e)
        {
            if (e == DragDropEffects.Move)
                Cursor = Cursors.Hand;
            else if (e == DragDropEffects.Copy)
                Cursor = Cursors.Hand;
            else if (e == DragDropEffects.None)
                Cursor = Cursors.No;
        }

        /// <summary>
        /// When an item is focused, Return is marked as an input key, so it reaches OnKeyDown
        /// instead of being processed as a dialog key.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.IsInputKey)
                return;

            if (e.KeyData == Keys.Return && FocusedItem != null)
                e.IsInputKey = true;
        }
        /// <summary>
        /// Return, Insert and Delete are routed to ItemClick, CustomItemInsert and
        /// CustomItemDelete, and are marked handled only when a handler exists; base processing
        /// still runs for them. Up and Down skip the base handler when this control moved the focus
        /// itself.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Return:
                    if (FocusedItem is { } ent && OnRowEnter(ent))
                        e.Handled = true;

                    break;

                case Keys.Insert:
                    if (OnCustomRowInsert())
                        e.Handled = true;

                    break;
                case Keys.Delete:
                    if (FocusedItem is { } ent2 && OnCustomRowDelete(ent2))
                        e.Handled = true;

                    break;

                case Keys.Up:
                    if (NavigateUp())
                        return;

                    break;
                case Keys.Down:
                    if (NavigateDown())
                        return;

                    break;
            }

            base.OnKeyDown(e);
        }
        /// <summary>
        /// A single left click on an editable check-box cell focuses it, opens the editor and
        /// toggles the value, so no second click is needed; the DevExpress mouse arguments are then
        /// marked handled.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            var info = CalcHitInfo(e.Location);
            if (!info.InRowCell)
                return;

            if (e.Button == MouseButtons.Left
                && info.Column.RealColumnEdit is RepositoryItemCheckEdit
                && info.Column.RealColumnEdit.Editable)
            {
                FocusedNode = info.Node;
                FocusedColumn = info.Column;

                ShowEditor();

                if (ActiveEditor is CheckEdit checkEdit)
                {
                    checkEdit.Toggle();
                    DXMouseEventArgs.GetMouseArgs(e).Handled = true;
                }
            }
        }
        /// <summary>
        /// Double-clicking the row indicator raises ItemClick for that row; base handling follows
        /// in every case.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            var info = CalcHitInfo(e.Location);
            if (info.HitInfoType == HitInfoType.RowIndicator)
            {
                var row = GetDataRecordByNode(info.Node);
                if (row != null)
                    OnRowEnter(row);
            }

            base.OnMouseDoubleClick(e);
        }
        /// <summary>
        /// On mouse up in a hyperlink column that has a link provider, the row's link goes to the
        /// SectionController, and the asynchronous call is not awaited. If the provider, node,
        /// controller or link is missing, the method returns without doing anything.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            var info = CalcHitInfo(e.Location);
            if (!info.InRowCell)
                return;

            if (info.Column.ColumnEdit is RepositoryItemHyperLinkEdit)
            {
                var linkProvider = GetColumn(info.Column)?.CustomLinkProvider;
                if (linkProvider == null)
                    return;

                var node = info.Node;
                if (node == null)
                    return;

                var controller = SectionController;
                if (controller == null)
                    return;

                var row = GetDataRecordByNode(node);
                var link = linkProvider.GetLink(row);
                if (link == null)
                    return;

                controller.ExecuteLinkAsync(link);
            }
        }

        /// <summary>
        /// Shift+Space opens a popup editor's dropdown. Up and Down inside an editor move between
        /// rows, the same way OnKeyDown handles them.
        /// </summary>
        protected override void RaiseEditorKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Space | Keys.Shift) && ActiveEditor is PopupBaseEdit popup)
            {
                popup.ShowPopup();
                e.Handled = true;
                return;
            }

            if (e.KeyData == Keys.Up && NavigateUp())
            {
                e.Handled = true;
                return;
            }
            if (e.KeyData == Keys.Down && NavigateDown())
            {
                e.Handled = true;
                return;
            }

            base.RaiseEditorKeyDown(e);
        }

        /// <summary>
        /// Moves focus to the previous visible row in the same column, after posting the editor. It
        /// returns false at the top row, with no focused column, or when posting fails; in those
        /// cases focus stays and the key goes to normal handling.
        /// </summary>
        private bool NavigateUp()
        {
            var node = FocusedNode;
            var column = FocusedColumn;
            if (node?.PrevVisibleNode != null && column != null)
            {
                if (!TryPostEditor())
                    return false;

                var col = column;
                FocusedNode = node.PrevVisibleNode;
                FocusedColumn = col;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Mirror of NavigateUp, moving toward the next visible node.
        /// </summary>
        private bool NavigateDown()
        {
            var node = FocusedNode;
            var column = FocusedColumn;
            if (node?.NextVisibleNode != null && column != null)
            {
                if (!TryPostEditor())
                    return false;

                var col = column;
                FocusedNode = node.NextVisibleNode;
                FocusedColumn = col;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises ItemClick through BeginInvoke, so handlers run after the current input message
        /// completes; the return value only tells whether a handler was subscribed.
        /// </summary>
        internal bool OnRowEnter(object item)
        {
            if (ItemClick is { } handler)
            {
                BeginInvoke(new Action(() => handler(this, new UIItemEventArgs(item))));
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same deferred pattern as OnRowEnter, used for the Insert key.
        /// </summary>
        private bool OnCustomRowInsert()
        {
            if (CustomItemInsert is { } handler)
            {
                BeginInvoke(new Action(() => handler(this, EventArgs.Empty)));
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same deferred pattern as OnRowEnter, used for the Delete key with the focused item.
        /// </summary>
        private bool OnCustomRowDelete(object item)
        {
            if (CustomItemDelete is { } handler)
            {
                BeginInvoke(new Action(() => handler(this, new UIItemEventArgs(item))));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Custom items are added before the base menu-showing logic runs.
        /// </summary>
        protected override PopupMenuShowingEventArgs OnMenuShowing(TreeListMenu menu, Point p)
        {
            var info = CalcHitInfo(p);

            PrepareMenu(menu, info);

            return base.OnMenuShowing(menu, p);
        }
        /// <summary>
        /// Over a cell, the ItemMenu items are inserted at the top in order, and the first original
        /// item gets a separator. Over the column panel, items go after the column-chooser entry,
        /// found by its localized caption; if that entry is absent, nothing is added.
        /// </summary>
        private void PrepareMenu(TreeListMenu menu, TreeListHitInfo info)
        {
            if (info.InRowCell)
            {
                var items = ItemMenu?.Items;
                if (items != null && items.Count > 0)
                {
                    if (menu.Items.Count > 0)
                        menu.Items[0].BeginGroup = true;

                    var writeItems = FormContextMenuHelper
                        .CreateItems(items, () => new DvContextMenuButton(), () => new DvContextSubMenuButton())
                        .ToList();
                    for (var i = 0; i < writeItems.Count; i++)
                    {
                        var item = (DXMenuItem)writeItems[i];
                        menu.Items.Insert(i, item);
                    }
                }
            }
            else if (info.InColumnPanel)
            {
                var item = menu.Items.FirstOrDefault(x => x.Caption == TreeListLocalizer.Active.GetLocalizedString(TreeListStringId.ColumnChooserMenuCaption));
                if (item != null)
                {
                    var itemIndex = menu.Items.IndexOf(item);

                    if (info.InColumn && info.Column != null)
                    {
                        var c = info.Column;
                        var text = c.OptionsColumn.FixedWidth 
                            ? Strings.TurnOffColumnFixedSize 
                            : Strings.TurnOnColumnFixedSize;

                        menu.Items.Insert(itemIndex + 1, new DXMenuItem(text, (s, e2) =>
                        {
                            c.OptionsColumn.FixedWidth = !c.OptionsColumn.FixedWidth;
                            RefreshColumnSettings();
                        }) { BeginGroup = false });
                    }
                    if (OptionsView.AutoWidth && Columns.Count > 1)
                    {
                        var text = Strings.TurnOffColumnsAutoSize;
                        menu.Items.Insert(itemIndex + 1, new DXMenuItem(text, (s, e2) => TurnOffColumnsAutoSize()) { BeginGroup = true });
                    }
                    // The auto-size item was inserted at the same index as the fixed-width toggle,
                    // after it, so it sits before the toggle. For example, with the chooser at 4
                    // and both items present, auto-size is at 5, the toggle at 6, and Reset at 7.
                    menu.Items.Insert(itemIndex + 3, new DXMenuItem("Reset", (s, e2) => ResetLayout()));
                }
            }
        }

        /// <summary>
        /// A column takes part in the find panel only if the base allows it and its proxy has
        /// UseInSearch; a column without a proxy is excluded.
        /// </summary>
        protected override bool GetAllowFindColumn(TreeListColumn column)
        {
            return base.GetAllowFindColumn(column)
                && (GetColumn(column)?.UseInSearch ?? false);
        }
        /// <summary>
        /// When no column qualifies, the search falls back to all columns instead of matching
        /// nothing.
        /// </summary>
        protected override List<IDataColumnInfo> GetFindToColumnsCollection()
        {
            var colInfo = Columns.Where(GetAllowFindColumn).Cast<IDataColumnInfo>().ToList();
            return colInfo.Count > 0 ? colInfo : Columns.Cast<IDataColumnInfo>().ToList();
        }
        /// <summary>
        /// Every node is expanded before filtering so matches inside collapsed branches are found;
        /// the update and expand-collapse blocks batch these changes.
        /// </summary>
        public override void FilterNodes(TreeListNodes nodes)
        {
            BeginUpdate();
            BeginExpandCollapse();

            ExpandAll();
            base.FilterNodes(nodes);

            EndExpandCollapse();
            EndUpdate();
        }

        /// <summary>
        /// Styles are merged from the record: a cell-style property is used when there is no row
        /// style or when it is not default; otherwise the row style's property is used. The outer
        /// check requires at least one style, so rowStyle is non-null whenever the row branch is
        /// taken. The back color is written to both gradient colors, giving a solid fill.
        /// </summary>
        private void DvTreeControl_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            var dataRow = GetDataRecordByNode(e.Node);
            var rowColorProvider = dataRow as IGridRowObjectStyleProvider;
            var cellColorProvider = dataRow as IGridCellObjectStyleProvider;

            var cellStyle = cellColorProvider?.GetCellStyle(e.Column.FieldName);
            var rowStyle = rowColorProvider?.GetRowStyle();

            if (rowStyle != null || cellStyle != null)
            {
                var bg = cellStyle != null && (rowStyle == null || !cellStyle.BackColor.IsDefault) ? cellStyle.BackColor : rowStyle.BackColor;
                if (!bg.IsDefault)
                {
                    var bgColor = bg.ToColor(e.Appearance.BackColor);
                    e.Appearance.BackColor = bgColor;
                    e.Appearance.BackColor2 = bgColor;
                }

                var fg = cellStyle != null && (rowStyle == null || !cellStyle.ForeColor.IsDefault)
                    ? cellStyle.ForeColor
                    : rowStyle.ForeColor;
                if (!fg.IsDefault)
                    e.Appearance.ForeColor = fg.ToColor(e.Appearance.ForeColor);

                var ft = cellStyle != null && (rowStyle == null || !cellStyle.Font.IsDefault) ? cellStyle.Font : rowStyle.Font;
                if (!ft.IsDefault)
                {
                    // The font chosen above is used; only the style is applied, as a delta on the
                    // current font.
                    var font = ft.ToFont(e.Appearance.Font);
                    e.Appearance.FontStyleDelta = font.Style;
                }
            }

            // Alignment and icon come only from the cell style; the appearance image is replaced
            // with the cell icon's image on every call.
            if (cellStyle != null)
            {
                if (cellStyle.Alignment != null)
                    e.Appearance.TextOptions.HAlignment = DevFormsTypeConverter.ToHorzAlignment(cellStyle.Alignment.Value);
                e.Appearance.Image = cellStyle.Icon.ToImage();
            }
        }

        /// <summary>
        /// Paints an icon in the first visible column. Icon size steps on the smaller of width and
        /// height, each minus 2: a 30×20 cell gives 18, so 16 px, and a 40×34 cell gives 32 px. An
        /// icon-only column's image provider is tried first, then the record's cell-style icon.
        /// When an icon is drawn, any text starts 22 px in, and the event is marked handled so
        /// default painting is skipped.
        /// </summary>
        private void TreeListControl_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.Column.VisibleIndex != 0)
                return;

            var row = GetDataRecordByNode(e.Node);
            if (row == null)
                return;

            // A cell whose value is already an image is left to the default painter.
            if (e.CellValue is Image)
                return;

            if (!(e.Column.Tag is IListColumn cm))
                return;

            Image img = null;
            var maxIconSize = Math.Min(e.Bounds.Width - 2, e.Bounds.Height - 2);
            var iconSize = UIIconSize.Icon16;
            if (maxIconSize >= 64)
                iconSize = UIIconSize.Icon64;
            else if (maxIconSize >= 32)
                iconSize = UIIconSize.Icon32;
            else if (maxIconSize >= 24)
                iconSize = UIIconSize.Icon24;

            if (cm.IsIconOnly && cm.CustomImageProvider != null)
                img = WinFormsTypesConverter.ToImage(cm.CustomImageProvider.GetImage(e.CellValue), (int)iconSize, UIColors.Primary.ToColor(Color.Black));

            if (img == null)
            {
                var cellStyle = (row as IGridCellObjectStyleProvider)?.GetCellStyle(e.Column.FieldName);
                if (cellStyle?.Icon != null)
                    img = WinFormsTypesConverter.ToImage(cellStyle.Icon, (int)iconSize, UIColors.Primary.ToColor(Color.Black));
            }

            if (img != null)
            {
                // With center alignment the icon is centered vertically in the cell; otherwise the
                // top of the cell is used.
                var imageTop = e.Appearance.TextOptions.VAlignment == VertAlignment.Center ? e.Bounds.Y + (e.Bounds.Height - img.Height) / 2 : e.Bounds.Y;
                e.Graphics.DrawImage(img, new Rectangle(e.Bounds.X + 2, imageTop, img.Width, img.Height));

                if (!cm.IsIconOnly)
                    e.Appearance.DrawString(e.Cache, e.CellText, new Rectangle(e.Bounds.X + 22, e.Bounds.Y, e.Bounds.Width - 20, e.Bounds.Height));

                e.Handled = true;
            }
        }
        /// <summary>
        /// Paints a 9 px wide stripe in the provider's state color at x = 13, spanning the height
        /// of the first visible cell; an empty color draws nothing.
        /// </summary>
        private void TreeListControl_CustomDrawNodeCell_State(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.Column.VisibleIndex != 0)
                return;

            if (ItemStateStyleProvider is not IItemStateStyleProvider styleProvider)
                return;

            var row = GetDataRecordByNode(e.Node);
            if (row == null)
                return;

            var color = styleProvider.GetDataStateColor(row).ToColor(Color.Empty);
            if (color.IsEmpty)
                return;

            using (SolidBrush b = new SolidBrush(color))
                e.Graphics.FillRectangle(b, 13, e.Bounds.Top, 9, e.Bounds.Height);
        }

        /// <summary>
        /// During an update, the focus state captured by BeginUpdate is reported instead of the
        /// live value.
        /// </summary>
        public override bool HasFocus => _hasFocus ?? base.HasFocus;
        /// <summary>
        /// The auto height is computed for the first row and then reused for every row, so all rows
        /// share one height; nothing in this class resets the cached value.
        /// </summary>
        protected override int CalcNodeAutoHeight(RowInfo ri, int nodeHeight, DevExpress.XtraTreeList.Internal.IHeaderObjectCollection headers, bool even, bool includeColumnIndent, AppearanceObject additionalApp)
        {
            if (!_calcNodeAutoHeightValue.HasValue)
            {
                _calcNodeAutoHeightValue = base.CalcNodeAutoHeight(ri, nodeHeight, headers, even, includeColumnIndent, additionalApp);
            }

            return _calcNodeAutoHeightValue.Value;
        }

        /// <summary>
        /// Any EndUpdate clears the captured value, including one that ends a nested update.
        /// </summary>
        public override void BeginUpdate()
        {
            _hasFocus = base.HasFocus;
            base.BeginUpdate();
        }
        public override void EndUpdate()
        {
            base.EndUpdate();
            _hasFocus = null;
        }

        /// <summary>
        /// Auto width is on when headers are hidden, when exactly one column is visible, or when
        /// some visible column is not fixed width. For example, three visible fixed-width columns
        /// with headers shown turn auto width off. With headers hidden and every column fixed, the
        /// fixed flags are cleared so auto width can size the columns.
        /// </summary>
        internal void RefreshColumnSettings()
        {
            var columnHeadersVisible = ColumnHeadersVisible;
            var autoSizeEnabled = columnHeadersVisible && Columns.Count(x => x.Visible) != 1
                ? Columns.Any(x => x.Visible && !x.OptionsColumn.FixedWidth)
                : true;

            OptionsView.ShowColumns = columnHeadersVisible;
            OptionsView.AutoWidth = autoSizeEnabled;

            if (!columnHeadersVisible && autoSizeEnabled)
            {
                if (Columns.All(x => x.OptionsColumn.FixedWidth))
                {
                    foreach (var c in Columns)
                        c.OptionsColumn.FixedWidth = false;
                }
            }
        }
        /// <summary>
        /// Fixing every column leaves no auto-sizable column, so RefreshColumnSettings turns auto
        /// width off, unless headers are hidden or only one column is visible.
        /// </summary>
        private void TurnOffColumnsAutoSize()
        {
            foreach (var col in Columns)
                col.OptionsColumn.FixedWidth = true;

            RefreshColumnSettings();
        }

        /// <summary>
        /// Routed through the internal method, which builds columns from the real data source only
        /// when none exist yet.
        /// </summary>
        public override void PopulateColumns()
        {
            PopulateColumnsInternal();
        }
        private void PopulateColumnsInternal(bool force = false)
        {
            // Columns are made only once, unless forced by Reset; force does nothing when there is
            // no data source.
            if (Columns.Count > 0 || DataSource == null)
            {
                if (!force || DataSource == null)
                    return;
            }

            BeginUpdate();

            try
            {
                // Prevent back to magic size
                OptionsView.AutoWidth = false;

                ((ITreeListControl)this).Columns.Clear();

                // A single non-list source is wrapped in a List of its runtime type, so the column
                // helper sees a list of that item type.
                var items = _realDataSource;
                if (!(items is IList))
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(items.GetType()));
                    list.Add(items);
                    items = list;
                }

                var columns = DataSourceHelperDeprecated.CreateColumnsFromDataSource(items);
                ((ITreeListControl)this).Columns.AddRange(columns);

                RefreshColumnSettings();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// The default editor comes from a shared helper that uses the proxy's attributes; its Tag
        /// points back to this control.
        /// </summary>
        protected override RepositoryItem GetColumnDefaultRepositoryItem(TreeListColumn column)
        {
            var col = GetColumn(column);
            var ri = DvListHelper.GetColumnDefaultRepositoryItem(EditorHelper.DefaultRepository, col, new AttributeCollection(col.Attributes.ToArray()));
            ri.Tag = this;
            return ri;
        }
        /// <summary>
        /// Editing is refused when the proxy column is not editable or its CanWrite rejects the
        /// focused item. If CanWrite throws, the exception is shown through SectionController and
        /// editing is allowed.
        /// </summary>
        protected override bool GetCanShowEditor(int rowIndex, int cellIndex, TreeListColumn column)
        {
            if (!base.GetCanShowEditor(rowIndex, cellIndex, column))
                return false;

            var col = GetColumn(column);
            if (col != null)
            {
                if (!col.Editable)
                    return false;

                if (col.CanWrite != null)
                {
                    var item = FocusedItem;
                    if (item != null)
                    {
                        try
                        {
                            if (!col.CanWrite(item))
                                return false;
                        }
                        catch (Exception exception)
                        {
                            SectionController?.ShowExceptionAsync(exception);
                        }
                    }
                }
            }

            return true;
        }

        #region Helpers

        protected override EditorContainerHelper CreateHelper()
        {
            return new DvContainerHelper(this);
        }

        /// <summary>
        /// Supplies validation arguments that turn off validation through annotation attributes on
        /// the edited object.
        /// </summary>
        private class DvContainerHelper : TreeListContainerHelper
        {
            public DvContainerHelper(TreeList owner)
                : base(owner)
            {
            }
            protected override BaseContainerValidateEditorEventArgs CreateValidateEventArgs(object fValue)
            {
                return new ValidationEventArgs(fValue);
            }

            private class ValidationEventArgs : BaseContainerValidateEditorEventArgs
            {
                public ValidationEventArgs(object fValue) : base(fValue) { }
                protected override bool CanValidateEditorViaAnnotationAttributes()
                {
                    return false;
                }
            }
        }

        #endregion
        #region Columns

        /// <summary>
        /// Created once over Columns. CreateProxyColumn maps each TreeListColumn to its proxy,
        /// CreateSourceColumn builds a TreeListColumn for an added IListColumn, and GetSourceColumn
        /// maps a proxy back to its column.
        /// </summary>
        IList<IListColumn> ITreeListControl.Columns
        {
            get
            {
                if (_columns == null)
                {
                    _columns = ((ColumnsCollection)Columns).ToTransformProxyListFormCollection<TreeListColumn, IListColumn>(
                        CreateProxyColumn,
                        CreateSourceColumn,
                        GetSourceColumn);
                }

                return _columns;
            }
        }
        /// <summary>
        /// Linear search over the proxies; returns null for a column that has none.
        /// </summary>
        public IListColumn GetColumn(TreeListColumn column)
        {
            return ((ITreeListControl)this).Columns.FirstOrDefault(x => ((ProxyColumn)x).SourceColumn == column);
        }

        /// <summary>
        /// Reuses the proxy stored in Tag so each column keeps a single proxy; the ProxyColumn
        /// constructor stores itself there.
        /// </summary>
        private static ProxyColumn CreateProxyColumn(TreeListColumn column)
        {
            return (column.Tag as ProxyColumn) ?? new ProxyColumn(column);
        }
        /// <summary>
        /// Copies the IListColumn members onto a fresh proxy, then writes VisibleIndex and Visible
        /// explicitly after the copy.
        /// </summary>
        private TreeListColumn CreateSourceColumn(IListColumn column)
        {
            var newColumn = new CustomTreeListColumn();
            var newColumnProxy = new ProxyColumn(newColumn);
            CloneHelper.ShallowInterfaceUpdate<IListColumn>(column, newColumnProxy);

            newColumnProxy.VisibleIndex = column.VisibleIndex;
            newColumnProxy.Visible = column.Visible;

            return newColumn;
        }
        private TreeListColumn GetSourceColumn(IListColumn column)
        {
            return (column as ProxyColumn)?.SourceColumn;
        }
        protected override TreeListColumnCollection CreateColumns()
        {
            return new ColumnsCollection(this);
        }

        /// <summary>
        /// Adds the non-generic IList members the proxy list needs; any value passed in must be a
        /// TreeListColumn, or the casts throw.
        /// </summary>
        private class ColumnsCollection : TreeListColumnCollection, IList, ICollection
        {
            public ColumnsCollection(TreeList owner)
                : base(owner) { }
            /// <summary>
            /// Every column created by the collection is a CustomTreeListColumn, which the
            /// ProxyColumn constructor's cast requires.
            /// </summary>
            protected override TreeListColumn CreateColumn()
            {
                return new CustomTreeListColumn();
            }

            #region IList

            public bool IsReadOnly => false;
            public bool IsFixedSize => false;
            /// <summary>
            /// The column is replaced only when a different instance is assigned; assigning the
            /// same column does nothing.
            /// </summary>
            object IList.this[int index]
            {
                get => this[index];
                set
                {
                    if (!ReferenceEquals(this[index], value))
                    {
                        RemoveAt(index);
                        InsertCore(index, (TreeListColumn)value);
                    }
                }
            }

            int IList.Add(object value)
            {
                return Add((TreeListColumn)value);
            }
            bool IList.Contains(object value)
            {
                return IndexOf((TreeListColumn)value) >= 0;
            }
            int IList.IndexOf(object value)
            {
                return IndexOf((TreeListColumn)value);
            }
            void IList.Insert(int index, object value)
            {
                InsertCore(index, (TreeListColumn)value);
            }
            void IList.Remove(object value)
            {
                Remove((TreeListColumn)value);
            }
            void IList.Clear()
            {
                Clear();
            }
            void IList.RemoveAt(int index)
            {
                RemoveAt(index);
            }

            #endregion
        }

        /// <summary>
        /// Most properties read and write the wrapped column directly; Descriptor, Attributes,
        /// CanWrite, ColumnType, GroupIndex, UseInSearch and the providers live only on the proxy.
        /// </summary>
        private class ProxyColumn : IListColumn
        {
            # region Fields

            private RepositoryItem _oldRepository;
            private Type _columnType;
            private ILinkProvider _customLinkProvider;

            #endregion
            #region Properties

            public CustomTreeListColumn SourceColumn { get; }

            public IPropertyDescriptor Descriptor { get; set; }
            public IList<Attribute> Attributes { get; set; } = Array.Empty<Attribute>();
            public Func<object, bool> CanWrite { get; set; }

            public string Name
            {
                get => SourceColumn.Name;
                set => SourceColumn.Name = value;
            }
            public string Caption
            {
                get => SourceColumn.Caption;
                set => SourceColumn.Caption = value;
            }
            /// <summary>
            /// A non-empty name also builds the cached accessor used by the virtual cell handler;
            /// clearing the name keeps the previous accessor.
            /// </summary>
            public string FieldName
            {
                get => SourceColumn.FieldName;
                set
                {
                    SourceColumn.FieldName = value;
                    if (!String.IsNullOrEmpty(value))
                        SourceColumn.FieldAccessor = new DynamicPropertyCache(value);
                }
            }
            public Type ColumnType
            {
                get => _columnType;
                set => _columnType = value;
            }
            /// <summary>
            /// While a link provider is set, assignments are ignored and the hyperlink column keeps
            /// its current AllowEdit.
            /// </summary>
            public bool Editable
            {
                get => SourceColumn.OptionsColumn.AllowEdit;
                set
                {
                    if (CustomLinkProvider == null)
                        SourceColumn.OptionsColumn.AllowEdit = value;
                }
            }
            public bool Visible
            {
                get => SourceColumn.Visible;
                set => SourceColumn.Visible = value;
            }
            public int VisibleIndex
            {
                get => SourceColumn.VisibleIndex;
                set => SourceColumn.VisibleIndex = value;
            }
            public bool Fixed
            {
                get => SourceColumn.Fixed == FixedStyle.Left;
                set => SourceColumn.Fixed = value ? FixedStyle.Left : FixedStyle.None;
            }
            public int GroupIndex { get; set; }
            public bool AutoSize
            {
                get => !SourceColumn.OptionsColumn.FixedWidth;
                set => SourceColumn.OptionsColumn.FixedWidth = !value;
            }
            public int Width
            {
                get => SourceColumn.Width;
                set => SourceColumn.Width = value;
            }
            /// <summary>
            /// Clamped to at least 10, so assigning 4 stores 10.
            /// </summary>
            public int MinimumWidth
            {
                get => SourceColumn.MinWidth;
                set => SourceColumn.MinWidth = Math.Max(10, value);
            }
            public UIAlignment HorizontalAlignment
            {
                get => DevFormsTypeConverter.ToTextAlignment(SourceColumn.AppearanceCell.TextOptions.HAlignment);
                set
                {
                    SourceColumn.AppearanceCell.TextOptions.HAlignment = DevFormsTypeConverter.ToHorzAlignment(value);
                    SourceColumn.AppearanceCell.Options.UseTextOptions = true;
                }
            }
            public UIAlignment VerticalAlignment
            {
                get => DevFormsTypeConverter.ToTextAlignment(SourceColumn.AppearanceCell.TextOptions.VAlignment);
                set
                {
                    SourceColumn.AppearanceCell.TextOptions.VAlignment = DevFormsTypeConverter.ToVertAlignment(value);
                    SourceColumn.AppearanceCell.Options.UseTextOptions = true;
                }
            }
            /// <summary>
            /// The format type follows ColumnType: an empty format gives None, DateTime gives
            /// DateTime, numeric types give Numeric, and anything else gives Custom. ColumnType is
            /// read only at the moment of assignment, so it has to be set before DisplayFormat.
            /// </summary>
            public string DisplayFormat
            {
                get => SourceColumn.Format.FormatString;
                set
                {
                    SourceColumn.Format.FormatString = value;

                    if (String.IsNullOrEmpty(value))
                        SourceColumn.Format.FormatType = FormatType.None;
                    else if (ColumnType == typeof(DateTime))
                        SourceColumn.Format.FormatType = FormatType.DateTime;
                    else if (ColumnType.IsNumericType())
                        SourceColumn.Format.FormatType = FormatType.Numeric;
                    else
                        SourceColumn.Format.FormatType = FormatType.Custom;
                }
            }
            public bool UseInSearch { get; set; } = true;

            public bool IsIconOnly { get; set; }
            public IImageProvider CustomImageProvider { get; set; }
            /// <summary>
            /// Setting a provider swaps in a hyperlink editor and remembers the previous editor;
            /// clearing the provider restores that editor.
            /// </summary>
            public ILinkProvider CustomLinkProvider
            {
                get => _customLinkProvider;
                set
                {
                    if (!ReferenceEquals(_customLinkProvider, value))
                    {
                        _customLinkProvider = value;
                        if (_customLinkProvider == null)
                            SourceColumn.ColumnEdit = _oldRepository;
                        else
                        {
                            _oldRepository = SourceColumn.ColumnEdit;
                            var newRepository = new RepositoryItemHyperLinkEdit();
                            SourceColumn.ColumnEdit = newRepository;
                        }
                    }
                }
            }

            #endregion
            #region Constructor

            /// <summary>
            /// Throws on null, and the column must be a CustomTreeListColumn. The proxy registers
            /// itself in the column's Tag.
            /// </summary>
            public ProxyColumn(TreeListColumn column)
            {
                Guard.ArgumentNotNull(column, nameof(column));

                SourceColumn = (CustomTreeListColumn)column;
                column.Tag = this;
            }

            #endregion
        }

        private class CustomTreeListColumn : TreeListColumn
        {
            public DynamicPropertyCache FieldAccessor { get; set; }
        }
        #endregion
        #region Layout

        public event EventHandler LayoutChanged;
        /// <summary>
        /// Reading builds a new model snapshot each time. A ListLayoutModel set before any data
        /// source exists is kept in _layoutModel and applied when DataSource is set; with a source
        /// present, it is loaded at once. Other values are ignored.
        /// </summary>
        public object Layout
        {
            get => CreateLayoutModel();
            set
            {
                if (value is ListLayoutModel layout)
                {
                    _layoutModel = null;
                    if (_realDataSource == null)
                        _layoutModel = layout;
                    else
                    {
                        LoadLayout(layout);
                    }
                }
            }
        }
        private ListLayoutModel _layoutModel;
        /// <summary>
        /// Reloads the layout when the source list reports a change to its own layout.
        /// </summary>
        private void DataSource_LayoutChanged(object sender, EventArgs e)
        {
            if (_realDataSource is IListWithLayout l)
                Layout = l.Layout;
        }
        /// <summary>
        /// Pushes the current layout to the source list with the handler detached, so the list's
        /// LayoutChanged does not load it back into the control; then raises this control's
        /// LayoutChanged.
        /// </summary>
        internal void OnLayoutChanged()
        {
            if (_realDataSource is IListWithLayout l)
            {
                l.LayoutChanged -= DataSource_LayoutChanged;
                l.Layout = Layout as ListLayoutModel;
                l.LayoutChanged += DataSource_LayoutChanged;
            }

            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Columns are written in visible order, and a negative SortIndex, meaning unsorted,
        /// becomes null.
        /// </summary>
        private ListLayoutModel CreateLayoutModel()
        {
            var model = new ListLayoutModel
            {
                FindVisible = FindPanelVisible,
                FooterVisible = OptionsView.ShowSummaryFooter,
                GroupFooterVisible = OptionsView.ShowRowFooterSummary
            };

            foreach (var col in Columns.OrderBy(x => x.VisibleIndex))
            {
                var columnModel = new ListLayoutColumnModel
                {
                    Name = col.FieldName,
                    SortIndex = col.SortIndex < 0 ? (int?)null : col.SortIndex,
                    SortDescending = col.SortOrder == SortOrder.Descending,
                    Hidden = !col.Visible,
                    AutoSize = !col.OptionsColumn.FixedWidth,
                    Width = col.Width
                };

                model.Columns.Add(columnModel);
            }

            return model;
        }
        /// <summary>
        /// Rebuilds columns from the data source in the model's order. Columns the model names but
        /// the source lacks are dropped, and source columns the model omits are not added. Widths
        /// of 20 or less become 80, so 15 gives 80 while 120 stays 120.
        /// </summary>
        private void LoadLayout(ListLayoutModel model)
        {
            var dataSourceColumns = DataSourceHelperDeprecated.CreateColumnsFromDataSource(DataSource);

            BeginUpdate();

            Columns.Clear();

            FindPanelVisible = model.FindVisible;
            OptionsView.ShowSummaryFooter = model.FooterVisible;
            OptionsView.ShowRowFooterSummary = model.GroupFooterVisible;
            OptionsView.AutoWidth = false;

            foreach (var cm in model.Columns)
            {
                var dsColumn = dataSourceColumns.FirstOrDefault(x => x.FieldName == cm.Name);
                if (dsColumn != null)
                {
                    if (!String.IsNullOrEmpty(cm.Caption))
                        dsColumn.Caption = cm.Caption;

                    // The visible index is the number of columns added so far, so the model's
                    // order becomes the display order.
                    dsColumn.VisibleIndex = Columns.Count;

                    if (cm.Hidden)
                        dsColumn.Visible = false;

                    dsColumn.Width = cm.Width > 20 ? cm.Width : 80;
                    dsColumn.AutoSize = cm.AutoSize;

                    var list = ((ITreeListControl)this).Columns;
                    list.Add(dsColumn);
                    var column = (ProxyColumn)list[list.Count - 1];

                    if (cm.SortDescending)
                        column.SourceColumn.SortOrder = SortOrder.Descending;
                    if (cm.SortIndex.HasValue)
                        column.SourceColumn.SortIndex = cm.SortIndex.Value;
                }
            }

            RefreshColumnSettings();
            EndUpdate();
            ForceInitialize();
            RefreshDataSource();
        }
        /// <summary>
        /// Forces the columns to be rebuilt from the data source, discarding the current layout.
        /// </summary>
        private void ResetLayout()
        {
            PopulateColumnsInternal(true);
            ForceInitialize();
            RefreshDataSource();
        }

        /// <summary>
        /// Matches items by Equals, unlike the reference check in the FocusedItem setter. Loaded
        /// nodes are searched first. In virtual mode, a second pass expands and immediately
        /// collapses each collapsed node so its children load and can be searched, and the node is
        /// left collapsed.
        /// </summary>
        private TreeListNode FindNodeByItem(object item)
        {
            var node = Nodes.Recursive(x => x.Nodes).FirstOrDefault(x => Equals(GetDataRecordByNode(x), item));
            if (node == null && IsVirtualMode)
                node = Nodes.Recursive(x =>
                {
                    if (!x.Expanded)
                    {
                        x.Expanded = true;
                        x.Expanded = false;
                    }

                    return x.Nodes;
                }).FirstOrDefault(x => Equals(GetDataRecordByNode(x), item));
            return node;
        }

        #endregion
        #region ITreeListControl

        object ITreeListControl.StateImageList
        {
            get => StateImageList;
            set => StateImageList = value;
        }

        string ITreeListControl.KeyFieldName
        {
            get => KeyFieldName;
            set => KeyFieldName = value;
        }
        string ITreeListControl.ParentFieldName
        {
            get => ParentFieldName;
            set => ParentFieldName = value;
        }

        #endregion
    }
}
