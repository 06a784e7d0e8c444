// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraTreeList.
// The tree list builds nodes with parent/child from its data source (a flat list with key and
// parent fields, a list of rows, or child lists supplied through the VirtualTreeGetChildNodes
// event, a virtual node's children read when it is shown, so that its expander shows only when it
// has any) and shows them in a WinForms DataGridView: a row per shown node under the visible
// columns' captions, the first column indented by the node's level after its expander, and the row
// header as the row indicator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Menu;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// Keeps a tree of nodes built from a data source and shows the visible nodes as the rows of a
    /// WinForms DataGridView in virtual mode. RefreshDataSource rebuilds the nodes. It keeps the
    /// focused node and the expanded nodes by matching their records. RebuildView then flattens the
    /// visible nodes of expanded branches into a shown list, and the grid reads its cells from that
    /// list on demand. Calls between BeginUpdate and EndUpdate defer that rebuild until the count
    /// drops to zero. A sync counter keeps the grid's current-cell events from refocusing nodes
    /// while the tree list moves the grid's current cell itself.
    /// </summary>
    public enum FilterMode { Default, Standard, Smart, Extended, ParentBranch, EntireBranch, Matches }
    public enum TreeListEditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }
    public enum DragNodesMode { None, Single, Multiple }
    public enum DragInsertPosition { None, AsChild, Before, After }
    public enum HitInfoType { None, Cell, Column, ColumnPanel, RowIndicator, Button, Empty }
    public enum LineStyle { None, Percent50, Dark, Light, Solid, Wide }
    public enum TreeListStringId { ColumnChooserMenuCaption, MenuColumnSortAscending, MenuColumnSortDescending }

    public class TreeListLocalizer
    {
        public static TreeListLocalizer Active { get; set; } = new TreeListLocalizer();
        public virtual string GetLocalizedString(TreeListStringId id) =>
            id == TreeListStringId.ColumnChooserMenuCaption ? "Column Chooser" : id == TreeListStringId.MenuColumnSortAscending ? "Sort Ascending" : "Sort Descending";
    }

    public class TreeListOptionsView
    {
        public bool ShowIndicator { get; set; } = true;
        public bool ShowColumns { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool AutoWidth { get; set; } = true;
        /// <summary>
        /// Only stored: this class draws no summary footer for any of these view options, while the
        /// DevExpress tree list shows a footer with column summaries when it is true.
        /// </summary>
        public bool ShowSummaryFooter { get; set; }
        public bool ShowRowFooterSummary { get; set; }
    }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool EnableFiltering { get; set; }
        public bool ExpandNodesOnFiltering { get; set; }
        public bool ImmediateEditor { get; set; }
        public TreeListEditorShowMode EditorShowMode { get; set; }
    }

    public class TreeListOptionsNavigation
    {
        public bool AutoMoveRowFocus { get; set; }
        public bool UseTabKey { get; set; }
        public bool MoveOnEdit { get; set; }
        public bool EnterMovesNextColumn { get; set; }
    }

    public class TreeListOptionsFilter { public FilterMode FilterMode { get; set; } }
    public class TreeListOptionsCustomization { public bool AllowSort { get; set; } = true; }
    public class TreeListOptionsDragAndDrop { public DragNodesMode DragNodesMode { get; set; } }

    public class TreeListOptionsFind
    {
        public bool AllowFindPanel { get; set; }
        public bool AlwaysVisible { get; set; }
        public bool ShowFindButton { get; set; } = true;
        public string FindNullPrompt { get; set; }
    }

    public class TreeListAppearanceCollection : BaseAppearanceCollection
    {
        public AppearanceObject Row => Get("Row");
        public AppearanceObject FocusedCell => Get("FocusedCell");
        public AppearanceObject FocusedRow => Get("FocusedRow");
        public AppearanceObject Empty => Get("Empty");
    }

    // Events -----------------------------------------------------------------------------------

    public class VirtualTreeGetChildNodesInfo : EventArgs
    {
        public VirtualTreeGetChildNodesInfo(object node) { Node = node; }
        public object Node { get; }
        public IList Children { get; set; }
    }
    public delegate void VirtualTreeGetChildNodesEventHandler(object sender, VirtualTreeGetChildNodesInfo e);

    public class VirtualTreeGetCellValueInfo : EventArgs
    {
        public VirtualTreeGetCellValueInfo(object node, TreeListColumn column) { Node = node; Column = column; }
        public object Node { get; }
        public TreeListColumn Column { get; }
        public object CellData { get; set; }
    }
    public delegate void VirtualTreeGetCellValueEventHandler(object sender, VirtualTreeGetCellValueInfo e);

    public class VirtualTreeSetCellValueInfo : EventArgs
    {
        public VirtualTreeSetCellValueInfo(object node, TreeListColumn column, object newCellData) { Node = node; Column = column; NewCellData = newCellData; }
        public object Node { get; }
        public TreeListColumn Column { get; }
        public object NewCellData { get; }
        public bool Cancel { get; set; }
    }
    public delegate void VirtualTreeSetCellValueEventHandler(object sender, VirtualTreeSetCellValueInfo e);

    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) { OldNode = oldNode; Node = node; }
        public TreeListNode OldNode { get; }
        public TreeListNode Node { get; }
    }
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class GetStateImageEventArgs : EventArgs
    {
        public GetStateImageEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
        public int NodeImageIndex { get; set; } = -1;
    }
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

    public class GetCustomNodeCellStyleEventArgs : EventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) { Node = node; Column = column; Appearance = appearance; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        public CustomDrawNodeCellEventArgs(GraphicsCache cache, TreeListNode node, TreeListColumn column, Rectangle bounds, AppearanceObject appearance, object cellValue, string cellText)
        { Cache = cache; Node = node; Column = column; Bounds = bounds; Appearance = appearance; CellValue = cellValue; CellText = cellText; }
        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public object CellValue { get; }
        public string CellText { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class InvalidValueExceptionEventArgs : EventArgs
    {
        public InvalidValueExceptionEventArgs(string errorText, object value) { ErrorText = errorText; Value = value; }
        public string ErrorText { get; set; }
        public object Value { get; }
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(TreeListMenu menu, Point point) { Menu = menu; Point = point; }
        public TreeListMenu Menu { get; }
        public Point Point { get; }
        public bool Allow { get; set; } = true;
    }

    public class TreeListHitInfo
    {
        public HitInfoType HitInfoType { get; internal set; }
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
        /// <summary>Bounds of the node's row in the tree list's client area.</summary>
        public Rectangle Bounds { get; internal set; }
        public bool InRowCell => HitInfoType == HitInfoType.Cell;
        public bool InColumn => HitInfoType == HitInfoType.Column;
        public bool InColumnPanel => HitInfoType == HitInfoType.Column || HitInfoType == HitInfoType.ColumnPanel;
    }

    /// <summary>Drag arguments of a tree list: the dragged node, the node under the mouse and where it would go.</summary>
    public class DXDragEventArgs
    {
        private readonly DragEventArgs _args;
        internal DXDragEventArgs(DragEventArgs args, TreeList tree)
        {
            _args = args;
            var p = tree.PointToClient(new Point(args.X, args.Y));
            HitInfo = tree.CalcHitInfo(p);
            Node = args.Data?.GetData(typeof(TreeListNode)) as TreeListNode;
            TargetNode = HitInfo.Node;
            DragInsertPosition = TargetNode == null || Node == null || TargetNode == Node ? DragInsertPosition.None
                : (Control.ModifierKeys & Keys.Control) != 0 ? DragInsertPosition.AsChild
                : tree.IsUpperHalf(TargetNode, p) ? DragInsertPosition.Before : DragInsertPosition.After;
        }
        public TreeListNode Node { get; }
        public TreeListNode TargetNode { get; }
        public TreeListHitInfo HitInfo { get; }
        public DragInsertPosition DragInsertPosition { get; }
        public DragDropEffects Effect { get => _args.Effect; set => _args.Effect = value; }
    }

    public static class DragEventArgsExtensions
    {
        public static DXDragEventArgs GetDXDragEventArgs(this DragEventArgs args, TreeList tree) => new DXDragEventArgs(args, tree);
    }

    /// <summary>A tree of data records with columns, shown in a WinForms DataGridView.</summary>
    public class TreeList : Control, ISupportInitialize
    {
        private const int LevelIndent = 16;
        private readonly NodeGrid _view;
        private readonly List<TreeListNode> _shown = new List<TreeListNode>();
        private int _sync;
        private bool _columnsChanged = true;
        private ImageList _stateImages;
        private LineStyle _treeLineStyle = LineStyle.Percent50;
        private TreeListNode _dragNode;
        private Point _dragFrom;
        private bool _pushing;
        private object _dataSource;
        private TreeListNode _focusedNode;
        private TreeListColumn _focusedColumn;
        private int _updateCount;
        private string _findFilterText;
        private bool _loaded;
        private BaseEdit _activeEditor;
        private TreeListColumnCollection _columns;

        public TreeList()
        {
            Nodes = new TreeListNodes(this, null);
            _view = new NodeGrid(this)
            {
                Dock = DockStyle.Fill,
                VirtualMode = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AutoGenerateColumns = false,
                RowHeadersWidth = 24,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                BackgroundColor = SystemColors.Window,
            };
            Controls.Add(_view);
            _view.CellValueNeeded += (s, e) => e.Value = e.RowIndex < _shown.Count ? CellText(_shown[e.RowIndex], ColumnOf(e.ColumnIndex)) : null;
            _view.CellValuePushed += OnCellValuePushed;
            _view.CellFormatting += OnCellFormatting;
            _view.CellPainting += OnCellPainting;
            _view.CellBeginEdit += OnCellBeginEdit;
            _view.CellEndEdit += (s, e) => RaiseHiddenEditor();
            _view.CurrentCellChanged += (s, e) =>
            {
                if (_sync > 0 || _view.CurrentCell == null || _view.CurrentCell.RowIndex >= _shown.Count) return;
                _focusedColumn = ColumnOf(_view.CurrentCell.ColumnIndex) ?? _focusedColumn;
                SetFocusedNode(_shown[_view.CurrentCell.RowIndex]);
            };
            _view.PreviewKeyDown += (s, e) => OnPreviewKeyDown(e);
            // A click focuses the list: Mono's click only makes it its form's active control, which
            // leaves the keyboard with a control a screen change has taken away.
            _view.MouseDown += (s, e) => { _view.Focus(); _dragNode = e.Button == MouseButtons.Left ? CalcHitInfo(e.Location).Node : null; _dragFrom = e.Location; OnMouseDown(DXMouseEventArgs.GetMouseArgs(e)); };
            _view.MouseMove += OnViewMouseMove;
            _view.MouseUp += (s, e) => { _dragNode = null; OnMouseUp(DXMouseEventArgs.GetMouseArgs(e)); if (e.Button == MouseButtons.Right) ShowMenu(e.Location); };
            _view.MouseClick += (s, e) => { var hit = CalcHitInfo(e.Location); if (e.Button == MouseButtons.Left && hit.HitInfoType == HitInfoType.Button) hit.Node.Expanded = !hit.Node.Expanded; };
            _view.MouseDoubleClick += (s, e) =>
            {
                OnMouseDoubleClick(e);
                // A double-click on a parent's cell that opened no editor expands or collapses it.
                var hit = CalcHitInfo(e.Location);
                if (hit.InRowCell && hit.Node.HasChildren && !_view.IsCurrentCellInEditMode) hit.Node.Expanded = !hit.Node.Expanded;
            };
            _view.DragOver += (s, e) => OnDragOver(e);
            _view.DragDrop += (s, e) => OnDragDrop(e);
            _view.DragLeave += (s, e) => OnDragLeave(e);
        }

        public event VirtualTreeGetChildNodesEventHandler VirtualTreeGetChildNodes;
        public event VirtualTreeGetCellValueEventHandler VirtualTreeGetCellValue;
        public event VirtualTreeSetCellValueEventHandler VirtualTreeSetCellValue;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event GetStateImageEventHandler GetStateImage;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        /// <summary>
        /// Declared but never raised here, so a handler has no effect on painting. The DevExpress
        /// tree list raises this event for each node cell before drawing it and skips its own
        /// drawing when Handled is set.
        /// </summary>
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event EventHandler HiddenEditor;
        public event EventHandler ShownEditor;

        public TreeListColumnCollection Columns => _columns ?? (_columns = CreateColumns());
        public TreeListNodes Nodes { get; }
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsNavigation OptionsNavigation { get; } = new TreeListOptionsNavigation();
        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public TreeListOptionsDragAndDrop OptionsDragAndDrop { get; } = new TreeListOptionsDragAndDrop();
        public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();
        /// <summary>
        /// Only stored: nothing here shows a find panel. In the DevExpress tree list, setting this
        /// to true opens the find panel above the nodes. Filtering here happens only through
        /// FindFilterText.
        /// </summary>
        public bool FindPanelVisible { get; set; }
        /// <summary>
        /// Never read when cells are formatted or painted here, so these appearances change nothing
        /// on screen. The DevExpress tree list paints its rows, focused row and focused cell with
        /// them.
        /// </summary>
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public BorderStyles BorderStyle { get => _view.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; set => _view.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        /// <summary>Whether dotted lines join a node's expander to its parent's.</summary>
        public LineStyle TreeLineStyle { get => _treeLineStyle; set { _treeLineStyle = value; _view.Invalidate(); } }
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        /// <summary>
        /// Any value that is not a WinForms ImageList becomes null here, so no state images are
        /// drawn. The DevExpress tree list also accepts its own image collections for this
        /// property.
        /// </summary>
        public object StateImageList { get => _stateImages; set { _stateImages = value as ImageList; _view.Invalidate(); } }
        /// <summary>
        /// Only stored and never drawn here. The DevExpress tree list draws an image from this list
        /// in front of each node, next to its state image.
        /// </summary>
        public object SelectImageList { get; set; }
        public EditorContainerHelper EditorHelper => _editorHelper ?? (_editorHelper = CreateHelper());
        private EditorContainerHelper _editorHelper;
        public BaseEdit ActiveEditor => _activeEditor;
        public bool CanShowEditor => FocusedNode != null && FocusedColumn != null && GetCanShowEditor(FocusedNode.Id, FocusedColumn.AbsoluteIndex, FocusedColumn);
        public virtual bool HasFocus => ContainsFocus;

        public int TopVisibleNodeIndex
        {
            get => Math.Max(0, _view.FirstDisplayedScrollingRowIndex);
            set { if (value >= 0 && value < _view.RowCount) _view.FirstDisplayedScrollingRowIndex = value; }
        }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (Equals(_dataSource, value)) return;
                _dataSource = value;
                OnDataSourceChanged();
            }
        }

        public string FindFilterText
        {
            get => _findFilterText;
            set { _findFilterText = value; FilterNodes(Nodes); RebuildView(); }
        }

        public TreeListNode FocusedNode
        {
            get => _focusedNode;
            set
            {
                SetFocusedNode(value);
                ShowFocus();
            }
        }

        public TreeListColumn FocusedColumn
        {
            get => _focusedColumn ?? Columns.Cast<TreeListColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).FirstOrDefault();
            set => _focusedColumn = value;
        }

        private void SetFocusedNode(TreeListNode node)
        {
            if (_focusedNode == node) return;
            var old = _focusedNode;
            _focusedNode = node;
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();
        public virtual void BeginUpdate() => _updateCount++;
        public virtual void EndUpdate()
        {
            if (_updateCount == 0) return;
            if (--_updateCount == 0) RebuildView();
        }
        public void BeginExpandCollapse() => BeginUpdate();
        public void EndExpandCollapse() => EndUpdate();
        public void ForceInitialize() => RefreshDataSource();

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (_loaded) return;
            _loaded = true;
            OnLoadedCore();
        }

        protected virtual void OnLoadedCore() { if (Nodes.Count == 0) RefreshDataSource(); }

        // Columns ------------------------------------------------------------------------------
        protected virtual TreeListColumnCollection CreateColumns() => new TreeListColumnCollection(this);
        public virtual void PopulateColumns()
        {
            Columns.Clear();
            foreach (PropertyDescriptor p in GetProperties(FirstRecord()))
            {
                if (!p.IsBrowsable) continue;
                var c = Columns.Add();
                c.FieldName = p.Name;
                c.Caption = p.DisplayName;
                c.Visible = true;
            }
        }

        internal void OnColumnsChanged() { _columnsChanged = true; RebuildView(); }

        // Data ---------------------------------------------------------------------------------
        /// <summary>Rebuilds the nodes from the data source.</summary>
        public void RefreshDataSource()
        {
            var focusedRecord = _focusedNode != null ? GetDataRecordByNode(_focusedNode) : null;
            var expanded = new HashSet<object>(Nodes.Recursive().Where(n => n.Expanded).Select(GetDataRecordByNode).Where(r => r != null));
            Nodes.ClearCore();
            if (_dataSource != null)
            {
                if (VirtualTreeGetChildNodes != null) AddVirtualChildren(Nodes, _dataSource);
                else AddListNodes();
            }
            if (Columns.Count == 0 && _dataSource != null) PopulateColumns();
            SortNodes(Nodes);
            foreach (var n in Nodes.Recursive()) if (expanded.Contains(GetDataRecordByNode(n))) { n.SetExpanded(true); ReadChildren(n); }
            var refocus = focusedRecord == null ? null : FindNode(n => Equals(GetDataRecordByNode(n), focusedRecord));
            _focusedNode = null;
            RebuildView();
            FocusedNode = refocus ?? Nodes.FirstOrDefault();
        }

        /// <summary>Stable sort of each level's sibling nodes by the columns with a SortIndex, in SortIndex order.</summary>
        private void SortNodes(TreeListNodes nodes)
        {
            var sorts = Columns.Where(c => c.SortIndex >= 0).OrderBy(c => c.SortIndex).ToList();
            if (sorts.Count == 0) return;
            foreach (var level in new[] { nodes }.Concat(nodes.Recursive().Select(n => n.Nodes)).ToList())
                level.SortCore((a, b) =>
                {
                    foreach (var c in sorts)
                    {
                        var r = Comparer.Default.Compare(GetRowCellValue(a, c), GetRowCellValue(b, c));
                        if (r != 0) return c.SortOrder == SortOrder.Descending ? -r : r;
                    }
                    return 0;
                });
        }

        /// <summary>Adds one level of virtual nodes; each node's own children are read when it is expanded.</summary>
        private void AddVirtualChildren(TreeListNodes target, object parentRecord)
        {
            var e = new VirtualTreeGetChildNodesInfo(parentRecord);
            VirtualTreeGetChildNodes?.Invoke(this, e);
            if (e.Children == null) return;
            foreach (var child in e.Children.Cast<object>().ToList())
                target.AddCore(child).ChildrenUnread = true;
        }

        internal void ReadChildren(TreeListNode node)
        {
            if (!node.ChildrenUnread) return;
            node.ChildrenUnread = false;
            AddVirtualChildren(node.Nodes, node.Record);
            SortNodes(node.Nodes);
        }

        private void AddListNodes()
        {
            var list = (ListBindingHelper.GetList(_dataSource) as IEnumerable)?.Cast<object>().ToList() ?? new List<object> { _dataSource };
            var props = GetProperties(list.FirstOrDefault());
            var key = props.Find(KeyFieldName ?? "", true);
            var parent = props.Find(ParentFieldName ?? "", true);
            if (key == null || parent == null)
            {
                foreach (var r in list) Nodes.AddCore(r);
                return;
            }
            var byKey = new Dictionary<object, TreeListNode>();
            var pending = new List<(object Record, object ParentKey)>();
            foreach (var r in list) pending.Add((r, parent.GetValue(r)));
            var added = true;
            while (pending.Count > 0 && added)
            {
                added = false;
                foreach (var p in pending.ToList())
                {
                    TreeListNodes target;
                    if (p.ParentKey == null || p.ParentKey is DBNull || !list.Any(x => Equals(key.GetValue(x), p.ParentKey))) target = Nodes;
                    else if (byKey.TryGetValue(p.ParentKey, out var pn)) target = pn.Nodes;
                    else continue;
                    var node = target.AddCore(p.Record);
                    var k = key.GetValue(p.Record);
                    if (k != null) byKey[k] = node;
                    pending.Remove(p);
                    added = true;
                }
            }
            foreach (var p in pending) Nodes.AddCore(p.Record);
        }

        private object FirstRecord()
        {
            if (_dataSource == null) return null;
            if (VirtualTreeGetChildNodes != null)
            {
                var e = new VirtualTreeGetChildNodesInfo(_dataSource);
                VirtualTreeGetChildNodes(this, e);
                return e.Children?.Cast<object>().FirstOrDefault();
            }
            return (ListBindingHelper.GetList(_dataSource) as IEnumerable)?.Cast<object>().FirstOrDefault() ?? _dataSource;
        }

        private static PropertyDescriptorCollection GetProperties(object record) =>
            record == null ? PropertyDescriptorCollection.Empty : TypeDescriptor.GetProperties(record);

        protected virtual void OnDataSourceChanged() => RefreshDataSource();
        protected virtual void OnDataListChanged(object sender, ListChangedEventArgs e) => RefreshDataSource();

        public object GetDataRecordByNode(TreeListNode node) => node?.Record;

        public object GetRowCellValue(TreeListNode node, TreeListColumn column)
        {
            if (node == null || column == null) return null;
            if (VirtualTreeGetCellValue != null)
            {
                var e = new VirtualTreeGetCellValueInfo(node.Record, column);
                VirtualTreeGetCellValue(this, e);
                return e.CellData;
            }
            var p = string.IsNullOrEmpty(column.FieldName) ? null : TypeDescriptor.GetProperties(node.Record).Find(column.FieldName, true);
            return p != null ? p.GetValue(node.Record) : null;
        }

        public void SetRowCellValue(TreeListNode node, TreeListColumn column, object value)
        {
            if (node == null || column == null) return;
            if (VirtualTreeSetCellValue != null) VirtualTreeSetCellValue(this, new VirtualTreeSetCellValueInfo(node.Record, column, value));
            else
            {
                var p = TypeDescriptor.GetProperties(node.Record).Find(column.FieldName ?? "", true);
                if (p != null && !p.IsReadOnly) p.SetValue(node.Record, value);
            }
            RefreshNode(node);
        }

        public string GetDisplayText(TreeListNode node, TreeListColumn column)
        {
            var value = GetRowCellValue(node, column);
            return column?.Format.FormatType != FormatType.None ? column.Format.GetDisplayText(value) : column.RealColumnEdit.GetDisplayText(value);
        }

        protected void RefreshVirtualCellCore(TreeListNode node, TreeListColumn column) => RefreshNode(node);
        public void RefreshCell(TreeListNode node, TreeListColumn column) => RefreshNode(node);
        public void RefreshNode(TreeListNode node) { var row = _shown.IndexOf(node); if (row >= 0) _view.InvalidateRow(row); }
        protected virtual void LayoutChanged() => RebuildView();

        // Find / filter --------------------------------------------------------------------------
        /// <summary>Hides the nodes whose texts do not contain the find text (parents of matches stay).</summary>
        public virtual void FilterNodes(TreeListNodes nodes)
        {
            var text = _findFilterText?.Trim() ?? "";
            bool Apply(TreeListNode n)
            {
                var childVisible = false;
                foreach (var c in n.Nodes) childVisible |= Apply(c);
                var match = text.Length == 0 || Columns.Cast<TreeListColumn>().Where(GetAllowFindColumn).Any(c => (GetDisplayText(n, c) ?? "").IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0);
                n.Visible = match || childVisible;
                return n.Visible;
            }
            foreach (var n in nodes) Apply(n);
        }

        protected virtual bool GetAllowFindColumn(TreeListColumn column) => column.Visible;
        protected virtual List<IDataColumnInfo> GetFindToColumnsCollection() => Columns.Cast<TreeListColumn>().Where(GetAllowFindColumn).Cast<IDataColumnInfo>().ToList();

        // Expand -------------------------------------------------------------------------------------
        public void ExpandAll() { foreach (var n in Nodes.Recursive()) n.SetExpanded(true); RebuildView(); }
        public void CollapseAll() { foreach (var n in Nodes.Recursive()) n.SetExpanded(false); RebuildView(); }
        public void ExpandToLevel(int level) { foreach (var n in Nodes.Recursive()) { n.SetExpanded(n.Level < level); if (n.Level < level) ReadChildren(n); } RebuildView(); }

        public TreeListNode FindNode(Predicate<TreeListNode> match) => Nodes.Recursive().FirstOrDefault(n => match(n));
        public TreeListNode FindNodeByFieldValue(string fieldName, object value) =>
            Nodes.Recursive().FirstOrDefault(n => Equals(TypeDescriptor.GetProperties(n.Record).Find(fieldName, true)?.GetValue(n.Record), value));

        internal int GetVisibleIndexByNode(TreeListNode node) => VisibleNodes().ToList().IndexOf(node);
        internal TreeListNode GetNodeByVisibleIndex(int index) => VisibleNodes().Skip(Math.Max(0, index)).FirstOrDefault();
        private IEnumerable<TreeListNode> VisibleNodes()
        {
            IEnumerable<TreeListNode> Walk(TreeListNodes nodes)
            {
                foreach (var n in nodes.Where(x => x.Visible))
                {
                    yield return n;
                    if (n.Expanded) foreach (var c in Walk(n.Nodes)) yield return c;
                }
            }
            return Walk(Nodes);
        }
        internal TreeListNode NextVisible(TreeListNode node) { var l = VisibleNodes().ToList(); var i = l.IndexOf(node); return i >= 0 && i + 1 < l.Count ? l[i + 1] : null; }
        internal TreeListNode PrevVisible(TreeListNode node) { var l = VisibleNodes().ToList(); var i = l.IndexOf(node); return i > 0 ? l[i - 1] : null; }

        // Hit test and menus --------------------------------------------------------------------------
        public TreeListHitInfo CalcHitInfo(Point point)
        {
            var info = new TreeListHitInfo { HitInfoType = HitInfoType.Empty };
            var hit = _view.HitTest(point.X, point.Y);
            if (hit.Type == DataGridViewHitTestType.ColumnHeader) { info.HitInfoType = HitInfoType.Column; info.Column = ColumnOf(hit.ColumnIndex); }
            else if (hit.Type == DataGridViewHitTestType.TopLeftHeader) info.HitInfoType = HitInfoType.ColumnPanel;
            else if ((hit.Type == DataGridViewHitTestType.Cell || hit.Type == DataGridViewHitTestType.RowHeader) && hit.RowIndex < _shown.Count)
            {
                info.Node = _shown[hit.RowIndex];
                info.Column = hit.Type == DataGridViewHitTestType.Cell ? ColumnOf(hit.ColumnIndex) ?? FocusedColumn : FocusedColumn;
                info.Bounds = _view.GetRowDisplayRectangle(hit.RowIndex, false);
                var cell = _view.GetCellDisplayRectangle(0, hit.RowIndex, false);
                var expander = new Rectangle(cell.X + info.Node.Level * LevelIndent, cell.Y, LevelIndent, cell.Height);
                info.HitInfoType = hit.Type == DataGridViewHitTestType.RowHeader ? HitInfoType.RowIndicator
                    : hit.ColumnIndex == 0 && info.Node.HasChildren && expander.Contains(point) ? HitInfoType.Button : HitInfoType.Cell;
            }
            return info;
        }

        internal bool IsUpperHalf(TreeListNode node, Point p)
        {
            var row = _shown.IndexOf(node);
            if (row < 0) return false;
            var bounds = _view.GetRowDisplayRectangle(row, false);
            return p.Y < bounds.Top + bounds.Height / 2;
        }

        /// <summary>A node dragged by the mouse beyond the drag size starts dragging it (when nodes may be dragged).</summary>
        private void OnViewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragNode == null || OptionsDragAndDrop.DragNodesMode == DragNodesMode.None) return;
            var size = SystemInformation.DragSize;
            if (Math.Abs(e.X - _dragFrom.X) <= size.Width / 2 && Math.Abs(e.Y - _dragFrom.Y) <= size.Height / 2) return;
            var node = _dragNode;
            _dragNode = null;
            // A drop moves no node here: OnDragDrop only reaches the control's handlers. The
            // DevExpress tree list itself moves the dragged node to the drop position when
            // DragNodesMode allows dragging.
            DoDragDrop(new DataObject(typeof(TreeListNode).FullName, node), DragDropEffects.Move | DragDropEffects.Copy);
        }

        private void ShowMenu(Point p)
        {
            var menu = new TreeListMenu(this);
            var args = OnMenuShowing(menu, p);
            if (args.Allow && menu.Items.Count > 0) menu.ShowPopup(this, p);
        }

        /// <summary>
        /// Raises no event here, so the menu is shown only if a subclass adds items to it. The
        /// DevExpress tree list raises its PopupMenuShowing event with these arguments before
        /// showing the menu, and fills the column header menu itself.
        /// </summary>
        protected virtual PopupMenuShowingEventArgs OnMenuShowing(TreeListMenu menu, Point p) => new PopupMenuShowingEventArgs(menu, p);

        // Editing -------------------------------------------------------------------------------------
        protected virtual EditorContainerHelper CreateHelper() => new TreeListContainerHelper(this);
        protected virtual RepositoryItem GetColumnDefaultRepositoryItem(TreeListColumn column) => EditorHelper.DefaultRepository.GetRepositoryItem(column.ColumnType, column);
        internal RepositoryItem GetDefaultEditor(TreeListColumn column) => GetColumnDefaultRepositoryItem(column);
        protected virtual bool GetCanShowEditor(int rowIndex, int cellIndex, TreeListColumn column) =>
            OptionsBehavior.Editable && !OptionsBehavior.ReadOnly && column != null && column.OptionsColumn.AllowEdit;

        /// <summary>Edits the focused node's focused cell in place.</summary>
        public void ShowEditor()
        {
            if (!CanShowEditor || !ShowFocus()) return;
            _view.BeginEdit(true);
        }

        // Not while the value the editor ends with is being set (its handlers post it again).
        public void PostEditor() { if (!_pushing && _view.IsCurrentCellInEditMode) _view.EndEdit(); }
        public void CloseEditor() => PostEditor();

        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var column = ColumnOf(e.ColumnIndex);
            e.Cancel = column == null || e.RowIndex >= _shown.Count || !GetCanShowEditor(_shown[e.RowIndex].Id, column.AbsoluteIndex, column);
            if (!e.Cancel) ShownEditor?.Invoke(this, EventArgs.Empty);
        }

        private void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var column = ColumnOf(e.ColumnIndex);
            if (column == null || e.RowIndex >= _shown.Count) return;
            _pushing = true;
            try { SetRowCellValue(_shown[e.RowIndex], column, e.Value); OnActiveEditor_ValueChanged(this, EventArgs.Empty); }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException)
            {
                RaiseInvalidValueException(new InvalidValueExceptionEventArgs(ex.Message, e.Value));
            }
            finally { _pushing = false; }
        }

        /// <summary>
        /// The body is empty here, so a value the cell cannot take is dropped without a message and
        /// the cell keeps its old value. The DevExpress tree list raises its InvalidValueException
        /// event and, by default, shows the error text.
        /// </summary>
        protected virtual void RaiseInvalidValueException(InvalidValueExceptionEventArgs e) { }
        protected virtual void OnActiveEditor_ValueChanged(object sender, EventArgs e) { }
        protected virtual void RaiseHiddenEditor() => HiddenEditor?.Invoke(this, EventArgs.Empty);
        protected virtual void RaiseEditorKeyDown(KeyEventArgs e) { }

        protected virtual int CalcNodeAutoHeight(RowInfo ri, int nodeHeight, Internal.IHeaderObjectCollection headers, bool even, bool includeColumnIndent, AppearanceObject additionalApp) => nodeHeight;

        // View ----------------------------------------------------------------------------------------
        private IEnumerable<TreeListColumn> VisibleColumns() => Columns.Cast<TreeListColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex);

        private TreeListColumn ColumnOf(int viewColumn) => viewColumn >= 0 && viewColumn < _view.Columns.Count ? _view.Columns[viewColumn].Tag as TreeListColumn : null;

        /// <summary>A cell's text: its column's display text, or the record's own text in a tree without columns.</summary>
        private string CellText(TreeListNode node, TreeListColumn column) =>
            column != null ? GetDisplayText(node, column) : Convert.ToString(node.Record, CultureInfo.CurrentCulture);

        internal void RebuildView()
        {
            if (_updateCount > 0) return;
            // Reading the shown nodes' children may add columns: they are laid out once it ends.
            _updateCount++;
            _shown.Clear();
            try { AddShown(Nodes); }
            finally { _updateCount--; }
            _sync++;
            try
            {
                _view.ColumnHeadersVisible = OptionsView.ShowColumns;
                _view.RowHeadersVisible = OptionsView.ShowIndicator;
                _view.AutoSizeColumnsMode = OptionsView.AutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                _view.CellBorderStyle = OptionsView.ShowHorzLines && OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.Single
                    : OptionsView.ShowHorzLines ? DataGridViewCellBorderStyle.SingleHorizontal
                    : OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None;
                if (_columnsChanged)
                {
                    _columnsChanged = false;
                    _view.RowCount = 0;
                    _view.Columns.Clear();
                    foreach (var c in VisibleColumns())
                        _view.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = ((IDataColumnInfo)c).Caption, Width = Math.Max(c.MinWidth, c.Width), FillWeight = Math.Max(1, c.Width), SortMode = DataGridViewColumnSortMode.NotSortable, Tag = c });
                    if (_view.Columns.Count == 0) _view.Columns.Add(new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable });
                }
                _view.RowCount = _shown.Count;
                _view.Invalidate();
            }
            finally { _sync--; }
            ShowFocus();
        }

        /// <summary>Each shown node has its children read, so that it shows an expander only when it has any.</summary>
        private void AddShown(TreeListNodes nodes)
        {
            foreach (var n in nodes)
            {
                if (!n.Visible) continue;
                _shown.Add(n);
                ReadChildren(n);
                if (n.Expanded) AddShown(n.Nodes);
            }
        }

        /// <summary>Makes the focused node's focused cell the view's current cell; false when it is not shown.</summary>
        private bool ShowFocus()
        {
            var row = _focusedNode == null ? -1 : _shown.IndexOf(_focusedNode);
            if (row < 0 || row >= _view.RowCount || _updateCount > 0) return false;
            var column = _view.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == FocusedColumn)?.Index ?? 0;
            _sync++;
            try { _view.CurrentCell = _view.Rows[row].Cells[column]; }
            catch (InvalidOperationException) { return false; }
            finally { _sync--; }
            return true;
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (NodeCellStyle == null || e.RowIndex < 0 || e.RowIndex >= _shown.Count) return;
            var style = new AppearanceObject();
            NodeCellStyle(this, new GetCustomNodeCellStyleEventArgs(_shown[e.RowIndex], ColumnOf(e.ColumnIndex), style));
            // Only the back and fore colours of the handler's appearance are applied here. The
            // DevExpress tree list also uses the appearance's font and its other settings for the
            // cell.
            if (style.Options.UseBackColor) e.CellStyle.BackColor = style.BackColor;
            if (style.Options.UseForeColor) e.CellStyle.ForeColor = style.ForeColor;
        }

        /// <summary>The first column's cell: the node's expander indented by its level, its state image, then its text.</summary>
        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _shown.Count || e.ColumnIndex != 0) return;
            var n = _shown[e.RowIndex];
            var b = e.CellBounds;
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            using (var back = new SolidBrush(selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor)) e.Graphics.FillRectangle(back, b);
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);
            var x = b.X + n.Level * LevelIndent;
            var middle = b.Y + b.Height / 2;
            // Every style other than None draws the same dotted line in this class. The DevExpress
            // tree list draws solid, dark, light or wide lines according to the chosen style.
            if (_treeLineStyle != LineStyle.None)
                using (var pen = new Pen(SystemColors.ControlDark) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                {
                    e.Graphics.DrawLine(pen, x + LevelIndent / 2, middle, x + LevelIndent, middle);
                    for (TreeListNode p = n, parent = n.ParentNode; p != null; p = parent, parent = p?.ParentNode)
                    {
                        var siblings = parent?.Nodes ?? Nodes;
                        var lineX = b.X + p.Level * LevelIndent + LevelIndent / 2;
                        var last = siblings.Count == 0 || siblings[siblings.Count - 1] == p;
                        if (p == n) e.Graphics.DrawLine(pen, lineX, b.Y, lineX, last ? middle : b.Bottom);
                        else if (!last) e.Graphics.DrawLine(pen, lineX, b.Y, lineX, b.Bottom);
                    }
                }
            if (n.HasChildren)
            {
                var box = new Rectangle(x + LevelIndent / 2 - 4, middle - 4, 8, 8);
                e.Graphics.FillRectangle(SystemBrushes.Window, box);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, box);
                e.Graphics.DrawLine(SystemPens.ControlText, box.X + 2, middle, box.Right - 2, middle);
                if (!n.Expanded) e.Graphics.DrawLine(SystemPens.ControlText, box.X + LevelIndent / 4, box.Y + 2, box.X + LevelIndent / 4, box.Bottom - 2);
            }
            x += LevelIndent;
            if (_stateImages != null && GetStateImage != null)
            {
                var args = new GetStateImageEventArgs(n);
                GetStateImage(this, args);
                if (args.NodeImageIndex >= 0 && args.NodeImageIndex < _stateImages.Images.Count)
                {
                    e.Graphics.DrawImage(_stateImages.Images[args.NodeImageIndex], x, middle - _stateImages.ImageSize.Height / 2, _stateImages.ImageSize.Width, _stateImages.ImageSize.Height);
                    x += _stateImages.ImageSize.Width + 2;
                }
            }
            TextRenderer.DrawText(e.Graphics, Convert.ToString(e.FormattedValue), e.CellStyle.Font, new Rectangle(x, b.Y, Math.Max(0, b.Right - x), b.Height),
                selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            e.Handled = true;
        }

        /// <summary>The view the tree list shows its nodes in: the tree list's own keys go first.</summary>
        private sealed class NodeGrid : DataGridView
        {
            private readonly TreeList _owner;
            public NodeGrid(TreeList owner) { _owner = owner; }

            // Enter ends an edit where it is (the grid would move to the next row); Escape cancels
            // it, the editor reported hidden as after Enter (Mono's cancel ends no edit).
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if (keyData == Keys.Enter && IsCurrentCellInEditMode) return EndEdit();
                if (keyData != Keys.Escape || !IsCurrentCellInEditMode) return base.ProcessDialogKey(keyData);
                CancelEdit();
                _owner.RaiseHiddenEditor();
                return true;
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                var focused = _owner.FocusedNode;
                _owner.OnKeyDown(e);
                // A key the tree list handled, or one that moved its focus, is not the grid's.
                if (e.Handled || _owner.FocusedNode != focused) return;
                if (e.KeyData == Keys.Right && focused?.HasChildren == true && !focused.Expanded) focused.Expanded = true;
                else if (e.KeyData == Keys.Left && focused?.Expanded == true && focused.HasChildren) focused.Expanded = false;
                else if (e.KeyData == Keys.Left && focused?.ParentNode != null) _owner.FocusedNode = focused.ParentNode;
                else base.OnKeyDown(e);
            }
        }
    }

    public class TreeListContainerHelper : EditorContainerHelper
    {
        public TreeListContainerHelper(TreeList owner) { Owner = owner; }
        public TreeList Owner { get; }
    }

    public class RowInfo
    {
        public TreeListNode Node { get; set; }
        public Rectangle Bounds { get; set; }
        public int RowHandle => Node?.Id ?? -1;
    }
}

