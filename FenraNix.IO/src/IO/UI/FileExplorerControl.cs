/*
 * Shows a VirtualFileExplorer's node hierarchy in a tree list by wrapping each
 * VirtualFileExplorerNode in a TreeNodeModel, whose Children list is what the tree binds to and is
 * filled from the node the first time it is read. The explorer is bound only while the control has
 * a window handle. It is unbound when the handle is destroyed but remembered, so a new handle
 * binds it again. Double-clicks, right-click menus, F2 and Delete call the node's open, create,
 * rename and delete operations, then reload the affected parent models and refresh the tree.
 * Drag-and-drop reaches OnMove through the model's INodeArrangeSupport implementation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenraNix.Utils;
using DevExpress.XtraTreeList;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Controls.Lists;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Skins;
using FenraNix.UI.Annotations;
using FenraNix.UI.DevForms.Controls.Lists;
using FenraNix.UI.WinForms.Controls.Panels;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;

namespace FenraNix.IO.UI
{
    public class FileExplorerControl : FrameControl
    {
        #region Nested classes

        /// <summary>
        /// Row object bound to the tree, one per VirtualFileExplorerNode. Reload reuses existing
        /// instances, so a model keeps its identity and its loaded children while the node behind
        /// it is replaced.
        /// </summary>
        public class TreeNodeModel : INotifyPropertyChanged, IGridCellObjectStyleProvider, INodeArrangeSupport
        {
            /// <summary>
            /// The same list instance is cleared and refilled by Reload and never replaced, so the
            /// tree can bind to it directly when the root row is hidden.
            /// </summary>
            private readonly IList<TreeNodeModel> m_children = new List<TreeNodeModel>();

            private FileExplorerControl Owner { get; }
            public VirtualFileExplorerNode Node { get; private set; }
            public FileSystemStructureLink Link => Node.Link;
            public TreeNodeModel Parent { get; set; }
            /// <summary>
            /// Reading Children on a model that was never loaded calls Reload, which builds models
            /// for the node's current Nodes. Walking Children therefore loads folders as it goes.
            /// </summary>
            public IList<TreeNodeModel> Children
            {
                get
                {
                    if (!Loaded)
                        Reload();

                    return m_children;
                }
            }
            public bool Loaded { get; private set; }

            public bool ReadOnly => Node.NodeReadOnly; 

            [UIListColumn(0, Hidden = true)]
            public FileSystemLinkType Type => Node.Type;
            [UIListColumn(1, Hidden = true)]
            public int Priority => Node.Priority != 0 ? Node.Priority : int.MaxValue;
            [UIListColumn(2)]
            public string DisplayName
            {
                get
                {
                    // For example, a file "report.txt" with ShowExtension false displays as its
                    // VirtualNameWithoutExtension. A directory whose LoadException is set displays
                    // as "docs (error!)".
                    var displayName = !Node.ShowExtension && Node.Type != FileSystemLinkType.Directory ? Node.VirtualNameWithoutExtension : Node.VirtualName;
                    if (Node.Type == FileSystemLinkType.Directory && Node.LoadException != null)
                        displayName += " (error!)";
                    return displayName;
                }
                set
                {
                    // The new text is compared with the displayed name, not the stored one. When
                    // the extension is hidden, Node.Extension is appended again before Rename, so
                    // the file keeps its extension.
                    if (DisplayName != value)
                    {
                        if (!Node.ShowExtension && Node.Type != FileSystemLinkType.Directory)
                            value += Node.Extension;

                        Node.Rename(value);
                        OnPropertyChanged(nameof(DisplayName));
                    }
                }
            }
    
            public event PropertyChangedEventHandler PropertyChanged;

            public TreeNodeModel(FileExplorerControl owner, VirtualFileExplorerNode item)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
                Node = item ?? throw new ArgumentNullException(nameof(item));
            }

            /// <summary>
            /// Depth-first walk that uses an explicit stack instead of recursion. It descends only
            /// into directories that are already Loaded, so folders never opened stay unloaded, and
            /// each reloaded model gets the same withSource flag.
            /// </summary>
            public void ReloadRecursive(bool withSource = false)
            {
                var stack = new Stack<TreeNodeModel>();
                stack.Push(this);

                while (stack.Count > 0)
                {
                    var current = stack.Pop();
                    current.Reload(withSource);

                    foreach (var child in current.m_children)
                        if (child.Type == FileSystemLinkType.Directory && child.Loaded)
                            stack.Push(child);
                }
            }
            /// <summary>
            /// Rebuilds m_children from Node.Nodes. A child with a Link is matched to an existing
            /// model by Link, and any other child by VirtualFullName. Matched models are updated in
            /// place, unmatched nodes get new models with Parent set to this model, and models
            /// whose node has disappeared are dropped.
            /// </summary>
            public void Reload(bool withSource = false)
            {
                var item = Node;
                if (withSource)
                    item.Reload();

                // ToList runs the matching before m_children is cleared below. If it ran later,
                // the lookup would search an empty list and every model would be recreated.
                var nodesWithModels = item
                    .Nodes
                    .Select(x => Tuple.Create(x, m_children.FirstOrDefault(y => x.Link != null ? y.Link == x.Link : x.VirtualFullName == y.Node.VirtualFullName)))
                    .ToList();

                var buffer = new List<TreeNodeModel>();
                foreach (var tuple in nodesWithModels)
                {
                    var node = tuple.Item1;
                    var treeNode = tuple.Item2;

                    if (treeNode == null)
                        treeNode = new TreeNodeModel(Owner, node) { Parent = this };
                    else
                        treeNode.Update(node);

                    buffer.Add(treeNode);
                }

                // Cleared and refilled rather than reassigned, so anything holding this list, such
                // as the tree's DataSource, sees the new contents.
                m_children.Clear();
                foreach (var node in buffer)
                    m_children.Add(node);

                Loaded = true;
            }

            /// <summary>
            /// Replaces only the node reference. Children and Loaded stay as they are until the
            /// next Reload.
            /// </summary>
            internal void Update(VirtualFileExplorerNode item)
            {
                Node = item ?? throw new ArgumentNullException(nameof(item));
            }
            protected virtual void OnPropertyChanged(string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            bool INodeArrangeSupport.CanArrange(ListArrangeOperation operation, object item)
            {
                return ArrangeCore(operation, item, true);
            }
            bool INodeArrangeSupport.Arrange(ListArrangeOperation operation, object item)
            {
                return ArrangeCore(operation, item, false);
            }
            /// <summary>
            /// Shared by CanArrange and Arrange, so a drop is allowed by the same rules that carry
            /// it out. checkOnly stops before any change is made.
            /// </summary>
            private bool ArrangeCore(ListArrangeOperation operation, object item, bool checkOnly)
            {
                var arrangingItem = this;
                // Only moves into a folder are allowed (the tree sends a drop onto a node as Copy),
                // never onto itself and never for read-only items.
                if (operation != ListArrangeOperation.Copy || arrangingItem == item || arrangingItem.ReadOnly)
                    return false;

                var destination = item as TreeNodeModel;
                if (destination == null || destination.Type != FileSystemLinkType.Directory)
                    return false;

                // Rejects a destination whose link has the moved item's link as a parent, so a
                // folder cannot be dropped into its own subtree.
                if (arrangingItem.Link.IsParentOf(destination.Link))
                    return false;

                if (checkOnly)
                    return true;

                // The actual move and the resulting reloads happen in the owning control. Its
                // result decides whether the tree treats the drop as done.
                return Owner.OnMove(arrangingItem, destination);
            }

            /// <summary>
            /// Directory names are drawn in bold. Returning null leaves every other cell with the
            /// grid's default style.
            /// </summary>
            public IGridCellStyle GetCellStyle(string propertyName)
            {
                if (propertyName == nameof(DisplayName) && Type == FileSystemLinkType.Directory)
                {
                    var result = new GridCellStyle();
                    result.Font = UIFont.Bold;
                    return result;
                }

                return null;
            }

            public override string ToString()
            {
                return Node.VirtualFullName;
            }
        }
        /// <summary>
        /// Carries the menu built on right-click. ItemMenuResolve is raised with it after the
        /// built-in items are added and before the menu is shown, so handlers can add or change
        /// entries.
        /// </summary>
        public class TreeNodeMenuResolveEventArgs : EventArgs
        {
            public ContextMenuStrip Menu { get; }
            public VirtualFileExplorerNode Item { get; }

            public TreeNodeMenuResolveEventArgs(ContextMenuStrip cmd, VirtualFileExplorerNode item)
            {
                Menu = cmd ?? throw new ArgumentNullException(nameof(cmd));
                Item = item ?? throw new ArgumentNullException(nameof(item));
            }
        }

        #endregion

        #region Fields

        private readonly DvTreeControl m_tree;

        private TreeNodeModel m_root;
        private VirtualFileExplorer _explorer;

        #endregion

        #region Events

        public event EventHandler DirectoryLoaded;
        public event EventHandler<VirtualFileExplorerNodeEventArgs> SelectedLinkChanged;
        public event EventHandler<VirtualFileExplorerNodeEventArgs> FileOpen;
        public event EventHandler<VirtualFileExplorerNodeEventArgs> FileEdit;
        public event EventHandler<TreeNodeMenuResolveEventArgs> ItemMenuResolve;

        #endregion

        #region Properties

        public VirtualFileExplorer Explorer
        {
            get => _explorer;
            set
            {
                // The old explorer is detached first, which clears the bound models.
                // AttachExplorer does nothing until the handle exists, and OnHandleCreated binds
                // it then.
                if (_explorer != value)
                {
                    if (_explorer != null)
                        DetachExplorer();

                    _explorer = value;

                    if (_explorer != null)
                        AttachExplorer();
                }
            }
        }
        private TreeNodeModel SelectedTreeNode
        {
            get => m_tree.FocusedItem as TreeNodeModel;
            set
            {
                // A null value is ignored, so a lookup that finds nothing leaves the current focus
                // unchanged.
                if (value != null)
                    m_tree.FocusedItem = value;
            }
        }
        public VirtualFileExplorerNode SelectedNode
        {
            get => SelectedTreeNode?.Node;
            set
            {
                // Skips the search when the focused item already has the same Link. Otherwise it
                // searches from m_root through Children, which loads the folders it walks, for a
                // model whose Node equals value.
                if (value != null && SelectedNode?.Link != value.Link)
                {
                    SelectedTreeNode =
                        CollectionHelper.Recursive(m_root, x => x.Children)
                        .FirstOrDefault(x => x.Node == value);
                }
            }
        }
        public FileSystemStructureLink SelectedLink
        {
            get
            {
                return SelectedTreeNode?.Link;
            }
            set
            {
                // Same lookup as SelectedNode, but matched by Link.
                if (value != null && SelectedLink != value)
                {
                    SelectedTreeNode =
                        CollectionHelper.Recursive(m_root, x => x.Children)
                        .FirstOrDefault(x => x.Link == value);
                }
            }
        }

        #endregion

        #region Constructors

        public FileExplorerControl()
        {
            // The three columns are added in the order Type, Priority, DisplayName, which is why
            // the indexes below refer to them as 0, 1 and 2. Rows are sorted by type first, then
            // by priority, then by name.
            m_tree = (DvTreeControl)UIPlatform.Current.ControlFactory.CreateTreeListControl();
            ((ITreeListControl)m_tree).Columns.Add(new ListColumn() { FieldName = nameof(TreeNodeModel.Type) });
            ((ITreeListControl)m_tree).Columns.Add(new ListColumn() { FieldName = nameof(TreeNodeModel.Priority) });
            ((ITreeListControl)m_tree).Columns.Add(new ListColumn() { FieldName = nameof(TreeNodeModel.DisplayName), VisibleIndex = 1, AutoSize = true });
            m_tree.Columns[0].Visible = false;
            m_tree.Columns[1].Visible = false;
            m_tree.Columns[0].SortIndex = 0;
            m_tree.Columns[1].SortIndex = 1;
            m_tree.Columns[2].SortIndex = 2;
            ((ITreeListControl)m_tree).ParentFieldName = nameof(TreeNodeModel.Parent);
            ((ITreeListControl)m_tree).ChildNodesFieldName = nameof(TreeNodeModel.Children);
            // Editing is switched off again whenever the editor closes. In-place editing is
            // therefore possible only right after OnRename turns it on.
            m_tree.HiddenEditor += (s, e) => m_tree.AllowEditItems = false;
            m_tree.AllowEditItems = false;
            m_tree.AllowEditCollection = false;

            var font = new System.Drawing.Font("sans-serif", 10.5f);
            // If the requested family is not installed, the created font reports a different name,
            // and the row font falls back to Segoe UI at 10 points.
            m_tree.Appearance.Row.Font = font.Name == "sans-serif" ? font : new System.Drawing.Font("Segoe UI", 10);
            m_tree.Appearance.FocusedCell.ForeColor = System.Drawing.Color.DodgerBlue;

            // Clears the find-panel border colour in the grid skin that the tree's look and feel
            // uses.
            var table = GridSkins.GetSkin(m_tree.LookAndFeel);
            var element = table[GridSkins.SkinGridGroupPanel];
            if (element != null)
                element.Properties[GridSkins.OptFindPanelBorder] = System.Drawing.Color.Empty;

            m_tree.ShowBorder = false;
            m_tree.ColumnHeadersVisible = false;
            m_tree.OptionsView.ShowColumns = false;
            m_tree.OptionsView.ShowIndicator = false;
            m_tree.OptionsView.ShowHorzLines = false;
            m_tree.OptionsView.ShowVertLines = false;
            m_tree.OptionsFind.AllowFindPanel = true;
            m_tree.OptionsFind.AlwaysVisible = true;
            m_tree.OptionsFind.ShowFindButton = false;
            m_tree.OptionsFind.FindNullPrompt = Resources.Names.Find + " ...";
            m_tree.TreeLineStyle = LineStyle.Percent50;
            // Focus changes are reported as SelectedLinkChanged, and mouse and key events drive
            // the open, menu, rename and delete actions below.
            m_tree.FocusedItemChanged += Tree_FocusedRowChanged;
            m_tree.MouseDoubleClick += Tree_MouseDoubleClick;
            m_tree.MouseDown += Tree_MouseDown;
            m_tree.KeyDown += Tree_KeyDown;

            m_tree.Dock = DockStyle.Fill;
            Controls.Add(m_tree);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Walks the path one segment at a time from the root. For example, names "root", "a", "b"
        /// need m_root's VirtualName to be "root", then a child "a", then a grandchild "b". If any
        /// segment has no match, find becomes false and focus stays where it was.
        /// </summary>
        public void SelectNode(string virtualFullName)
        {
            var names = PathHelper.SplitPath(virtualFullName);
            if (names.Length == 0)
                return;

            var find = m_root?.Node.VirtualName == names[0];
            TreeNodeModel item = find ? m_root : null;

            // Updates are suspended while nodes are toggled, and EndUpdate is in finally so the
            // tree resumes drawing even if a lookup throws.
            m_tree.BeginUpdate();
            try
            {
                for (int i = 1; i < names.Length && item != null && find; i++)
                {
                    find = false;

                    foreach (var child in item.Children)
                    {
                        if (child.Node.VirtualName == names[i])
                        {
                            var node = m_tree.FindNode(x => m_tree.GetDataRecordByNode(x) == child);
                            // The node is expanded and then collapsed at once, so a node that was
                            // collapsed ends up collapsed again.
                            if (node != null && !node.Expanded)
                            {
                                node.Expanded = true;
                                node.Expanded = false;
                            }

                            item = child;
                            find = true;
                            break;
                        }
                    }
                }

                if (find)
                    SelectedTreeNode = item;
            }
            finally
            {
                m_tree.EndUpdate();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            AttachExplorer();
        }
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            var explorer = _explorer;
            DetachExplorer();
            // The explorer is kept so that OnHandleCreated attaches it again.
            _explorer = explorer;
        }
        /// <summary>
        /// Keeps the empty area below the rows and the find panel in the same colour as the
        /// control.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);

            m_tree.Appearance.Empty.BackColor = BackColor;

            var fp = m_tree.Controls.OfType<DevExpress.Utils.FindPanel>().FirstOrDefault();
            if (fp != null)
                fp.BackColor = BackColor;
        }

        private void Explorer_StructureChanged(object sender, FileSystemLinkChangeEventArgs e)
        {
        }

        /// <summary>
        /// Binds only when both a handle and an explorer exist. If the explorer has no root, the
        /// tree is cleared instead.
        /// </summary>
        private void AttachExplorer()
        {
            if (!IsHandleCreated || _explorer == null)
                return;

            var root = Explorer.Root;
            if (root == null)
            {
                m_root = null;
                m_tree.DataSource = null;
                m_tree.OptionsView.ShowIndicator = false;
                return;
            }

            // The root is re-read from its source first. An existing m_root is then reused and
            // updated, so its child models and their loaded state survive reattaching.
            root.Reload();

            if (m_root == null)
                m_root = new TreeNodeModel(this, Explorer.Root);
            else
                m_root.Update(Explorer.Root);

            // The tree is bound to the root model when the root row is shown, and otherwise to the
            // root's children list. If that is the same object the tree already holds,
            // RefreshDataSource is called so the reloaded data is still redisplayed.
            var sourceChanged = !ReferenceEquals(Explorer.ShowRoot ? (object)m_root : m_root.Children, m_tree.DataSource);
            m_tree.DataSource = Explorer.ShowRoot ? (object)m_root : m_root.Children;

            if (!sourceChanged)
                RefreshDataSource();

            m_tree.OptionsView.ShowIndicator = false;
            m_tree.ExpandToLevel(Explorer.ShowRoot ? 1 : 0);

            DirectoryLoaded?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Clears the root model and the tree's data source, so the next attach builds a new root
        /// model.
        /// </summary>
        private void DetachExplorer()
        {
            if (_explorer != null)
            {
                m_root = null;
                m_tree.DataSource = null;

                try
                {
                }
                finally
                {
                    _explorer = null;
                }
            }
        }
        public void RefreshDataSource()
        {
            m_tree.RefreshDataSource();
        }

        private void Tree_FocusedRowChanged(object sender, EventArgs e)
        {
            OnFocusChanged();
        }
        /// <summary>
        /// Raised only when the focused item is a TreeNodeModel. Focus moving to no row raises
        /// nothing.
        /// </summary>
        private void OnFocusChanged(TreeNodeModel source = null)
        {
            if (m_tree.FocusedItem is TreeNodeModel model)
                SelectedLinkChanged?.Invoke(this, new VirtualFileExplorerNodeEventArgs(model.Node));
        }

        // Tree events
        private void Tree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a double-click on a cell whose item is not a directory raises FileOpen.
            var hitInfo = (sender as TreeList)?.CalcHitInfo(e.Location);
            if (hitInfo == null)
                return;

            var node = hitInfo.HitInfoType == HitInfoType.Cell ? m_tree.GetDataRecordByNode(hitInfo.Node) as TreeNodeModel : null;
            if (node == null || node.Node.Type == FileSystemLinkType.Directory)
                return;

            FileOpen?.Invoke(this, new VirtualFileExplorerNodeEventArgs(node.Node));
        }
        /// <summary>
        /// A right-click on a cell builds a new context menu for the node under the mouse. Any
        /// failure while building or showing it is reported through UIManager.
        /// </summary>
        private void Tree_MouseDown(object sender, MouseEventArgs e)
        {
            var hitInfo = (sender as TreeList)?.CalcHitInfo(e.Location);
            if (hitInfo == null)
                return;

            if (e.Button != MouseButtons.Right)
                return;

            var node = hitInfo.HitInfoType == HitInfoType.Cell ? m_tree.GetDataRecordByNode(hitInfo.Node) as TreeNodeModel : null;
            if (node == null)
                return;

            // The clicked row is focused first, so the selection and SelectedLinkChanged match the
            // item the menu acts on.
            m_tree.FocusedNode = hitInfo.Node;

            try
            {
                var link = node.Link;

                var menu = new ContextMenuStrip();
                // Dispose is posted with BeginInvoke rather than called inside Closed, so the menu
                // is released only after the current event processing is finished.
                menu.Closed += (s, e2) => BeginInvoke(new Action(menu.Dispose));

                if (link != null)
                {
                    // New file and new folder are offered only on writable links that are not
                    // files, for nodes that are not virtual.
                    if (link.Type != FileSystemLinkType.File &&
                        link.CanWrite &&
                        !node.Node.IsVirtual)
                    {
                        menu.Items.Add(Resources.Names.AddFile, null, (s, e2) => OnAdd(node, true));
                        menu.Items.Add(Resources.Names.AddFolder, null, (s, e2) => OnAdd(node, false));
                    }

                    if (!node.Node.NodeReadOnly)
                    {
                        if (menu.Items.Count > 0)
                            menu.Items.Add(new ToolStripSeparator());

                        // Both remove and rename need the item and its parent link to be writable.
                        if (link.Parent.CanWrite && link.CanWrite)
                            menu.Items.Add(Resources.Names.Remove, null, (s, e2) => OnRemove(node));
                        if (link.Parent.CanWrite && link.CanWrite)
                            menu.Items.Add(Resources.Names.ChangeName, null, (s, e2) => OnRename(hitInfo.Node));
                    }
                }

                if (menu.Items.Count > 0)
                    menu.Items.Add(new ToolStripSeparator());

                // Refresh is added to every menu, so the menu is never empty when it is shown.
                menu.Items.Add(Resources.Names.Refresh, null, (s, e2) => OnRefresh());

                var exception = node.Node.LoadException;
                if (exception != null)
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add(Resources.Names.ShowException, null, (s, e2) => FenraNix.UI.UIManager.ShowExceptionAsync(this, exception));
                }

                ItemMenuResolve?.Invoke(this, new TreeNodeMenuResolveEventArgs(menu, node.Node));
                // Opens the menu at the left edge and just below the bottom of the clicked cell.
                menu.Show(m_tree, hitInfo.Bounds.Left, hitInfo.Bounds.Bottom);
            }
            catch (Exception x)
            {
                FenraNix.UI.UIManager.ShowExceptionAsync(this, x);
            }
        }
        private void Tree_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 and Delete pass check as true, so items that are read-only are skipped without a
            // prompt.
            if (e.Modifiers == Keys.None && e.KeyData == Keys.F2)
            {
                if (m_tree.FocusedNode != null)
                {
                    OnRename(m_tree.FocusedNode, true);
                    e.Handled = true;
                }
            }
            else if (e.Modifiers == Keys.None && e.KeyData == Keys.Delete && SelectedTreeNode != null)
            {
                OnRemove(SelectedTreeNode, true);
                e.Handled = true;
            }
        }

        private void OnRefresh()
        {
            // Re-reads every loaded folder from its source, then redraws the tree.
            m_root?.ReloadRecursive(true);
            RefreshDataSource();
        }
        private void OnOpen(TreeNodeModel node, bool forEdit)
        {
            if (node.Type != FileSystemLinkType.File)
                return;

            try
            {
                if (forEdit)
                    FileEdit?.Invoke(this, new VirtualFileExplorerNodeEventArgs(node.Node));
                else
                    FileOpen?.Invoke(this, new VirtualFileExplorerNodeEventArgs(node.Node));
            }
            catch (Exception x)
            {
                FenraNix.UI.UIManager.ShowExceptionAsync(this, x);
            }
        }
        private void OnCopy(TreeNodeModel node)
        {
        }
        private void OnAdd(TreeNodeModel node, bool file)
        {
            // After the node is created, the parent model is reloaded so a model for the new node
            // exists before SelectedNode searches for it.
            var newNode = file ?
                node.Node.CreateNewFile() :
                node.Node.CreateDirectoryFile();

            node.Reload();
            RefreshDataSource();

            SelectedNode = newNode;
        }
        private void OnRename(TreeListNode node, bool check = false)
        {
            if (check)
            {
                var readOnly = (m_tree.GetDataRecordByNode(node) as TreeNodeModel)?.Node.NodeReadOnly;
                if (readOnly == true)
                    return;
            }

            // Editing is enabled just for this edit and turned off again by the HiddenEditor
            // handler. If the editor cannot be shown, it is turned off here at once. A committed
            // edit goes through the DisplayName setter, which renames the node.
            m_tree.AllowEditItems = true;
            m_tree.FocusedNode = node;
            m_tree.FocusedColumn = m_tree.Columns["DisplayName"];

            if (m_tree.CanShowEditor)
                m_tree.ShowEditor();
            else
                m_tree.AllowEditItems = false;
        }

        /// <summary>
        /// Called from a drop. The returned bool tells the tree whether the arrange succeeded.
        /// </summary>
        private bool OnMove(TreeNodeModel arrangingItem, TreeNodeModel destination)
        {
            try
            {
                VirtualFileExplorerNode newNode;

                try
                {
                    // The finally below reloads the old parent and the destination even when
                    // MoveTo throws, so the tree shows whatever state the move left. The outer
                    // catch then reports the error and returns false.
                    newNode = arrangingItem.Node.MoveTo(destination.Node);
                }
                finally
                {
                    arrangingItem.Parent?.Reload();
                    destination.Reload();
                    RefreshDataSource();
                }

                // The new node is selected only when the move succeeds.
                SelectedNode = newNode;
                return true;
            }
            catch (Exception x)
            {
                FenraNix.UI.UIManager.ShowExceptionAsync(this, x);
                return false;
            }
        }
        private void OnRemove(TreeNodeModel node, bool check = false)
        {
            // From the keyboard, check is true and protected items return without a prompt. From
            // the menu, those items were already filtered when the menu was built.
            if (check && (node.Node.NodeReadOnly || !node.Link.CanWrite))
                return;

            // Deletion goes ahead only when the user answers Yes to the confirmation that names
            // the item.
            if (MessageBox.Show(Resources.Names.FileSystemDeleteQuestion0.ErrorSafeFormat(node.DisplayName), null, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            try
            {
                try
                {
                    node.Node.Delete();
                }
                finally
                {
                    // Only models created by Reload get a Parent; it is null for the root model,
                    // hence the null check.
                    node.Parent?.Reload();
                    RefreshDataSource();
                }
            }
            catch (Exception x)
            {
                FenraNix.UI.UIManager.ShowExceptionAsync(this, x);
            }
        }

        /// <summary>
        /// Detaches before the base dispose, which clears the tree's data source and the model
        /// references.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DetachExplorer();
            base.Dispose(disposing);
        }

        #endregion
    }
}
