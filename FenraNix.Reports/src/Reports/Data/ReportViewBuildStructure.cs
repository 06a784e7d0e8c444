/*
 * Describes how a report view's list relations combine into variants, and builds a template of the
 * choices that pick one concrete variant. The second constructor copies the simple relation trees
 * and complex relations, then multiplies their per-relation counts into InstanceVariantCount. When
 * that product exceeds one, it fills the variant template with one VariantTemplateList per
 * relation that has more than one option, keyed by variant name. Complex relations can nest whole
 * build structures, so templates and counts recurse through ComplexRelatedList.
 * ReportViewBuildStructureVariant later walks VariantMapTemplate to resolve choices one key at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraNix.DataStructures;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public sealed class ReportViewBuildStructure
    {
        #region Fields

        /// <summary>
        /// Filled by the second constructor, where each key is a relation's variant name and each
        /// value lists the options that can be chosen for it.
        /// </summary>
        private readonly IDictionary<string, VariantTemplateList> _variantMapTemplate;

        #endregion

        #region Properties

        public ReportViewDefinition View { get; }
        /// <summary>
        /// Roots of these trees are left out of InstanceVariantCount, but a root with more than one
        /// parent key still gets a template entry.
        /// </summary>
        public IList<ITree<SimpleListRelation>> SimpleListRelationForestBase { get; }
        public IList<ComplexListRelation> ComplexListRelations { get; }

        public bool IsVariantStructure => InstanceVariantCount > 1;
        /// <summary>
        /// Product of the per-relation counts from the second constructor; the first constructor
        /// leaves it at 0.
        /// </summary>
        public int InstanceVariantCount { get; }
        /// <summary>
        /// Number of keys a complete variant map holds: this structure's own template entries plus
        /// the child variant counts of every complex relation.
        /// </summary>
        public int VariantCount { get; }

        public IDictionary<string, VariantTemplateList> VariantMapTemplate => _variantMapTemplate;

        #endregion

        #region Constructors

        /// <summary>
        /// Accepts only views whose BuildStructureType is None; InstanceVariantCount stays 0, so
        /// ReportViewBuildStructureVariant refuses to wrap this structure.
        /// </summary>
        internal ReportViewBuildStructure(ReportViewDefinition view)
        {
            Guard.ArgumentNotNull(view, "dataList");

            if (view.BuildStructureType != ReportViewBuildStructureType.None)
                throw new Exception("Can not create simple structure for not simple data list.");

            View = view;
            SimpleListRelationForestBase = Array.Empty<ITree<SimpleListRelation>>();
            ComplexListRelations = Array.Empty<ComplexListRelation>();
        }
        internal ReportViewBuildStructure(ReportViewDefinition view, IEnumerable<ITree<SimpleListRelation>> simpleListRelationForestBase, IEnumerable<ComplexListRelation> complexListRelations)
        {
            Guard.ArgumentNotNull(view, "dataList");
            Guard.ArgumentNotNull(simpleListRelationForestBase, nameof(simpleListRelationForestBase));
            Guard.ArgumentNotNull(complexListRelations, nameof(complexListRelations));

            View = view;
            // The inputs are copied with ToList before wrapping, so later changes to the caller's
            // sequences do not show through these read-only lists.
            SimpleListRelationForestBase = new ReadOnlyCollection<ITree<SimpleListRelation>>(simpleListRelationForestBase.ToList());
            ComplexListRelations = new ReadOnlyCollection<ComplexListRelation>(complexListRelations.ToList());

            VariantCount = 0;
            InstanceVariantCount = 1;

            // Skip(1) drops each tree's root. For example, a child relation with 2 parent keys and
            // a complex group of two plain views give 2 × 2 = 4.
            foreach (var item in simpleListRelationForestBase.SelectMany(x => x.GetPreOrder().Skip(1)))
                InstanceVariantCount *= item.Value.InstanceVariantCount;
            foreach (var item in ComplexListRelations)
                InstanceVariantCount *= item.InstanceVariantCount;

            var template = new Dictionary<string, VariantTemplateList>();
            // ReadOnlyDictionary wraps the dictionary rather than copying it, so entries added to
            // template below are still visible through VariantMapTemplate.
            _variantMapTemplate = new ReadOnlyDictionary<string, VariantTemplateList>(template);

            if (InstanceVariantCount > 1)
            {
                // Template
                foreach (var item in SimpleListRelationForestBase.SelectMany(i => i.GetPreOrder()))
                {
                    // Roots are included here. Relations that share a VariantName overwrite each
                    // other's entry, because this uses indexer assignment.
                    if (item.Value.InstanceVariantCount > 1)
                        template[item.Value.VariantName] = new VariantTemplateList(VariantTemplateListType.Values, item.Value.ParentForeignKeys.Select<ReportViewForeignKey, VariantTemplate>(i => new VariantTemplateForeignKey(i)).ToList());
                }
                foreach (var item in ComplexListRelations)
                {
                    // A group becomes ListGroup and a single nested structure becomes
                    // SingleChildList; each related list becomes one template item.
                    if (item.InstanceVariantCount > 1)
                        template[item.VariantName] = new VariantTemplateList(item.IsGroup ? VariantTemplateListType.ListGroup : VariantTemplateListType.SingleChildList, item.Views.Select<ComplexListRelation.RelatedList, VariantTemplate>(i => new VariantTemplateComplexList(i)).ToList());
                }

                // In the example above, two template entries and plain child views give 2 + 0 = 2.
                VariantCount = _variantMapTemplate.Count + ComplexListRelations.Sum(x => x.ChildVariantCount);
            }
        }

        #endregion

        #region Types

        /// <summary>
        /// Base for both relation kinds. VariantName names the slot in a variant map that selects
        /// among this relation's options.
        /// </summary>
        public abstract class ListRelation
        {
            #region Properties

            public abstract int ChildVariantCount { get; }
            public abstract int InstanceVariantCount { get; }

            public ReportViewBuildStructureDefinition.ListRelation RelationDefinition { get; }

            public string VariantName => RelationDefinition.VariantName;
            public string Alias => RelationDefinition.Alias;

            #endregion

            #region Constructors

            public ListRelation(ReportViewBuildStructureDefinition.ListRelation relationDefinition)
            {
                Guard.ArgumentNotNull(relationDefinition, nameof(relationDefinition));

                RelationDefinition = relationDefinition;
            }

            #endregion
        }

        public sealed class SimpleListRelation : ListRelation
        {
            #region Properties

            public new ReportViewBuildStructureDefinition.SourceListRelation RelationDefinition => (ReportViewBuildStructureDefinition.SourceListRelation)base.RelationDefinition;

            public override int ChildVariantCount => 0;
            /// <summary>
            /// One option per parent foreign key, with a minimum of 1 so that a relation without
            /// keys does not zero the product.
            /// </summary>
            public override int InstanceVariantCount => Math.Max(1, ParentForeignKeys.Count);
            public IList<ReportViewForeignKey> ParentForeignKeys { get; }
            public ReportViewDefinition View { get; }

            #endregion

            #region Constructors

            internal SimpleListRelation(ReportViewBuildStructureDefinition.SourceListRelation relationDefinition, ReportViewDefinition view, IEnumerable<ReportViewForeignKey> parentForeignKeys)
                : base(relationDefinition)
            {
                Guard.ArgumentNotNull(view, "dataList");
                Guard.ArgumentNotNull(parentForeignKeys, nameof(parentForeignKeys));

                View = view;
                ParentForeignKeys = new ReadOnlyCollection<ReportViewForeignKey>(parentForeignKeys.ToList());
            }

            #endregion

            #region Conversion

            /// <summary>
            /// With a single key, no variant lookup is needed. Otherwise the instance's variant map
            /// must already hold VariantName, and the value is matched against the key's property
            /// name; First throws if no key matches.
            /// </summary>
            internal ReportViewForeignKey GetForeignKey(ReportViewInstance instance)
            {
                if (ParentForeignKeys.Count == 1)
                    return ParentForeignKeys[0];

                var variant = instance.BuildStructureVariant.VariantMap[VariantName];

                return ParentForeignKeys.First(x => x.Property.Name == variant);
            }

            #endregion
        }

        public sealed class ComplexListRelation : ListRelation
        {
            #region Properties

            public new ReportViewBuildStructureDefinition.ComplexListRelation RelationDefinition => (ReportViewBuildStructureDefinition.ComplexListRelation)base.RelationDefinition;

            /// <summary>
            /// Adds up the variant counts of nested build structures; plain views add nothing.
            /// </summary>
            public override int ChildVariantCount => Views.Sum(x => x.BuildStructure == null ? 0 : x.BuildStructure.VariantCount);
            /// <summary>
            /// Options are summed rather than multiplied: a group of one plain view and a nested
            /// structure with 3 instance variants gives 1 + 3 = 4.
            /// </summary>
            public override int InstanceVariantCount => Views.Sum(x => x.BuildStructure == null ? 1 : x.BuildStructure.InstanceVariantCount);
            public bool IsGroup { get; }
            public IList<RelatedList> Views { get; }

            #endregion

            #region Constructors

            /// <summary>
            /// A single plain view or a single nested structure makes a non-group relation; only
            /// the collection constructor sets IsGroup.
            /// </summary>
            internal ComplexListRelation(ReportViewBuildStructureDefinition.ComplexListRelation relationDefinition, ReportViewDefinition view)
                : this(relationDefinition, new[] { new SimpleRelatedList(view) }, false)
            {
            }
            internal ComplexListRelation(ReportViewBuildStructureDefinition.ComplexListRelation relationDefinition, ReportViewBuildStructure buildStructure)
                : this(relationDefinition, new[] { new ComplexRelatedList(buildStructure) }, false)
            {
            }
            internal ComplexListRelation(ReportViewBuildStructureDefinition.ComplexListRelation relationDefinition, IEnumerable<RelatedList> listCollection)
                : this(relationDefinition, listCollection, true)
            {
            }

            private ComplexListRelation(ReportViewBuildStructureDefinition.ComplexListRelation relationDefinition, IEnumerable<RelatedList> listCollection, bool isGroup)
                : base(relationDefinition)
            {
                Guard.ArgumentNotNull(listCollection, nameof(listCollection));

                Views = new ReadOnlyCollection<RelatedList>(listCollection.ToList());
                IsGroup = isGroup;
            }

            #endregion

            #region Conversion

            /// <summary>
            /// Works like GetForeignKey, but the chosen variant value is compared with each related
            /// list's view name.
            /// </summary>
            public RelatedList GetList(ReportViewInstance instance)
            {
                if (Views.Count == 1)
                    return Views[0];

                var variant = instance.BuildStructureVariant.VariantMap[VariantName];

                return Views.First(x => x.View.Name == variant);
            }

            #endregion

            #region Types

            /// <summary>
            /// One option of a complex relation: either a plain view or a nested build structure
            /// whose view is used.
            /// </summary>
            public abstract class RelatedList
            {
                #region Properties

                public abstract ReportViewDefinition View { get; }
                public abstract ReportViewBuildStructure BuildStructure { get; }

                #endregion

                #region Constructors

                internal RelatedList()
                {
                }

                #endregion
            }

            internal sealed class SimpleRelatedList : RelatedList
            {
                #region Properties

                public override ReportViewDefinition View { get; }
                public override ReportViewBuildStructure BuildStructure => null;

                #endregion

                #region Constructors

                public SimpleRelatedList(ReportViewDefinition view)
                {
                    Guard.ArgumentNotNull(view, "dataList");
                    // Plain related lists carry no build structure, so only views with
                    // BuildStructureType None are accepted.
                    if (view.BuildStructureType != ReportViewBuildStructureType.None)
                        throw new ArgumentException("Can not create complex list relation item without build structure.", nameof(view));

                    View = view;
                }

                #endregion
            }
            internal sealed class ComplexRelatedList : RelatedList
            {
                #region Properties

                public override ReportViewDefinition View => BuildStructure.View;
                public override ReportViewBuildStructure BuildStructure { get; }

                #endregion

                #region Constructors

                public ComplexRelatedList(ReportViewBuildStructure buildStructure)
                {
                    Guard.ArgumentNotNull(buildStructure, nameof(buildStructure));

                    BuildStructure = buildStructure;
                }

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// One selectable option in a template list. VariantValue is the string stored in a variant
        /// map, and ChildVariantMap is the nested template that is opened once the option is
        /// chosen.
        /// </summary>
        public abstract class VariantTemplate
        {
            public abstract string VariantValue { get; }
            public abstract IDictionary<string, VariantTemplateList> ChildVariantMap { get; }

            internal VariantTemplate()
            {
            }
        }
        public class VariantTemplateForeignKey : VariantTemplate
        {
            #region Properties

            public override string VariantValue => ForeignKey.Property.Name;
            public override IDictionary<string, VariantTemplateList> ChildVariantMap => null;
            public ReportViewForeignKey ForeignKey { get; }

            #endregion

            #region Constructors

            internal VariantTemplateForeignKey(ReportViewForeignKey foreignKey)
            {
                Guard.ArgumentNotNull(foreignKey, nameof(foreignKey));

                ForeignKey = foreignKey;
            }

            #endregion
        }
        public class VariantTemplateComplexList : VariantTemplate
        {
            #region Properties

            public override string VariantValue => RelatedList.View.Name;
            /// <summary>
            /// Only options backed by a nested build structure have child templates; plain views
            /// give null.
            /// </summary>
            public override IDictionary<string, VariantTemplateList> ChildVariantMap => (RelatedList as ComplexListRelation.ComplexRelatedList)?.BuildStructure.VariantMapTemplate;
            public ComplexListRelation.RelatedList RelatedList { get; }

            #endregion

            #region Constructors

            internal VariantTemplateComplexList(ComplexListRelation.RelatedList relatedList)
            {
                Guard.ArgumentNotNull(relatedList, nameof(relatedList));

                RelatedList = relatedList;
            }

            #endregion
        }

        public enum VariantTemplateListType
        {
            Values,
            SingleChildList,
            ListGroup
        }
        /// <summary>
        /// The options for one variant key, together with how the variant walker treats them
        /// through ListType.
        /// </summary>
        public class VariantTemplateList
        {
            #region Properties

            public VariantTemplateListType ListType { get; }
            public IList<VariantTemplate> Items { get; }

            #endregion

            #region Constructors

            internal VariantTemplateList(VariantTemplateListType listType, IList<VariantTemplate> items)
            {
                ListType = listType;
                // The given list is wrapped and not copied; the constructor's callers pass freshly
                // built lists.
                Items = new ReadOnlyCollection<VariantTemplate>(items);
            }

            #endregion
        }

        #endregion
    }
}