namespace DevExpress.XtraTreeList.Internal
{
    public interface IHeaderObjectCollection { }
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    /// <summary>Marks the namespace the project imports; it holds nothing the project calls.</summary>
    internal static class ViewInfoNamespace { }
}

namespace DevExpress.XtraTreeList.Menu
{
    public class TreeListMenu : DXPopupMenu
    {
        public TreeListMenu(TreeList treeList) { TreeList = treeList; }
        public TreeList TreeList { get; }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node: a data record with its child nodes.</summary>
    public class TreeListNode
    {
        private static int s_nextId;
        internal TreeListNode(TreeList treeList, TreeListNode parent, object record)
        {
            TreeList = treeList;
            ParentNode = parent;
            Record = record;
            Id = s_nextId++;
            Nodes = new TreeListNodes(treeList, this);
        }

        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public TreeListNodes Nodes { get; }
        public int Id { get; }
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;
        public bool HasChildren => Nodes.Count > 0;
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        internal object Record { get; }
        public TreeListNode NextVisibleNode => TreeList.NextVisible(this);
        public TreeListNode PrevVisibleNode => TreeList.PrevVisible(this);
        public bool Expanded
        {
            get => _expanded;
            set { _expanded = value; if (value) TreeList.ReadChildren(this); TreeList.RebuildView(); }
        }
        private bool _expanded;
        /// <summary>A virtual node whose children are read when it is shown.</summary>
        internal bool ChildrenUnread { get; set; }
        internal void SetExpanded(bool value) => _expanded = value;
        /// <summary>
        /// Only a TreeListColumn gives a value here; anything else gives null. The DevExpress tree
        /// list also accepts a field name or a column's absolute index.
        /// </summary>
        public object GetValue(object column) => column is Columns.TreeListColumn c ? TreeList.GetRowCellValue(this, c) : null;
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _nodes = new List<TreeListNode>();
        private readonly TreeList _treeList;
        private readonly TreeListNode _parent;
        internal TreeListNodes(TreeList treeList, TreeListNode parent) { _treeList = treeList; _parent = parent; }
        public TreeListNode this[int index] => _nodes[index];
        public int Count => _nodes.Count;
        public TreeListNode ParentNode => _parent;
        internal TreeListNode AddCore(object record) { var n = new TreeListNode(_treeList, _parent, record); _nodes.Add(n); return n; }
        internal void ClearCore() => _nodes.Clear();
        internal void SortCore(Comparison<TreeListNode> comparison)
        {
            var sorted = _nodes.OrderBy(n => n, Comparer<TreeListNode>.Create(comparison)).ToList();
            _nodes.Clear();
            _nodes.AddRange(sorted);
        }
        internal IEnumerable<TreeListNode> Recursive()
        {
            foreach (var n in _nodes)
            {
                yield return n;
                foreach (var c in n.Nodes.Recursive()) yield return c;
            }
        }
        public IEnumerator<TreeListNode> GetEnumerator() => _nodes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _nodes.GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public enum FixedStyle { None, Left, Right }

    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool AllowSort { get; set; } = true;
    }

