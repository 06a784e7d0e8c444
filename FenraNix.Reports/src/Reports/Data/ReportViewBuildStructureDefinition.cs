/*
 * Describes how a report view gathers its data: a forest of source relation trees, a set of
 * extensions each tied to one source relation, and a list of typed arguments. A mutable builder
 * collects sources, child sources, extensions and arguments, finding parents by alias, and its
 * Create passes the lists to the main constructor. That constructor stores the input in read-only
 * collections and enforces the naming rules. Every alias and variant name across trees and
 * extensions must be distinct, argument names must be distinct, and a non-variant node that is not
 * a tree root needs exactly one parent foreign key. Any broken rule throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraNix.DataStructures;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public sealed class ReportViewBuildStructureDefinition
    {
        /// <summary>
        /// Each tree's nodes are source relations; a non-root node is linked to its parent either
        /// by one foreign key or as a variant.
        /// </summary>
        public IList<ITree<SourceListRelation>> SourceListRelationsForestBase { get; }
        /// <summary>
        /// Extensions are attached to a source relation through their Root property instead of
        /// being placed in the trees.
        /// </summary>
        public IList<ComplexListRelation> ComplexListRelations { get; }
        public IList<ReportViewArgument> Arguments { get; }

        /// <summary>
        /// Derived from the number of trees: 0 gives None, 1 gives Tree, and 2 or more give Forest.
        /// The builder applies the same rule to its own list.
        /// </summary>
        public ReportViewBuildStructureType StructureType => SourceListRelationsForestBase.Count == 0
            ? ReportViewBuildStructureType.None
            : SourceListRelationsForestBase.Count == 1
                ? ReportViewBuildStructureType.Tree
                : ReportViewBuildStructureType.Forest;

        /// <summary>
        /// Single-node definition with no extensions and no arguments; a root is exempt from the
        /// foreign key rule, so it passes even with zero keys.
        /// </summary>
        public ReportViewBuildStructureDefinition(SourceListRelation root)
            : this(root, Array.Empty<ReportViewArgument>())
        {
        }
        /// <summary>
        /// Wraps the root in a one-node tree and supplies an empty extension list.
        /// </summary>
        public ReportViewBuildStructureDefinition(SourceListRelation root, IEnumerable<ReportViewArgument> arguments)
            : this(new[] { new Tree<SourceListRelation>(root) }, new ComplexListRelation[0], arguments)
        {
        }
        /// <summary>
        /// A single tree is treated as a one-tree forest, so StructureType reports Tree.
        /// </summary>
        public ReportViewBuildStructureDefinition(ITree<SourceListRelation> sourceListRelationsTreeBase, IList<ComplexListRelation> complexListRelations, IEnumerable<ReportViewArgument> arguments)
            : this(new[] { sourceListRelationsTreeBase }, complexListRelations, arguments)
        {
        }
        /// <summary>
        /// Checks run in this order: source nodes in pre-order, tree by tree, then extensions, then
        /// arguments. The first duplicate or key-count violation aborts with ArgumentException.
        /// </summary>
        public ReportViewBuildStructureDefinition(IEnumerable<ITree<SourceListRelation>> sourceListRelationsForestBase, IList<ComplexListRelation> complexListRelations, IEnumerable<ReportViewArgument> arguments)
        {
            // Extensions need at least one source tree, so a null or empty forest is rejected only
            // when extensions are given. With no extensions, an empty forest is allowed and
            // StructureType is None.
            if (complexListRelations.Count > 0)
                Guard.ArgumentNotNullOrEmpty(sourceListRelationsForestBase, nameof(sourceListRelationsForestBase));

            // Each input tree goes through CopyReadOnly, and the results are collected into a new
            // list.
            SourceListRelationsForestBase = new ReadOnlyCollection<ITree<SourceListRelation>>(sourceListRelationsForestBase.Select(i => i.CopyReadOnly()).ToList());
            // ReadOnlyCollection wraps the given list without copying it, so later changes to that
            // list remain visible through this property.
            ComplexListRelations = new ReadOnlyCollection<ComplexListRelation>(complexListRelations);
            // A null argument sequence becomes an empty array; otherwise the sequence is
            // enumerated once into a new list.
            Arguments = arguments != null ? (IList<ReportViewArgument>)new ReadOnlyCollection<ReportViewArgument>(arguments.ToList()) : Array.Empty<ReportViewArgument>();

            // Flattens all trees in pre-order into one list of relation values, so each root is
            // checked before its descendants.
            var simpleListRelationForestBase = SourceListRelationsForestBase.SelectMany(x => x.GetPreOrder()).Select(i => i.Value).ToList();

            // One set holds both the aliases and the variant names of tree nodes and extensions,
            // so a name may occur only once among all of them. Example: alias "Orders" on one node
            // and variant name "Orders" on another collide, as do the alias and variant name of a
            // single node.
            var allProxies = new HashSet<string>();
            // Argument names use a separate set, so an argument may share a name with an alias.
            var allParameterNames = new HashSet<string>();

            foreach (var simpleListRelation in simpleListRelationForestBase)
            {
                // HashSet.Add returns false when the value is already present, and that is what
                // signals a duplicate here.
                if (!allProxies.Add(simpleListRelation.Alias))
                    throw new ArgumentException($"Proxy \"{simpleListRelation.Alias}\" is already in use.", nameof(simpleListRelationForestBase));

                if (simpleListRelation.IsVariant && !allProxies.Add(simpleListRelation.VariantName))
                    throw new ArgumentException($"Variant name \"{simpleListRelation.VariantName}\" is already in use.", nameof(simpleListRelationForestBase));

                // Roots are exempt; they are found by comparing each tree's root value with this
                // node by reference. Example: a non-variant child with keys ["OrderId",
                // "CustomerId"] throws, and so does one with no keys.
                if (simpleListRelation.VariantName == null && simpleListRelation.ParentForeignKeys.Count != 1 && !SourceListRelationsForestBase.Any(x => x.Root.Value == simpleListRelation))
                    throw new ArgumentException("Non variant item need one and only one foreign key.", nameof(simpleListRelationForestBase));
            }

            foreach (var complexListRelation in ComplexListRelations)
            {
                if (!allProxies.Add(complexListRelation.Alias))
                    throw new ArgumentException($"Proxy \"{complexListRelation.Alias}\" is already in use.", nameof(complexListRelations));

                // Like tree nodes, an extension adds its variant name only when present, so any
                // number of extensions may have a null variant name.
                if (complexListRelation.VariantName != null && !allProxies.Add(complexListRelation.VariantName))
                    throw new ArgumentException($"Variant name \"{complexListRelation.VariantName}\" is already in use.", nameof(complexListRelations));
            }

            foreach (var argument in Arguments)
            {
                // The sets use default string equality, which is ordinal and case-sensitive, so
                // "Date" and "date" count as different names.
                if (!allParameterNames.Add(argument.Name))
                    throw new ArgumentException($"Argument name \"{argument.Name}\" is already in use.", nameof(arguments));
            }
        }

        /// <summary>
        /// Returns a new, empty builder; the definition itself is produced only by the builder's
        /// Create.
        /// </summary>
        public static IReportViewBuildStructureDefinitionBuilder CreateBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Naming part shared by source relations and extensions. The internal constructor means
        /// only types in this assembly can derive from it.
        /// </summary>
        public abstract class ListRelation
        {
            public string ViewName { get; }
            public string Alias { get; }
            public string VariantName { get; }

            /// <summary>
            /// Every name must be a valid member name and none may be the reserved word "this". A
            /// null variant name marks a non-variant and skips both checks.
            /// </summary>
            internal ListRelation(string viewName, string alias, string variantName)
            {
                Guard.ArgumentIsValidMemberName(viewName, "sourceName");
                Guard.ArgumentIsValidMemberName(alias, nameof(alias));
                if (variantName != null)
                    Guard.ArgumentIsValidMemberName(variantName, nameof(variantName));

                if (viewName == "this") throw new ArgumentException($"Name \"{"this"}\" is reserved.", nameof(viewName));
                if (alias == "this") throw new ArgumentException($"Proxy \"{"this"}\" is reserved.", nameof(alias));
                if (variantName == "this") throw new ArgumentException($"Name \"{"this"}\" is reserved.", nameof(variantName));

                ViewName = viewName;
                Alias = alias;
                VariantName = variantName;
            }
        }
        public sealed class SourceListRelation : ListRelation
        {
            /// <summary>
            /// Never null, because a null input becomes an empty list.
            /// </summary>
            public IList<string> ParentForeignKeys { get; }
            public bool IsVariant => VariantName != null;
            /// <summary>
            /// True for a variant with an empty key list, which is what AddChildVariantSource
            /// creates.
            /// </summary>
            public bool IsVariantAcceptingAnyForeignKey => IsVariant && ParentForeignKeys.Count == 0;
            
            /// <summary>
            /// Creates a non-variant relation with no foreign keys; under the definition's rules it
            /// is valid only as a tree root.
            /// </summary>
            public SourceListRelation(string viewName, string listPrefix)
                : this(viewName, listPrefix, null, new string[0])
            {
            }
            /// <summary>
            /// Creates a non-variant child relation with exactly the one foreign key that the
            /// definition requires.
            /// </summary>
            public SourceListRelation(string viewName, string listPrefix, string foreignKeyName)
                : this(viewName, listPrefix, null, new[] { foreignKeyName })
            {
            }
            public SourceListRelation(string viewName, string listPrefix, string variantName, IEnumerable<string> parentForeignKeys) : base(viewName, listPrefix, variantName)
            {
                // The keys are copied into a list before wrapping, so later changes to the
                // caller's sequence do not reach ParentForeignKeys.
                IList<string> list = parentForeignKeys?.ToList();
                ParentForeignKeys = new ReadOnlyCollection<string>(list ?? Array.Empty<string>());

                foreach (var foreignKey in ParentForeignKeys)
                    Guard.ArgumentIsValidMemberName(foreignKey, nameof(parentForeignKeys));
            }
        }
        public sealed class ComplexListRelation : ListRelation
        {
            public SourceListRelation Root { get; }

            public ComplexListRelation(string viewName, string listPrefix, string variantName, SourceListRelation root) : base(viewName, listPrefix, variantName)
            {
                Guard.ArgumentNotNull(root, nameof(root));

                Root = root;
            }
        }

        /// <summary>
        /// Parents are looked up by alias across every tree added so far, and the first match in
        /// pre-order wins. A parent must therefore be added before its children and extensions.
        /// Duplicate names are only rejected later, by Create.
        /// </summary>
        private class Builder : IReportViewBuildStructureDefinitionBuilder
        {
            private readonly IList<Tree<SourceListRelation>> m_sourceRelations = new List<Tree<SourceListRelation>>();
            private readonly IList<ComplexListRelation> m_complexRelations = new List<ComplexListRelation>();
            private readonly IList<ReportViewArgument> m_arguments = new List<ReportViewArgument>();

            public ReportViewBuildStructureType StructureType => m_sourceRelations.Count == 0
                ? ReportViewBuildStructureType.None
                : m_sourceRelations.Count == 1
                    ? ReportViewBuildStructureType.Tree
                    : ReportViewBuildStructureType.Forest;

            /// <summary>
            /// Starts a new tree. relationName becomes the root's variant name with no foreign
            /// keys: null gives a plain root, and any other value gives a variant root.
            /// </summary>
            public void AddSource(string sourceViewName, string sourceViewAlias, string relationName)
            {
                var source = new SourceListRelation(sourceViewName, sourceViewAlias, relationName, null);
                m_sourceRelations.Add(new Tree<SourceListRelation>(source));
            }
            public void AddChildSource(string sourceViewName, string sourceViewAlias, string parentSourceViewAlias, string parentSourceViewForeignKeyName)
            {
                // The matching node is cast to TreeNode so that its Childs list can be appended
                // to.
                var parentItem = (TreeNode<SourceListRelation>)m_sourceRelations.SelectMany(x => x.GetPreOrder()).FirstOrDefault(x => x.Value.Alias == parentSourceViewAlias);
                var relation = new SourceListRelation(sourceViewName, sourceViewAlias, parentSourceViewForeignKeyName);
                parentItem.Childs.Add(relation);
            }
            /// <summary>
            /// The child is a variant with no foreign keys, so its IsVariantAcceptingAnyForeignKey
            /// is true.
            /// </summary>
            public void AddChildVariantSource(string sourceViewName, string sourceViewAlias, string parentSourceViewAlias, string variantName)
            {
                var parentItem = (TreeNode<SourceListRelation>)m_sourceRelations.SelectMany(x => x.GetPreOrder()).FirstOrDefault(x => x.Value.Alias == parentSourceViewAlias);
                var relation = new SourceListRelation(sourceViewName, sourceViewAlias, variantName, null);
                parentItem.Childs.Add(relation);
            }
            public void AddExtension(string extensionViewName, string extensionViewAlias, string variantName, string rootSourceViewAlias)
            {
                // The match may be a root or any descendant. The extension keeps that node's value
                // as its Root and is stored apart from the trees.
                var parentTreeNode = m_sourceRelations.SelectMany(x => x.GetPreOrder()).FirstOrDefault(x => x.Value.Alias == rootSourceViewAlias);
                var relation = new ComplexListRelation(extensionViewName, extensionViewAlias, variantName, parentTreeNode.Value);
                m_complexRelations.Add(relation);
            }
            public void AddNativeArgument(string argumentName, LocalizedString argumentDisplayName, Type argumentType, object defaultValue)
            {
                // Native arguments are typed by a CLR Type. Record and dictionary arguments name a
                // view or a dictionary instead and may be collections.
                m_arguments.Add(new ReportViewArgument(new ReportViewArgumentType(argumentType), argumentName, argumentDisplayName, defaultValue));
            }
            public void AddRecordArgument(string argumentName, LocalizedString argumentDisplayName, string viewName, bool isCollectionArgument, object defaultValue)
            {
                m_arguments.Add(new ReportViewArgument(new ReportViewArgumentType(ReportViewArgumentSource.Record, viewName, isCollectionArgument), argumentName, argumentDisplayName, defaultValue));
            }
            public void AddDictionaryArgument(string argumentName, LocalizedString argumentDisplayName, string dictionaryName, bool isCollectionArgument, object defaultValue)
            {
                m_arguments.Add(new ReportViewArgument(new ReportViewArgumentType(ReportViewArgumentSource.Dictionary, dictionaryName, isCollectionArgument), argumentName, argumentDisplayName, defaultValue));
            }

            /// <summary>
            /// All aliases in the trees plus all extension aliases. The HashSet drops repeats, so
            /// this result does not reveal duplicates that Create would reject.
            /// </summary>
            public IEnumerable<string> GetBuildPrefixes()
            {
                return new HashSet<string>(CollectionHelper.Combine(
                    m_sourceRelations.SelectMany(x => x.GetPreOrder()).Select(i => i.Value.Alias),
                    m_complexRelations.Select(i => i.Alias)));
            }

            public void Validate()
            {
            }

            /// <summary>
            /// The flag only controls the builder's Validate; the definition's constructor applies
            /// its naming rules either way.
            /// </summary>
            public ReportViewBuildStructureDefinition Create(bool validate)
            {
                if (validate)
                    Validate();

                return new ReportViewBuildStructureDefinition(m_sourceRelations, m_complexRelations, m_arguments);
            }
        }
    }
}
