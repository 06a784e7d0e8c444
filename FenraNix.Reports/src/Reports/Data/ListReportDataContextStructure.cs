/*
 * Builds and grows the join structure for a list report: a forest of trees whose nodes each pair a
 * list with an alias, plus extension lists attached to the same node. The constructor seeds the
 * forest from the root view's build structure, or creates one node when there is none.
 * IncludeDirectory walks an explorer path from the root view, reuses or adds nodes for
 * foreign-key, inner-list and extension steps, and caches the item it finds by full path.
 * MarkAliasAsUsed flags a node and its ancestors as in use, and GetStructureTree hands out
 * read-only copies of the forest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.DataStructures;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ListReportDataContextStructure
    {
        /// <summary>
        /// Shared by both alias generators and only ever incremented, so no two generated aliases
        /// in one structure carry the same number.
        /// </summary>
        private int m_nextAliasID;

        /// <summary>
        /// One tree per relation tree of the root view's build structure, or a single tree when
        /// there is none; index 0 is the tree that path walks start from by default.
        /// </summary>
        private readonly List<Tree<ListReportDataContextStructureNode>> m_structure = new List<Tree<ListReportDataContextStructureNode>>();
        /// <summary>
        /// Maps an explorer's FullPath to the item resolved for it, so a repeated IncludeDirectory
        /// call for the same path skips the walk.
        /// </summary>
        private readonly Dictionary<string, ListReportDataContextStructureNode.Item> m_directoryCache = new Dictionary<string, ListReportDataContextStructureNode.Item>();
        /// <summary>
        /// Aliases already passed to MarkAliasAsUsed, so repeat calls skip the search and the
        /// ancestor walk.
        /// </summary>
        private readonly HashSet<string> m_usedAliases = new HashSet<string>();

        #region Properties

        /// <summary>
        /// Returns the unit with the highest Level among the root view's unit and the source list
        /// unit of every node; the comparison is strict, so on a tie the first unit found is kept.
        /// </summary>
        public ReportUnit RootUnit
        {
            get
            {
                var result = this.RootView.Unit;

                foreach (var tree in this.m_structure)
                    foreach (var node in tree.GetPreOrder())
                        if (node.Value.Source.List.Unit.Level > result.Level)
                            result = node.Value.Source.List.Unit;

                return result;
            }
        }
        public ReportViewInstance RootView { get; }
        public ReportViewExplorer RootDirectory { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// The template check only rejects template views; non-template root views with or without
        /// a build structure are accepted.
        /// </summary>
        public ListReportDataContextStructure(ReportViewInstance rootView)
        {
            Guard.ArgumentNotNull(rootView, nameof(rootView));
            if (rootView.IsTemplate)
                throw new ArgumentNullException("Can not create list source structure from template list.", "baseList");

            this.RootView = rootView;
            this.RootDirectory = new ReportViewExplorer(rootView);

            // Without a build structure the root view is the only node, and the root directory
            // resolves to its source item.
            if (rootView.BuildStructure == null)
            {
                var tree = new Tree<ListReportDataContextStructureNode>(new ListReportDataContextStructureNode(rootView, null, null, this.GenerateListAlias(), true));
                this.m_structure.Add(tree);

                this.m_directoryCache[this.RootDirectory.FullPath] = tree.Root.Value.Source;

                return;
            }

            foreach (var t in rootView.BuildStructure.SimpleListRelationForestBase)
            {
                // Roots get no parent list or key, while children take their parent's list and the
                // relation's foreign key resolved against rootView. All of these nodes are
                // base-list nodes, so their IsInUse is always true.
                var tree = t.Transform<ReportViewBuildStructure.SimpleListRelation, ListReportDataContextStructureNode>((source, destinationParent) =>
                {
                    var view = rootView.Unit.GetView(source.Value.View);
                    if (destinationParent == null)
                        return new ListReportDataContextStructureNode(view, null, null, source.Value.Alias, true);

                    var foreignKey = source.Value.GetForeignKey(rootView);
                    return new ListReportDataContextStructureNode(view, destinationParent.Value.Source.List, foreignKey, source.Value.Alias, true);
                });
                this.m_structure.Add(tree);
            }

            // The root view is also attached as an extension of the first root, with an identity
            // alias map over every alias in the build forest. This lets build-structure aliases be
            // looked up through this item like any other extension.
            var rootItem = this.m_structure[0].Root.Value.AddExtensionList(rootView, this.GenerateListAlias());
            foreach (var t in rootView.BuildStructure.SimpleListRelationForestBase)
                foreach (var node in t.GetPreOrder())
                    rootItem.AliasMap[node.Value.Alias] = node.Value.Alias;

            // Adds the root view's complex list instances as further extensions.
            this.IncludeListComplexStructure(this.m_structure[0].Root, rootItem);

            // Here the root directory is cached to the first root's source item, not to the
            // extension item created above.
            this.m_directoryCache[this.RootDirectory.FullPath] = this.m_structure[0].Root.Value.Source;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: with the counter at 0 this returns "_t1_"; if GenerateFieldAlias then yields
        /// "_f2_", the next list alias is "_t3_".
        /// </summary>
        internal string GenerateListAlias()
        {
            return string.Format("_t{0}_", ++this.m_nextAliasID);
        }
        internal string GenerateFieldAlias()
        {
            return string.Format("_f{0}_", ++this.m_nextAliasID);
        }

        /// <summary>
        /// Requires a non-template current view and a path that passes through RootView at some
        /// step; otherwise it throws ArgumentException.
        /// </summary>
        internal void CheckDirectory(ReportViewExplorer directory)
        {
            Guard.ArgumentNotNull(directory, nameof(directory));

            if (directory.CurrentView.IsTemplate)
                throw new ArgumentException("Can not use template list to build list structure.", nameof(directory));

            if (!directory.Path.Any(x => x.CurrentView == this.RootView))
                throw new ArgumentException($"Invalid root list. Expecting \"{this.RootView}\", get \"{directory.Root.CurrentView}\".", nameof(directory));
        }

        /// <summary>
        /// Resolves the node for the path, then the item for the directory's own view on that node.
        /// Only the first call per FullPath does the walk.
        /// </summary>
        internal ListReportDataContextStructureNode.Item IncludeDirectory(ReportViewExplorer directory)
        {
            var result = this.m_directoryCache.TryGetValueDefault(directory.FullPath);
            if (result == null)
            {
                result = this.IncludeDirectoryInner(directory).Value.GetItem(directory.CurrentView);
                this.m_directoryCache[directory.FullPath] = result;
            }
            return result;
        }

        private TreeNode<ListReportDataContextStructureNode> IncludeDirectoryInner(ReportViewExplorer directory)
        {
            this.CheckDirectory(directory);

            TreeNode<ListReportDataContextStructureNode> sourceNode = null;
            var sourceList = this.RootView;
            var firstDir = directory.Path.First();
            var templateParentRelationType = ReportViewParentRelationType.None;

            // The first path element is the root and is skipped. sourceList tracks the last
            // non-template view, whose definition supplies the foreign keys for the next step.
            foreach (var dir in directory.Path.Skip(1))
            {
                var currenctView = dir.CurrentView;
                // Template steps add no node; they only remember their relation type so that a
                // following Variant step can use it.
                if (currenctView.IsTemplate)
                {
                    if (dir.ParentRelationType != ReportViewParentRelationType.Variant)
                        templateParentRelationType = dir.ParentRelationType;
                }
                else
                {
                    var exists = false;
                    ListReportDataContextStructureNode.ExtensionItem sourceNodeExtension = null;
                    // A Variant step takes the relation type of the latest non-Variant template
                    // step; if there was none it stays None and reaches the default case.
                    var parentRelationType = dir.ParentRelationType == ReportViewParentRelationType.Variant ? templateParentRelationType : dir.ParentRelationType;

                    switch (parentRelationType)
                    {
                        case ReportViewParentRelationType.ForeignKey:
                            {
                                // Before any node has been chosen, a step starts from the first
                                // tree's root.
                                sourceNode = sourceNode ?? this.m_structure[0].Root;

                                var foreignKey = sourceList.Definition.ForeignKeys[dir.ParentRelationValue];
                                // Reuses a child joined by the same foreign key whose source or
                                // one of whose extensions is this view; the first such child
                                // becomes the current node.
                                foreach (var node in sourceNode.Childs)
                                {
                                    if (node.Value.ParentForeignKey == foreignKey)
                                    {
                                        if (node.Value.Source.List == dir.CurrentView)
                                            exists = true;

                                        if (!exists)
                                            foreach (var extension in node.Value.Extensions)
                                                if (extension.List == dir.CurrentView)
                                                {
                                                    exists = true;
                                                    break;
                                                }

                                        if (exists)
                                        {
                                            sourceNode = node;
                                            break;
                                        }
                                    }
                                }

                                // With no match, a new non-base child with a fresh alias is
                                // appended under the current node.
                                if (!exists)
                                {
                                    var newSourceNode = new ListReportDataContextStructureNode(currenctView, sourceList, foreignKey, this.GenerateListAlias(), false);
                                    sourceNode = sourceNode.Childs.Add(newSourceNode);
                                }

                                break;
                            }
                        case ReportViewParentRelationType.InnerList:
                            // A list with its own build structure stays on the current node and
                            // counts as existing, so nothing is added.
                            if (currenctView.Definition.BuildStructureType != ReportViewBuildStructureType.None)
                            {
                                sourceNode = sourceNode ?? this.m_structure[0].Root;

                                exists = true;
                            }
                            else
                            {
                                // Otherwise the inner list is found through its build-source path
                                // in the previous list. When no node is current yet, the walk
                                // starts at the node whose source alias equals the relation value,
                                // then descends one child per path step by matching foreign key.
                                var path = sourceList.FindBuildSourceNode(dir.ParentRelationValue).GetPath().ToList();
                                if (sourceNode == null)
                                {
                                    foreach (var tree in this.m_structure)
                                    
                                        foreach (var node in tree.GetPreOrder())
                                            if (node.Value.Source.RealAlias == dir.ParentRelationValue)
                                            {
                                                sourceNode = (TreeNode<ListReportDataContextStructureNode>)node;
                                                break;
                                            }
                                    
                                    if (sourceNode == null)
                                        throw new Exception();
                                }
                                foreach (var node in path.Skip(1))
                                {
                                    var parentForeignKey = node.Value.GetForeignKey(currenctView);
                                    // First throws InvalidOperationException when no child carries
                                    // the key.
                                    sourceNode = sourceNode.Childs.First(x => x.Value.ParentForeignKey == parentForeignKey);
                                }

                                // The node reached must already hold this view, as its source or
                                // as an extension.
                                exists = sourceNode.Value.GetItem(currenctView) != null;
                                if (!exists)
                                    throw new Exception();
                            }
                            break;
                        case ReportViewParentRelationType.Extension:
                            {
                                sourceNode = sourceNode ?? this.m_structure[0].Root;

                                // Attaches the view as an extension unless the node already has
                                // it; only a newly attached extension gets its complex lists
                                // included.
                                exists = sourceNode.Value.GetItem(currenctView) != null;
                                if (!exists)
                                    sourceNodeExtension = sourceNode.Value.AddExtensionList(currenctView, this.GenerateListAlias());

                                break;
                            }
                        default:
                            throw new NotSupportedException();
                    }

                    if (!exists)
                    {
                        // For a new node or extension, a Tree build structure of the view is
                        // merged below the node.
                        this.IncludeListSourceStructure(sourceNode, currenctView);

                        if (sourceNodeExtension != null)
                            this.IncludeListComplexStructure(sourceNode, sourceNodeExtension);

                        foreach (var d in directory.GetChilds())
                            if (dir.ParentRelationType == ReportViewParentRelationType.InnerList)
                                if (dir.CurrentView.Definition.BuildStructureType == ReportViewBuildStructureType.Tree)
                                    this.IncludeDirectoryInner(dir);
                    }

                    // The next step looks up its foreign keys on this view.
                    sourceList = currenctView;
                }
            }

            // A path with no non-template steps resolves to the first tree's root.
            return sourceNode ?? this.m_structure[0].Root;
        }

        /// <summary>
        /// Merges the first relation tree of a Tree-type list into the subtree at node, and records
        /// in the list's extension alias map where each build alias ended up. node must already
        /// hold list as an extension item.
        /// </summary>
        private void IncludeListSourceStructure(TreeNode<ListReportDataContextStructureNode> node, ReportViewInstance list)
        {
            if (list.Definition.BuildStructureType != ReportViewBuildStructureType.Tree)
                return;

            var tree = list.BuildStructure.SimpleListRelationForestBase[0];
            var nodeItem = (ListReportDataContextStructureNode.ExtensionItem)node.Value.GetItem(list);

            node.Extend(tree.Root, (source, definition) =>
            {
                // The build root maps onto node itself; any other definition matches an existing
                // node only when that node has the same view definition and the same foreign key
                // resolved against list.
                if (definition != tree.Root.Value)
                {
                    if (source.Source.List.Definition != definition.View)
                        return false;

                    if (source.ParentForeignKey != definition.GetForeignKey(list))
                        return false;
                }

                nodeItem.AliasMap[definition.Alias] = source.Source.RealAlias;

                return true;
            }, (definition, sourceParent) =>
            {
                // An unmatched definition becomes a new non-base node under sourceParent with a
                // fresh alias, and its build alias is mapped to that alias.
                var view = this.RootView.Unit.GetView(definition.Value.View);
                var foreignKey = definition.Value.GetForeignKey(list);
                var doboItem = new ListReportDataContextStructureNode(view, sourceParent.Value.Source.List, foreignKey, this.GenerateListAlias(), false);

                nodeItem.AliasMap[definition.Value.Alias] = doboItem.Source.RealAlias;

                return doboItem;
            });
        }
        /// <summary>
        /// For a list with any build structure, each complex list instance is added as an extension
        /// of the extension's owning node with a fresh alias. Its definition alias is mapped to
        /// that alias, and its Tree structure is merged under node.
        /// </summary>
        private void IncludeListComplexStructure(TreeNode<ListReportDataContextStructureNode> node, ListReportDataContextStructureNode.ExtensionItem @extension)
        {
            var list = extension.List;

            if (list.Definition.BuildStructureType == ReportViewBuildStructureType.None)
                return;

            foreach (var ci in list.GetComplexListInstances())
            {
                var definition = ci.Item1;
                var complexListInstance = ci.Item2;

                var complexDboItem = @extension.StructureNode.AddExtensionList(complexListInstance, this.GenerateListAlias());
                @extension.AliasMap[definition.Alias] = complexDboItem.RealAlias;

                this.IncludeListSourceStructure(node, complexListInstance);
            }
        }

        /// <summary>
        /// Marks the node that holds alias, and every ancestor up to its tree root, as in use, so a
        /// used alias keeps the chain of joins that leads to it. Repeat calls do nothing, and an
        /// unknown alias throws ArgumentException.
        /// </summary>
        internal void MarkAliasAsUsed(string alias)
        {
            if (!this.m_usedAliases.Contains(alias))
            {
                var findResult = this.FindNodeByAlias(alias);
                if (findResult == null)
                    throw new ArgumentException("Alias not found.", nameof(alias));

                var node = findResult.Item1;
                while (node != null)
                {
                    node.Value.IsInUse = true;
                    node = node.Parent;
                }

                this.m_usedAliases.Add(alias);
            }
        }

        /// <summary>
        /// Searches the trees in order, and the first match wins.
        /// </summary>
        private Tuple<TreeNode<ListReportDataContextStructureNode>, ListReportDataContextStructureNode.Item> FindNodeByAlias(string alias)
        {
            foreach (var tree in this.m_structure)
            {
                var result = FindNodeByAlias(tree.Root, alias);
                if (result != null)
                    return result;
            }
            return null;
        }
        private Tuple<TreeNode<ListReportDataContextStructureNode>, ListReportDataContextStructureNode.Item> FindNodeByAlias(ITreeNode<ListReportDataContextStructureNode> root, string alias)
        {
            // Walks in pre-order and checks each node's source alias before its extensions; the
            // first hit is returned with its node.
            foreach (TreeNode<ListReportDataContextStructureNode> node in root.GetPreOrder())
            {
                if (node.Value.Source.RealAlias == alias)
                    return Tuple.Create(node, (ListReportDataContextStructureNode.Item)node.Value.Source);

                foreach (var i in node.Value.Extensions)
                    if (i.RealAlias == alias)
                        return Tuple.Create(node, (ListReportDataContextStructureNode.Item)i);
            }

            return null;
        }

        /// <summary>
        /// Returns read-only copies, so callers cannot change the forest through the result.
        /// </summary>
        public List<ITree<ListReportDataContextStructureNode>> GetStructureTree()
        {
            return this.m_structure.Select(i => i.CopyReadOnly()).ToList();
        }

        #endregion
    }
}