    /// <summary>A column of a tree list.</summary>
    public class TreeListColumn : Component, IDataColumnInfo
    {
        private bool _visible;
        private int _visibleIndex = -1;
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public object Tag { get; set; }
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; } = 20;
        public int SortIndex { get; set; } = -1;
        public SortOrder SortOrder { get; set; }
        public FixedStyle Fixed { get; set; }
        public int AbsoluteIndex => TreeList?.Columns.IndexOf(this) ?? -1;
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public FormatInfo Format { get; } = new FormatInfo();
        public RepositoryItem ColumnEdit { get; set; }
        public RepositoryItem RealColumnEdit => ColumnEdit ?? TreeList?.GetDefaultEditor(this) ?? new RepositoryItemTextEdit();
        public TreeList TreeList { get; internal set; }
        /// <summary>
        /// Always object here, so the default editor is chosen for an object value. In the
        /// DevExpress tree list, a bound column reports the type of its data field, and that type
        /// picks the default editor.
        /// </summary>
        public virtual Type ColumnType => typeof(object);
        public bool Visible { get => _visible; set { if (_visible == value) return; _visible = value; if (value && _visibleIndex < 0) _visibleIndex = TreeList?.Columns.Cast<TreeListColumn>().Count(c => c.Visible) ?? 0; if (!value) _visibleIndex = -1; TreeList?.OnColumnsChanged(); } }
        public int VisibleIndex { get => _visibleIndex; set { _visibleIndex = value; _visible = value >= 0; TreeList?.OnColumnsChanged(); } }
        string IDataColumnInfo.Caption => Caption ?? FieldName;
        Type IDataColumnInfo.FieldType => ColumnType;
    }

