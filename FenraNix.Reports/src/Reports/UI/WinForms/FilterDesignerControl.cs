/*
 * Builds an editable tree view of a report list filter and keeps it in step with the filter's
 * model. Setting Filter rebuilds the designer surface with up to three sections: view arguments,
 * user arguments, and the root condition group. Nested node classes wrap model elements, and two
 * proxy collections rebuild child nodes whenever the model's Arguments or Childs collections
 * change. Menus, popup tree pickers and key handlers only change the model. The node tree then
 * follows through those proxies and through each node's PropertyChanged subscription, which
 * triggers a re-layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.Collections.ObjectModel;
using FenraNix.ComponentModel;
using FenraNix.Reports.Data;
using FenraNix.Reports.Settings;
using FenraNix.UI;
using FenraNix.UI.WinForms.Controls.TreeDesigners;
using FenraNix.UI.WinForms.Screens;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.WinForms
{
    public class FilterDesignerControl : TreeDesignerControl
    {
        // Properties

        private ListReportContextFilter _filter;
        /// <summary>
        /// Assigning a different filter discards the current surface and builds a new one from the
        /// filter's context. Assigning null, or a filter whose context or context arguments are
        /// null, leaves Surface null even though the field is updated.
        /// </summary>
        public ListReportContextFilter Filter
        {
            get => _filter;
            set
            {
                // Re-assigning the same instance is ignored, so the existing nodes, selection and
                // layout survive.
                if (_filter != value)
                {
                    // The whole rebuild runs inside an ObjectSuspender scope on the control. That
                    // scope closes both when the method finishes and when it returns early below.
                    using (new ObjectSuspender(this))
                    {
                        // The old surface is cleared before the field changes, so an early return
                        // below never leaves the previous filter's tree attached to the new
                        // filter.
                        Surface = null;

                        _filter = value;
                        if (_filter != null)
                        {
                            var context = _filter.GetContext();
                            if (context == null)
                                return;

                            var arguments = context.Arguments;
                            if (arguments == null)
                                return;

                            // The filter is edited in place here: a filter without a root group is
                            // given an empty one, so the Filter section always has a group node to
                            // add conditions to.
                            if (_filter.Root == null)
                                _filter.Root = new ListReportContextFilterGroup();

                            Surface = new TreeDesignerSurface();

                            // List arguments

                            if (arguments.Where(x => x.IsViewArgument).ToList().Count > 0)
                            {
                                // This section appears only when at least one argument is a view
                                // argument. Its nodes are created once here and are not
                                // re-synchronised when the argument list later changes.
                                var listArgumentsHeader = CreateHeaderNode("View Arguments");
                                foreach (var listArgument in arguments.Where(x => x.IsViewArgument))
                                    listArgumentsHeader.Nodes.Add(new ListArgumentNode(listArgument));

                                Surface.Nodes.Add(listArgumentsHeader);
                            }

                            // User arguments
                            var userArgumentsHeader = new UserArgumentNodeHeader(context, "User Arguments");
                            // The user-argument header is always added, even when empty. It owns a
                            // proxy collection that fills and refreshes its children from the
                            // non-view arguments.
                            Surface.Nodes.Add(userArgumentsHeader);

                            // Filter
                            var filterHeader = CreateHeaderNode("Filter");
                            // The root group becomes the only child of the Filter header. That is
                            // why the group and condition code treats a GroupNode whose parent is
                            // not a GroupNode as the root.
                            filterHeader.Nodes.Add(new GroupNode(_filter.Root));

                            Surface.Nodes.Add(filterHeader);
                        }
                    }
                }
            }
        }

        // Abstract

        private enum NodeType
        {
            /// <summary>
            /// ListArgumentNode, UserArgumentNodeHeader and UserArgumentNode all report this value,
            /// so it does not tell those three apart.
            /// </summary>
            ListArgument,
            ConditionGroup,
            Condition
        }

        /// <summary>
        /// Base for every node that stands for a model element. Select and the proxy collections
        /// find nodes by comparing this Model reference, so each node is bound to exactly one
        /// element for its lifetime.
        /// </summary>
        private abstract class Node : TreeDesignerNode
        {
            // Properties

            public abstract NodeType NodeType { get; }

            public ListReportContextElement Model { get; }

            // Ctor

            protected Node(ListReportContextElement model)
            {
                // A node always needs a model: the constructor throws on null, so every Node found
                // in the tree has a non-null Model.
                Guard.ArgumentNotNull(model, nameof(model));

                Model = model;
                // Any property change on the element, such as a renamed argument, a new operator
                // or an enabled flag, requests a new layout, so texts computed in ToString
                // overrides are drawn again.
                Model.PropertyChanged += (s, e) => NeedPerformLayout();
            }
        }
        /// <summary>
        /// Clickable text item that opens a drop-down menu of named values. Subclasses supply the
        /// entries and react to the chosen value.
        /// </summary>
        private abstract class ContextMenuStripItem : TreeDesignerNodeLineItemText
        {
            // Abstract

            protected abstract IEnumerable<NamedValue<object>> GetMenuItems();
            /// <summary>
            /// Receives the Value of the chosen NamedValue, not its name. Subclasses therefore tell
            /// entries apart by type or by sentinel values.
            /// </summary>
            protected abstract void OnMenuClick(object menuItem);

            // Properties

            public override bool IsStatic => false;

            // Behavior

            protected override void OnClick()
            {
                // The menu is shown relative to the owning FilterDesignerControl. If the item is
                // not on a surface owned by one, the click does nothing.
                var surface = Surface;
                if (surface == null)
                    return;

                var designer = surface.Owner as FilterDesignerControl;
                if (designer == null)
                    return;

                var menu = new ContextMenuStrip();

                foreach (var menuItem in GetMenuItems())
                {
                    // A null entry from GetMenuItems becomes a separator. An entry whose Value is
                    // null is still a normal, clickable item.
                    if (menuItem == null)
                        menu.Items.Add(new ToolStripSeparator());
                    else
                    {
                        // The value is copied into a local for each entry, so every click handler
                        // passes its own entry's value rather than one shared value.
                        var value = menuItem.Value;
                        menu.Items.Add(menuItem.Name, null, (s, e) => OnMenuClick(value));
                    }
                }

                // The menu opens just below the clicked item, at the left edge and bottom of the
                // item's display rectangle in designer coordinates.
                var rect = Layout.DisplayRectangleWithOffset;
                menu.Show(designer, rect.Left, rect.Bottom);
            }
        }
        /// <summary>
        /// Clickable item that opens a resizable popup with a lazily loaded tree. Subclasses fill
        /// each level and react to the node the user picks.
        /// </summary>
        private abstract class TreeSelectorItem : TreeDesignerNodeLineItem
        {
            // Abstract

            protected abstract void LoadNodes(IList<DynamicTreeNode> nodeCollection, DynamicTreeNode currentNode);
            /// <summary>
            /// Runs when the user picks a node in the popup. Implementations check the node's Tag
            /// and ignore picks that are not real choices, such as folder or category nodes.
            /// </summary>
            protected abstract void NodeSelected(TreeNode node);

            // Behavior

            protected override void OnClick()
            {
                // The tree asks for its nodes through the LoadNodes event. The implementations
                // here treat a null current node as the top level and otherwise fill the children
                // of the node being expanded.
                var content = new DynamicTreeControl();
                content.LoadNodes += (s, e) => LoadNodes(e.NodeCollection, e.CurrentNode);

                // The popup starts at 400 by 500 pixels, cannot shrink below that, and can grow to
                // at most 800 by 1200.
                var popup = new Popup(content)
                {
                    Resizable = true,
                    Size = new Size(400, 500),
                    MinimumSize = new Size(400, 500),
                    MaximumSize = new Size(800, 1200)
                };

                // The selection handler changes the model inside an ObjectSuspender scope on the
                // surface, then closes the popup. The popup also closes when the picked node was
                // ignored.
                content.NodeSelected += (s, e) =>
                {
                    using (new ObjectSuspender(Surface))
                        NodeSelected(e.Node);

                    popup.Close();
                };

                // The popup is anchored to the item's display rectangle on the designer.
                popup.Show(Designer, Layout.DisplayRectangleWithOffset);
            }
        }

        // Static

        private static void Move(ListReportContextFilterNode node, int shift)
        {
            // Move inside group

            var group = node.ParentGroup;
            // Moves a condition or group inside its parent group's Childs list. A node with no
            // parent group, such as the root, stays where it is.
            if (group != null)
            {
                // The target index is held within 0 and Count-1. Example: with five children,
                // index 2 and shift -1 ask for index 1, so the node is removed and reinserted
                // there. When the target equals the start index, the list is left untouched and
                // raises no change.
                var startIndex = group.Childs.IndexOf(node);
                var endIndex = DataHelper.ValueToRange(startIndex + shift, 0, group.Childs.Count - 1);

                if (startIndex != endIndex)
                {
                    // Removing first and then inserting at an index no greater than Count-1 of the
                    // original list always stays in range for the shortened list. Index Count-1
                    // then appends at the end.
                    group.Childs.RemoveAt(startIndex);
                    group.Childs.Insert(endIndex, node);
                }
            }
        }
        /// <summary>
        /// Reorders an argument inside its context's Arguments list. That list also holds view
        /// arguments, which the user-argument section does not show, so a one-step move can pass a
        /// view argument and leave the visible order unchanged.
        /// </summary>
        private static void Move(ListReportContextArgument node, int shift)
        {
            var context = node.GetContext();
            if (context != null)
            {
                var startIndex = context.Arguments.IndexOf(node);
                // This uses the same clamping and remove-then-insert order as the group overload,
                // so the argument nodes are rebuilt in the new order through the header's proxy
                // collection.
                var endIndex = DataHelper.ValueToRange(startIndex + shift, 0, context.Arguments.Count - 1);

                if (startIndex != endIndex)
                {
                    context.Arguments.RemoveAt(startIndex);
                    context.Arguments.Insert(endIndex, node);
                }
            }
        }
        /// <summary>
        /// Selects the first editable item of the node bound to the given model element. It is used
        /// after moves and inserts so keyboard focus stays on the same element.
        /// </summary>
        private static void Select(TreeDesignerSurface surface, ListReportContextElement model)
        {
            if (surface != null && model != null)
            {
                // The search walks the whole surface in pre-order and skips plain header nodes,
                // which are not Node instances. Only the first node bound to this element counts.
                var node = surface.Nodes.GetPreOrder().Where(x => x is Node).FirstOrDefault(x => ((Node)x).Model == model);
                // The selected item is the node's first non-static item across its content lines.
                // If the node has no such item, the selection is set to null.
                var item = node?.ContentLines.SelectMany(x => x.Items).FirstOrDefault(x => !x.IsStatic);

                if (node != null)
                    surface.SelectedItem = item;
            }
        }

        // Methods

        private TreeDesignerNode CreateHeaderNode(string name)
        {
            // Header nodes are plain tree nodes with a single black title. They carry no model, so
            // Select and the model lookups never match them.
            var treeNode = new TreeDesignerNode();
            var lineNode = new TreeDesignerNodeLine();

            var titleItem = new TreeDesignerNodeLineItemText(name) { Color = Color.Black };
            lineNode.Items.Add(titleItem);
            treeNode.ContentLines.Add(lineNode);

            return treeNode;
        }

        // Nodes

        private class ListArgumentNode : Node
        {
            // Properties

            public override NodeType NodeType => NodeType.ListArgument;

            // Ctor

            public ListArgumentNode(ListReportContextArgument model)
                : base(model)
            {
                // First line: an inline editor for the argument's DisplayName, a grey separator,
                // and the value item that opens a filter editor for the argument's Value.
                var line1 = new TreeDesignerNodeLine();
                line1.Items.Add(new TreeDesignerNodeLineItemDynamicEditor { DataSource = model, DataMember = "DisplayName" });
                line1.Items.Add(": ").Color = Color.DarkGray;
                line1.Items.Add(new ArgumentNodeValueItem());
                ContentLines.Add(line1);

                var line2 = new TreeDesignerNodeLine();
                // The type text is built once, when the node is created, and shows "none" for an
                // argument without a type. The Items.Add overloads used here return the added
                // item, so its colour can be set in the same statement.
                line2.Items.Add("  Type: " + (model.Type != null ? model.Type.ToString() : "none")).Color = Color.DarkGray;
                line2.Items.Add("  Visible: ").Color = Color.DarkGray;
                line2.Items.Add(new TreeDesignerNodeLineItemDynamicEditor { DataSource = model, DataMember = "Visible" });
                ContentLines.Add(line2);
            }

            // Nodes

            protected override TreeDesignerNodeCollection CreateNodeCollection() => null;
        }
        /// <summary>
        /// Header of the user-argument section. Its model is the whole ListReportContext, and its
        /// children are mirrored from the context's arguments that are not view arguments.
        /// </summary>
        private class UserArgumentNodeHeader : Node
        {
            // Node

            private class ProxyNodeCollection : TreeDesignerNodeCollection
            {
                // Properties

                public override bool IsReadOnly => _isReadOnly;
                /// <summary>
                /// The collection is read-only to everyone except Synchronize, which opens it only
                /// for the time it takes to rebuild.
                /// </summary>
                private bool _isReadOnly = true;

                /// <summary>
                /// Set only while the constructor runs the first synchronisation, so filling the
                /// collection at creation does not raise collection-changed notifications.
                /// </summary>
                private readonly bool _suppress;

                // Ctor

                public ProxyNodeCollection(UserArgumentNodeHeader owner)
                    : base(owner)
                {
                    // The first synchronisation fills the children before the change subscription
                    // is made. After that, every change to the model's Arguments list
                    // re-synchronises at once.
                    _suppress = true;
                    Synchronize();
                    owner.Model.Arguments.CollectionChanged += (s, e) => Synchronize();
                    _suppress = false;
                }

                // Behavior

                private void Synchronize()
                {
                    // View arguments are left out, so only user arguments get child nodes. The
                    // filtered sequence is copied to a list before it is handed to the helper.
                    var set = ((UserArgumentNodeHeader)Owner).Model.Arguments.Where(x => !x.IsViewArgument);

                    try
                    {
                        _isReadOnly = false;
                        // SynchronizeWithOrder matches existing nodes to arguments by reference
                        // and builds a UserArgumentNode only for an unmatched argument. The
                        // finally block locks the collection again even if the helper throws.
                        CollectionHelper.SynchronizeWithOrder(set.ToList(), this,
                            (x, y) => x == ((UserArgumentNode)y).Model,
                            item => new UserArgumentNode(item));
                    }
                    finally
                    {
                        _isReadOnly = true;
                    }
                }

                /// <summary>
                /// Notifications are dropped only while _suppress is true, that is, during the
                /// constructor's first fill.
                /// </summary>
                protected override void OnCollectionChanged()
                {
                    if (!_suppress)
                        base.OnCollectionChanged();
                }
            }

            // Node

            private class TitleItem : ContextMenuStripItem
            {
                // Properties

                public ListReportContext Model => (ListReportContext)((Node)base.Line.Node).Model;

                // Behavior

                protected override IEnumerable<NamedValue<object>> GetMenuItems()
                {
                    // The single entry has a null value but is not itself null, so it is a normal
                    // menu item, not a separator.
                    yield return new NamedValue<object>(null, "Add Argument");
                }

                protected override void OnMenuClick(object menuItem)
                {
                    // The new argument reaches the tree through the proxy collection's
                    // subscription to Arguments, not through any code here.
                    Model.AddArgument();
                }
            }

            // Properties

            public override NodeType NodeType => NodeType.ListArgument;
            /// <summary>
            /// Narrows the base Model to the ListReportContext that was passed to the constructor.
            /// </summary>
            public ListReportContext Model => (ListReportContext)base.Model;

            // Ctor

            public UserArgumentNodeHeader(ListReportContext context, string text)
                : base(context)
            {
                // The title item shows the given text and opens the Add Argument menu when
                // clicked.
                var line1 = new TreeDesignerNodeLine();
                line1.Add(new TitleItem { Text = text, Color = Color.Black });
                ContentLines.Add(line1);
            }

            // Behavior

            protected override void OnKeyDown(TreeDesignerElementKeyboardEventArgs e)
            {
                // Keys are first offered to the base handler, and Insert is acted on only if the
                // base left the event unhandled.
                base.OnKeyDown(e);

                if (e.Handled)
                    return;

                if (e.Keyboard.KeyData == Keys.Insert)
                {
                    // Insert adds an argument and then selects it. Select can find the new node
                    // only once the proxy collection has mirrored the argument into the tree.
                    var argument = Model.AddArgument();
                    Select(Surface, argument);

                    e.Handled = true;
                }
            }

            /// <summary>
            /// Lets a child argument node pass on keys it does not handle, so Insert pressed on an
            /// argument also adds a new argument.
            /// </summary>
            internal void RaiseOnKeyDown(TreeDesignerElementKeyboardEventArgs e)
            {
                OnKeyDown(e);
            }

            // Nodes

            protected override TreeDesignerNodeCollection CreateNodeCollection() => new ProxyNodeCollection(this);
        }
        private class UserArgumentNode : Node
        {
            // Node

            private class TypeItem : TreeSelectorItem
            {
                // Properties

                private ListReportContextArgument Model => ((UserArgumentNode)base.Line.Node).Model;

                // Behavior

                protected override void LoadNodes(IList<DynamicTreeNode> nodeCollection, DynamicTreeNode currentNode)
                {
                    // At the top level the popup shows three bold, expandable categories. Each
                    // category is tagged with the argument source it lists.
                    if (currentNode == null)
                    {
                        var font = new Font(Surface.Owner.Font, FontStyle.Bold);

                        // A new bold Font is created each time the top level loads, based on the
                        // surface owner's font.
                        nodeCollection.Add(new DynamicTreeNode(false) { NodeFont = font, Text = "Types", Tag = ReportViewArgumentSource.Value });
                        nodeCollection.Add(new DynamicTreeNode(false) { NodeFont = font, Text = "Views", Tag = ReportViewArgumentSource.Record });
                        nodeCollection.Add(new DynamicTreeNode(false) { NodeFont = font, Text = "Dictionaries", Tag = ReportViewArgumentSource.Dictionary });

                        return;
                    }

                    // Only category nodes load children. Leaf type nodes carry a
                    // ReportViewArgumentType tag and get nothing here.
                    if (currentNode.Tag is ReportViewArgumentSource)
                    {
                        const string many = " [many]";

                        switch ((ReportViewArgumentSource)currentNode.Tag)
                        {
                            // Each dictionary appears twice, as a single value and as "[many]".
                            // The same dictionary name is stored with the many flag set to false
                            // or true.
                            case ReportViewArgumentSource.Dictionary:
                                foreach (var dictionary in Model.GetUnit().DictionaryProvider)
                                {
                                    nodeCollection.Add(new DynamicTreeNode(true) { Text = dictionary.Name, Tag = new ReportViewArgumentType(ReportViewArgumentSource.Dictionary, dictionary.Name, false) });
                                    nodeCollection.Add(new DynamicTreeNode(true) { Text = dictionary.Name + many, Tag = new ReportViewArgumentType(ReportViewArgumentSource.Dictionary, dictionary.Name, true) });
                                }
                                break;
                            case ReportViewArgumentSource.Record:
                                // Only views whose BuildStructureType is None are offered, sorted
                                // by display name. The tag stores the view's Name, while the text
                                // shows its DisplayName.
                                foreach (var view in Model.GetUnit().ViewDefinitionProvider.Where(x => x.BuildStructureType == ReportViewBuildStructureType.None).OrderBy(x => x.DisplayName))
                                {
                                    var viewName = view.DisplayName;
                                    nodeCollection.Add(new DynamicTreeNode(true) { Text = viewName, Tag = new ReportViewArgumentType(ReportViewArgumentSource.Record, view.Name, false) });
                                    nodeCollection.Add(new DynamicTreeNode(true) { Text = viewName + many, Tag = new ReportViewArgumentType(ReportViewArgumentSource.Record, view.Name, true) });
                                }
                                break;
                            default:
                                // The Types category lists ten primitive types, each as a single
                                // value and as an array type for "[many]". With DateTimeRange
                                // added as a single value only, that makes 21 entries.
                                foreach (var type in new[] { typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal), typeof(string), typeof(DateTime) })
                                {
                                    nodeCollection.Add(new DynamicTreeNode(true) { Text = type.Name, Tag = new ReportViewArgumentType(type) });
                                    nodeCollection.Add(new DynamicTreeNode(true) { Text = type.Name + many, Tag = new ReportViewArgumentType(type.MakeArrayType()) });
                                }
                                nodeCollection.Add(new DynamicTreeNode(true) { Text = "DateTimeRange", Tag = new ReportViewArgumentType(typeof(DateTimeRange)) });
                                break;
                        }
                    }
                }
                /// <summary>
                /// Picking a category node changes nothing. Only a ReportViewArgumentType tag
                /// replaces the argument's Type.
                /// </summary>
                protected override void NodeSelected(TreeNode node)
                {
                    if (node.Tag is ReportViewArgumentType type)
                        Model.Type = type;
                }

                // Object

                public override string ToString()
                {
                    // The shown text is the type formatted against the argument's unit, or a
                    // prompt while no type is chosen.
                    return Model.Type != null ? Model.Type.ToString(Model.GetUnit()) : "[Select Type]";
                }
            }

            // Properties

            public override NodeType NodeType => NodeType.ListArgument;
            /// <summary>
            /// Narrows the base Model to the argument passed to the constructor. TypeItem reads it
            /// through its line's node.
            /// </summary>
            public ListReportContextArgument Model => (ListReportContextArgument)base.Model;

            // Ctor

            public UserArgumentNode(ListReportContextArgument model)
                : base(model)
            {
                {
                    // The nested braces only scope each line variable. The first line edits the
                    // name and value, and the second the group name, type and visibility.
                    var line1 = new TreeDesignerNodeLine();
                    line1.Items.Add(new TreeDesignerNodeLineItemDynamicEditor { DataSource = model, DataMember = "DisplayName", Color = Color.DimGray });
                    line1.Items.Add(": ");
                    line1.Items.Add(new ArgumentNodeValueItem { Color = Color.DimGray });
                    ContentLines.Add(line1);
                }
                {
                    var line2 = new TreeDesignerNodeLine();
                    line2.Items.Add("Group: ").Color = Color.DarkGray;
                    line2.Items.Add(new TreeDesignerNodeLineItemDynamicEditor { DataSource = model, DataMember = "GroupDisplayName" });
                    line2.Items.Add("  Type: ");
                    // The type is picked with the TypeItem popup rather than an inline editor,
                    // because the choice comes from the unit's dictionaries and views as well as
                    // fixed primitive types.
                    line2.Items.Add(new TypeItem { Color = Color.DimGray });
                    line2.Items.Add("  Visible: ");
                    line2.Items.Add(new TreeDesignerNodeLineItemDynamicEditor { DataSource = model, DataMember = "Visible", Color = Color.DimGray });
                    ContentLines.Add(line2);
                }
            }

            // Behavior

            protected override void OnKeyDown(TreeDesignerElementKeyboardEventArgs e)
            {
                // Moves and deletes act on the model, and the proxy collection rebuilds the nodes
                // afterwards. Select then finds the argument's node again.
                base.OnKeyDown(e);

                if (e.Handled)
                    return;

                // Ctrl+Up moves the argument one place earlier.
                if (e.Keyboard.KeyData == (Keys.Control | Keys.Up))
                {
                    // The move happens inside context.Arguments, which the proxy collection
                    // mirrors, so the node is recreated or reordered before Select runs.
                    Move(Model, -1);
                    Select(Surface, Model);

                    e.Handled = true;
                }
                else if (e.Keyboard.KeyData == (Keys.Control | Keys.Down))
                {
                    Move(Model, 1);
                    Select(Surface, Model);

                    e.Handled = true;
                }
                else if (Parent is UserArgumentNodeHeader parentNode)
                {
                    if (e.Keyboard.KeyData == Keys.Delete)
                    {
                        // Removing the argument from the header's context makes the proxy
                        // collection drop this node. Keys other than Delete go to the header,
                        // where Insert adds an argument.
                        parentNode.Model.Arguments.Remove(Model);
                        e.Handled = true;
                    }
                    else
                        parentNode.RaiseOnKeyDown(e);
                }
            }

            // Nodes

            protected override TreeDesignerNodeCollection CreateNodeCollection() => null;
        }
        /// <summary>
        /// Node for a condition group. Its children are mirrored from the group's Childs list, as
        /// condition nodes and nested group nodes in model order.
        /// </summary>
        private class GroupNode : Node
        {
            // Node

            private class ProxyNodeCollection : TreeDesignerNodeCollection
            {
                // Properties

                public override bool IsReadOnly => _isReadOnly;
                /// <summary>
                /// The collection is read-only outside Synchronize, so children change only through
                /// the model.
                /// </summary>
                private bool _isReadOnly = true;

                /// <summary>
                /// This flag works as in the argument header's proxy collection: it silences
                /// notifications only during the first fill in the constructor.
                /// </summary>
                private readonly bool _suppress;

                // Ctor

                public ProxyNodeCollection(GroupNode owner)
                    : base(owner)
                {
                    // The first fill happens before the subscription to Childs, and every later
                    // change in the group's model triggers a full order-keeping resync.
                    _suppress = true;
                    Synchronize();
                    owner.Model.Childs.CollectionChanged += (s, e) => Synchronize();
                    _suppress = false;
                }

                // Behavior

                private void Synchronize()
                {
                    // The whole Childs list is mirrored, in its own order, without filtering.
                    // Existing nodes are matched by the reference of their Model.
                    var model = ((GroupNode)Owner).Model;
                    var set = model.Childs;

                    try
                    {
                        _isReadOnly = false;
                        CollectionHelper.SynchronizeWithOrder(set, this,
                            (x, y) => x == ((Node)y).Model,
                            item =>
                            {
                                // The node class is chosen from the model type. Any other filter
                                // node type throws NotSupportedException out of Synchronize, after
                                // the finally block locks the collection again.
                                if (item is ListReportContextFilterCondition)
                                    return new ConditionNode((ListReportContextFilterCondition)item);
                                if (item is ListReportContextFilterGroup)
                                    return new GroupNode((ListReportContextFilterGroup)item);

                                throw new NotSupportedException();
                            });
                    }
                    finally
                    {
                        _isReadOnly = true;
                    }
                }

                /// <summary>
                /// Notifications pass through once the constructor has finished.
                /// </summary>
                protected override void OnCollectionChanged()
                {
                    if (!_suppress)
                        base.OnCollectionChanged();
                }
            }

            // Node

            private class TitleItem : ContextMenuStripItem
            {
                // Behavior

                protected override IEnumerable<NamedValue<object>> GetMenuItems()
                {
                    // The two add entries carry the node Type as their value, and OnMenuClick maps
                    // that Type to the model class to create.
                    yield return new NamedValue<object>(typeof(ConditionNode), "Add Conditional");
                    yield return new NamedValue<object>(typeof(GroupNode), "Add Group");

                    yield return null;
                    // The four group types follow a separator. Each is shown with the text that
                    // ListReportContextFilterGroup gives for it.
                    yield return new NamedValue<object>(ListReportContextFilterGroupType.And, ListReportContextFilterGroup.GetGroupTypeString(ListReportContextFilterGroupType.And));
                    yield return new NamedValue<object>(ListReportContextFilterGroupType.Or, ListReportContextFilterGroup.GetGroupTypeString(ListReportContextFilterGroupType.Or));
                    yield return new NamedValue<object>(ListReportContextFilterGroupType.NotAnd, ListReportContextFilterGroup.GetGroupTypeString(ListReportContextFilterGroupType.NotAnd));
                    yield return new NamedValue<object>(ListReportContextFilterGroupType.NotOr, ListReportContextFilterGroup.GetGroupTypeString(ListReportContextFilterGroupType.NotOr));

                    // The root group's parent is the Filter header, not a group, so Remove is
                    // offered only for nested groups.
                    if (base.Line.Node.Parent is GroupNode)
                    {
                        yield return null;
                        // DBNull.Value marks Remove, because a null entry already means a
                        // separator, and because it cannot be mistaken for a group type or a Type.
                        yield return new NamedValue<object>(DBNull.Value, "Remove");
                    }
                }

                protected override void OnMenuClick(object menuItem)
                {
                    // The chosen value is dispatched by its runtime type: a group type switches
                    // And, Or, NotAnd or NotOr, DBNull removes the group, and a Type adds a child.
                    var group = ((GroupNode)base.Line.Node).Model;
                    if (menuItem is ListReportContextFilterGroupType)
                    {
                        group.GroupType = (ListReportContextFilterGroupType)menuItem;
                    }
                    else if (menuItem is DBNull)
                    {
                        // The group leaves its parent group's model; the nodes follow.
                        ((GroupNode)base.Line.Node.Parent).Model.Childs.Remove(group);
                    }
                    else if (menuItem is Type)
                    {
                        // New children are added to this group's model. The proxy collection
                        // creates their nodes.
                        if ((Type)menuItem == typeof(ConditionNode))
                            group.Childs.Add(new ListReportContextFilterCondition());
                        else if ((Type)menuItem == typeof(GroupNode))
                            group.Childs.Add(new ListReportContextFilterGroup());
                    }
                }

                // Object

                public override string ToString()
                {
                    // The title shows the current group type, so after a menu choice the
                    // PropertyChanged re-layout shows the new text.
                    return ((GroupNode)base.Line.Node).Model.GetGroupTypeString();
                }
            }
            /// <summary>
            /// Picks the boolean argument that, per its model property, is the group's condition
            /// argument. The item is greyed while no argument is set.
            /// </summary>
            private class ArgumenteItem : TreeSelectorItem
            {
                // Properties

                public ListReportContextFilterGroup Model => ((GroupNode)base.Line.Node).Model;
                /// <summary>
                /// The colour set by the constructor is used only while a condition argument is
                /// chosen. Otherwise the item is drawn dark grey.
                /// </summary>
                public override Color Color
                {
                    get => Model.ConditionArgument != null ? base.Color : Color.DarkGray;
                    set => base.Color = value;
                }

                // Behavior

                protected override void LoadNodes(IList<DynamicTreeNode> nodeCollection, DynamicTreeNode currentNode)
                {
                    // The list is flat, so only the top level loads. It is also empty when the
                    // group has no context.
                    var context = Model.GetContext();
                    if (context == null || currentNode != null)
                        return;

                    {
                        // Tag true marks the entry that creates a new boolean argument, and Tag
                        // false marks None. Both are leaf nodes.
                        var newNode = new DynamicTreeNode(true) { Text = "Add new argument", ForeColor = Color.DarkBlue, Tag = true };
                        nodeCollection.Add(newNode);
                    }
                    {
                        var newNode = new DynamicTreeNode(true) { Text = "None", ForeColor = Color.DarkBlue, Tag = false };
                        nodeCollection.Add(newNode);
                    }

                    // Only arguments whose type has a bool .NET type are listed, so single-value
                    // bool arguments qualify and arguments with no type are skipped.
                    foreach (var arg in context.Arguments)
                    {
                        if (arg.Type != null && arg.Type.NetType == typeof(bool))
                        {
                            var newNode = new DynamicTreeNode(true) { Text = arg.DisplayName, Tag = arg };
                            nodeCollection.Add(newNode);
                        }
                    }
                }
                /// <summary>
                /// A picked argument is used as it is. Tag true creates a new bool argument in the
                /// context first, and Tag false leaves arg null, which clears the condition
                /// argument.
                /// </summary>
                protected override void NodeSelected(TreeNode node)
                {
                    var arg = node.Tag as ListReportContextArgument;
                    if (arg == null && Equals(node.Tag, true))
                    {
                        arg = Model.GetContext().AddArgument();
                        arg.Type = new ReportViewArgumentType(typeof(bool));
                    }

                    // The group stores the argument by Name, not by reference.
                    Model.ConditionArgumentName = arg?.Name;
                }

                // Object

                public override string ToString()
                {
                    // Shows the argument's display name in brackets, or [None] while no condition
                    // argument is set.
                    var name = Model.ConditionArgument;
                    return name == null ? "[None]" : $"[{name.DisplayName}]";
                }
            }

            // Properties

            public override NodeType NodeType => NodeType.ConditionGroup;
            public ListReportContextFilterGroup Model => (ListReportContextFilterGroup)base.Model;

            // Ctor

            public GroupNode(ListReportContextFilterGroup model)
                : base(model)
            {
                // One line holds the group type menu, the condition argument picker, the
                // ReverseEnabled editor and the effective enabled state.
                var line = new TreeDesignerNodeLine();

                line.Items.Add(new TitleItem { Color = Color.DarkRed });
                line.Items.Add(" ( Condition: ");
                line.Items.Add(new ArgumenteItem { Color = Color.DimGray });
                line.Items.Add(" Reverse Enabled:");
                line.Items.Add(new TreeDesignerNodeLineItemDynamicEditor { DataMember = "ReverseEnabled", DataSource = model, Color = Color.DimGray });
                line.Items.Add(" Enabled:");
                line.Items.Add(new EnabledItem());
                line.Items.Add(")");

                ContentLines.Add(line);
            }

            // Behavior

            protected override void OnKeyDown(TreeDesignerElementKeyboardEventArgs e)
            {
                // The base handler sees keys first. Keys forwarded from child condition nodes also
                // arrive here through RaiseOnKeyDown.
                base.OnKeyDown(e);

                if (e.Handled)
                    return;

                // Same Ctrl+Up and Ctrl+Down keys as on argument nodes; the move happens in the
                // model and the proxy collection re-syncs the tree from it.
                if (e.Keyboard.KeyData == (Keys.Control | Keys.Up))
                {
                    Move(Model, -1);
                    Select(Surface, Model);

                    e.Handled = true;
                }
                else if (e.Keyboard.KeyData == (Keys.Control | Keys.Down))
                {
                    Move(Model, 1);
                    Select(Surface, Model);

                    e.Handled = true;
                }
                else if (e.Keyboard.KeyData == Keys.Delete)
                {
                    // Delete on a nested group removes it from its parent group. On the root,
                    // whose parent is the Filter header, it empties the root group instead,
                    // because the root cannot be removed.
                    if (Parent is GroupNode parent)
                        parent.Model.Childs.Remove(Model);
                    else
                        Model.Childs.Clear();

                    e.Handled = true;
                }
                else if ((e.Keyboard.KeyData & Keys.Insert) == Keys.Insert)
                {
                    // The mask test is narrowed below: plain Insert adds a condition and
                    // Shift+Insert adds a nested group. Other key data that passes the mask test
                    // adds nothing and leaves the event unhandled.
                    ListReportContextFilterNode newModel = null;
                    if (e.Keyboard.KeyData == (Keys.Insert))
                        Model.Childs.Add(newModel = new ListReportContextFilterCondition());
                    else if (e.Keyboard.KeyData == (Keys.Shift | Keys.Insert))
                        Model.Childs.Add(newModel = new ListReportContextFilterGroup());

                    if (newModel != null)
                    {
                        // The new child's node already exists here only if the proxy collection
                        // has resynced from the Childs change. Its first editable item, the column
                        // picker for a condition, is then selected.
                        Surface.SelectedItem = Surface.Nodes.GetPreOrder()
                            .Where(x => x is Node).FirstOrDefault(x => ((Node)x).Model == newModel)
                            ?.ContentLines.SelectMany(x => x.Items).FirstOrDefault(x => !x.IsStatic);

                        e.Handled = true;
                    }
                }
            }

            /// <summary>
            /// Gives child condition nodes a way to forward keys they do not handle, such as
            /// Insert, so the new child is added to this group.
            /// </summary>
            internal void RaiseOnKeyDown(TreeDesignerElementKeyboardEventArgs e)
            {
                OnKeyDown(e);
            }

            // Nodes

            protected override TreeDesignerNodeCollection CreateNodeCollection() => new ProxyNodeCollection(this);

            // Object

            public override string ToString()
            {
                return Model.ToString();
            }
        }
        private class ConditionNode : Node
        {
            // Node

            private class PropertyItem : TreeSelectorItem
            {
                // Properties

                public ListReportContextFilterCondition Model => ((ConditionNode)base.Line.Node).Model;

                // Behavior

                protected override void LoadNodes(IList<DynamicTreeNode> nodeCollection, DynamicTreeNode currentNode)
                {
                    // The column tree starts at the context's Directory at the top level. Deeper
                    // levels open the ReportViewExplorer stored in the expanded node's Tag.
                    var filterDesigner = base.Surface.Owner as FilterDesignerControl;
                    var context = filterDesigner.Filter.GetContext();

                    // Expanding a filter node, whose Tag is not a ReportViewExplorer, yields no
                    // children.
                    var directory = currentNode == null ? context.Directory : currentNode.Tag as ReportViewExplorer;
                    if (directory == null)
                        return;

                    // All sub-directories are drawn in a new bold font derived from the designer's
                    // font.
                    var folderFont = new Font(filterDesigner.Font, FontStyle.Bold);

                    foreach (var child in directory.GetChildsForTree())
                    {
                        // A directory is shown as a leaf only if it has neither sub-directories
                        // nor columns, so empty folders cannot be expanded.
                        var newNode = new DynamicTreeNode(!child.GetChildsForTree().Any() && !child.GetColumns().Any()) { NodeFont = folderFont, Text = ReportDisplayHelper.GetDirectoryDisplayName(child), Tag = child };
                        nodeCollection.Add(newNode);
                    }

                    // After the folders, the filters of each column in this directory are listed,
                    // but only those whose primitive source type is DataSource.
                    foreach (var column in directory.GetColumns())
                        foreach (var filter in column.Filters)
                            if (filter.PropertyPrimitive.Primitive.SourceType == ReportViewColumnValueSourceType.DataSource)
                            {
                                var newNode = new DynamicTreeNode(true) { Text = ReportDisplayHelper.GetFilterDisplayName(filter), Tag = filter };
                                nodeCollection.Add(newNode);
                            }
                }
                /// <summary>
                /// Only a column filter can be picked. Folders are ignored, and the condition's
                /// left operand becomes a new column reference built from the chosen filter.
                /// </summary>
                protected override void NodeSelected(TreeNode node)
                {
                    var filter = node.Tag as ReportViewColumnFilter;
                    if (filter != null)
                        Model.OperandLeft = new ListReportContextFilterColumn(filter);
                }

                // Object

                public override string ToString()
                {
                    // Shows the chosen column, or a prompt while the condition has no left
                    // operand.
                    if (Model.OperandLeft == null)
                        return "[Select Column]";

                    return Model.OperandLeft.ToString();
                }
            }
            /// <summary>
            /// Menu of the operators the condition currently supports, each shown with its operator
            /// text.
            /// </summary>
            private class OperatorItem : ContextMenuStripItem
            {
                // Properties

                public ListReportContextFilterCondition Model => ((ConditionNode)base.Line.Node).Model;

                // Behavior

                protected override IEnumerable<NamedValue<object>> GetMenuItems()
                {
                    // The supported operators come from the condition model, so the list can
                    // differ with the chosen column.
                    foreach (var operatorType in Model.SupportOperatorTypes)
                        yield return new NamedValue<object>(operatorType, ListReportContextFilterCondition.GetOperatorTypeString(operatorType));
                }
                /// <summary>
                /// Only values of the operator enum type are applied. Anything else is ignored.
                /// </summary>
                protected override void OnMenuClick(object menuItem)
                {
                    if (menuItem is ListReportContextFilterConditionOperatorType)
                        Model.OperatorType = (ListReportContextFilterConditionOperatorType)menuItem;
                }

                // Object

                public override string ToString()
                {
                    // A new condition has no operator yet (None has no operator text).
                    if (Model.OperatorType == ListReportContextFilterConditionOperatorType.None)
                        return "[Select Operator]";

                    // Every operator other than None is shown by its operator text.
                    return Model.GetOperatorTypeString();
                }
            }
            /// <summary>
            /// Binds the condition's right operand to a context argument, either an existing one of
            /// a supported type or a newly created one.
            /// </summary>
            private class ValueItem : TreeSelectorItem
            {
                // Properties

                public ListReportContextFilterCondition Model => ((ConditionNode)base.Line.Node).Model;

                // Behavior

                protected override void OnClick()
                {
                    // The popup does not open while the condition supports no right operand types.
                    if (!Model.SupportOperandRightTypes.Any())
                        return;

                    base.OnClick();
                }

                /// <summary>
                /// The list is flat and needs both a context and a chosen column.
                /// </summary>
                protected override void LoadNodes(IList<DynamicTreeNode> nodeCollection, DynamicTreeNode currentNode)
                {
                    var context = Model.GetContext();
                    var operandLeft = Model.OperandLeft;

                    // Without a left operand nothing is listed.
                    if (context == null || operandLeft == null || currentNode != null)
                        return;

                    {
                        // The first entry has no Tag. NodeSelected treats that missing Tag as a
                        // request to create a new argument.
                        var newNode = new DynamicTreeNode(true) { Text = "Create new argument", ForeColor = Color.DarkBlue };
                        nodeCollection.Add(newNode);
                    }

                    // Arguments are offered only if their type is in the supported list, which
                    // Contains compares with the type's equality.
                    var supportedTypes = Model.SupportOperandRightTypes.ToList();
                    foreach (var arg in context.Arguments)
                    {
                        if (arg.Type != null && supportedTypes.Contains(arg.Type))
                        {
                            var newNode = new DynamicTreeNode(true) { Text = arg.DisplayName, Tag = arg };
                            nodeCollection.Add(newNode);
                        }
                    }
                }
                /// <summary>
                /// Picking an existing argument binds it by Name. The tagless entry first creates
                /// an argument typed with the first supported type and named after the left
                /// operand's column.
                /// </summary>
                protected override void NodeSelected(TreeNode node)
                {
                    var arg = node.Tag as ListReportContextArgument;
                    if (arg == null)
                    {
                        // A new argument is added to the context, and the user-argument proxy then
                        // gives it a node in the tree.
                        arg = Model.GetContext().AddArgument();
                        arg.Type = Model.SupportOperandRightTypes.FirstOrDefault();
                        if (Model.OperandLeft != null)
                            arg.DisplayName = Model.OperandLeft.ColumnDisplayName;
                    }

                    // The condition refers to its right operand by argument Name.
                    Model.OperandRightName = arg.Name;
                    // The argument's node is found by model reference. Its value item is then
                    // selected and its editor opened, so the user can enter the argument's value
                    // at once.
                    var argTreeNode = Surface.Nodes
                        .GetPreOrder()
                        .Where(x => x is Node)
                        .FirstOrDefault(x => ((Node)x).Model == arg);
                    if (argTreeNode != null)
                    {
                        // Both argument node types contain an ArgumentNodeValueItem, so this finds
                        // the value editor whether the argument is a view argument or a user
                        // argument.
                        var argNode = argTreeNode.ContentLines.SelectMany(x => x.Items).FirstOrDefault(x => x is ArgumentNodeValueItem) as ArgumentNodeValueItem;
                        Surface.SelectedItem = argNode;
                        argNode?.OpenEditor();
                    }
                }

                // Object

                public override string ToString()
                {
                    // With no operator, or with IsNotNull, nothing is shown for the right operand.
                    if (Model.OperatorType == ListReportContextFilterConditionOperatorType.None || Model.OperatorType == ListReportContextFilterConditionOperatorType.IsNotNull)
                        return string.Empty;

                    // Shows the bound argument's display name in brackets, or a prompt while none
                    // is set.
                    var arg = Model.OperandRight;
                    return arg == null ? "[Select Argument]" : $"[{arg.DisplayName}]";
                }
            }

            // Properties

            public override NodeType NodeType => NodeType.Condition;
            public ListReportContextFilterCondition Model => (ListReportContextFilterCondition)base.Model;

            // Ctor

            public ConditionNode(ListReportContextFilterCondition model)
                : base(model)
            {
                // The single line reads column, operator, value argument, then the effective
                // enabled state.
                var line = new TreeDesignerNodeLine();

                line.Items.Add(new PropertyItem { Color = Color.Blue });
                line.Items.Add(new OperatorItem { Color = Color.DarkGreen });
                line.Items.Add(new ValueItem() { Color = Color.DimGray });
                line.Items.Add(" ( Enabled:");
                line.Items.Add(new EnabledItem());
                line.Items.Add(")");

                ContentLines.Add(line);
            }

            // Behavior

            protected override void OnKeyDown(TreeDesignerElementKeyboardEventArgs e)
            {
                // Keys are handled only while the condition sits under a group node. Anything
                // unhandled is passed to the parent group, so Insert and Shift+Insert add a
                // sibling to that group.
                base.OnKeyDown(e);

                if (e.Handled)
                    return;

                // A condition node whose parent is not a GroupNode handles none of these keys.
                if (Parent is GroupNode parent)
                {
                    if (e.Keyboard.KeyData == (Keys.Control | Keys.Up))
                    {
                        Move(Model, -1);
                        Select(Surface, Model);

                        e.Handled = true;
                    }
                    else if (e.Keyboard.KeyData == (Keys.Control | Keys.Down))
                    {
                        Move(Model, 1);
                        Select(Surface, Model);

                        e.Handled = true;
                    }
                    else if (e.Keyboard.KeyData == Keys.Delete)
                    {
                        // Removing the condition from the parent group's model makes the group's
                        // proxy collection drop this node.
                        parent.Model.Childs.Remove(Model);
                        e.Handled = true;
                    }
                    else
                        parent.RaiseOnKeyDown(e);
                }
            }

            // Nodes

            protected override TreeDesignerNodeCollection CreateNodeCollection() => null;
        }

        // Nodes

        private class ArgumentNodeValueItem : TreeDesignerNodeLineItemEditor
        {
            // Properties

            private ListReportContextArgument Model => (ListReportContextArgument)((Node)base.Line.Node).Model;

            // Behavior

            protected override Control CreateEditor()
            {
                // Used on both argument node types, whose models are always
                // ListReportContextArgument. No editor is created while the argument's unit is
                // null.
                var unit = Model.GetUnit();
                if (unit == null)
                    return null;

                // An argument without a type gets no editor, because the editor control is chosen
                // by type.
                var type = Model.Type;
                if (type == null)
                    return null;

                // ReportControlManager creates the editor for the unit and type, bound to the
                // argument's Value property by name.
                return ReportControlManager.CreateFilterControl(unit, type, Model, nameof(Model.Value));
            }

            // Object

            public override string ToString() => Model.ValueText;
        }
        /// <summary>
        /// Read-only display of whether a condition or group is effectively enabled, which depends
        /// on its own flag and on all enclosing groups.
        /// </summary>
        private class EnabledItem : TreeDesignerNodeLineItemText
        {
            // Properties

            private ListReportContextFilterNode Model => (ListReportContextFilterNode)((Node)base.Line.Node).Model;

            /// <summary>
            /// The walk runs up the ParentGroup chain and stops at the first disabled ancestor.
            /// Example: an enabled condition inside an enabled group inside a disabled group shows
            /// False.
            /// </summary>
            private bool IsEnabled
            {
                get
                {
                    // Every ancestor up to the one with no ParentGroup is checked before the
                    // element's own Enabled flag decides.
                    for (var group = Model.ParentGroup; group != null; group = group.ParentGroup)
                        if (!group.Enabled)
                            return false;

                    return Model.Enabled;
                }
            }

            /// <summary>
            /// Drawn dark green while effectively enabled, and in the base colour otherwise.
            /// </summary>
            public override Color Color
            {
                get => IsEnabled ? Color.DarkGreen : base.Color;
                set => base.Color = value;
            }

            // Object

            public override string ToString()
            {
                // The text is the bool itself, so it reads True or False.
                return IsEnabled.ToString();
            }
        }
    }
}