    public class TreeListColumnCollection : CollectionBase, IEnumerable<TreeListColumn>
    {
        public TreeListColumnCollection(TreeList owner) { TreeList = owner; }
        protected TreeList TreeList { get; }
        // InnerList, not List: a subclass may reimplement IList on top of these members.
        public TreeListColumn this[int index] => (TreeListColumn)InnerList[index];
        public TreeListColumn this[string fieldName] => InnerList.Cast<TreeListColumn>().FirstOrDefault(c => c.FieldName == fieldName || c.Name == fieldName);
        protected virtual TreeListColumn CreateColumn() => new TreeListColumn();
        public TreeListColumn Add() { var c = CreateColumn(); Add(c); return c; }
        public int Add(TreeListColumn column) { var i = InnerList.Add(column); OnInsertComplete(i, column); return i; }
        public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }
        public int IndexOf(TreeListColumn column) => InnerList.IndexOf(column);
        public void Remove(TreeListColumn column) { var i = IndexOf(column); if (i >= 0) RemoveAt(i); }
        public TreeListColumn ColumnByFieldName(string fieldName) => this[fieldName];
        protected void InsertCore(int index, TreeListColumn column) { index = Math.Min(Math.Max(0, index), InnerList.Count); InnerList.Insert(index, column); OnInsertComplete(index, column); }
        protected override void OnInsertComplete(int index, object value) { ((TreeListColumn)value).TreeList = TreeList; TreeList.OnColumnsChanged(); }
        protected override void OnRemoveComplete(int index, object value) { ((TreeListColumn)value).TreeList = null; TreeList.OnColumnsChanged(); }
        protected override void OnClearComplete() => TreeList.OnColumnsChanged();
        public new IEnumerator<TreeListColumn> GetEnumerator() => InnerList.Cast<TreeListColumn>().GetEnumerator();
    }
}

namespace DevExpress.XtraEditors.Container
{
    /// <summary>Editors of a container control (grid or tree list).</summary>
    public class EditorContainerHelper
    {
        public DefaultEditorsRepository DefaultRepository { get; } = new DefaultEditorsRepository();
        protected virtual BaseContainerValidateEditorEventArgs CreateValidateEventArgs(object fValue) => new BaseContainerValidateEditorEventArgs(fValue);
    }

    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
        protected virtual bool CanValidateEditorViaAnnotationAttributes() => true;
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>A lookup editor's settings whose popup shows a tree list.</summary>
    public class RepositoryItemTreeListLookUpEdit : RepositoryItemPopupBase
    {
        public DevExpress.XtraTreeList.TreeList TreeList { get; } = new DevExpress.XtraTreeList.TreeList();
    }
}
