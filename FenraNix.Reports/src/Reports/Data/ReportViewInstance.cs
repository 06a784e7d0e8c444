/*
 * Represents one report view instantiated within a ReportUnit. The nested classes provide three
 * forms: a plain view with no build structure, a view with a non-variant build structure, and one
 * variant of a variant build structure. Each form overrides Definition, BuildStructure and
 * BuildStructureVariant. Name, FullName and template status derive from those members. Relation
 * lookups walk the build structure's simple-relation trees and its complex relations, and each
 * complex relation is resolved to another instance through the unit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenraNix.DataStructures;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// View instance. Implements support for single records, views with simple and complex list relations and tree.
    /// </summary>
    public abstract class ReportViewInstance
    {
        #region Properties

        public ReportUnit Unit { get; }
        public abstract ReportViewDefinition Definition { get; }
        /// <summary>
        /// Only the variant form supplies a BuildStructureVariant, so only a variant instance whose
        /// variant is incomplete counts as a template.
        /// </summary>
        public bool IsTemplate => BuildStructureVariant != null && !BuildStructureVariant.IsCompleteVariant;
        public abstract ReportViewBuildStructure BuildStructure { get; }
        public abstract ReportViewBuildStructureVariant BuildStructureVariant { get; }

        public string Name => Definition.Name;

        public string FullName
        {
            get
            {
                // A plain instance or an empty variant gives just the view name. Otherwise each
                // variant map entry is appended as .key=value, e.g. view Sales with map
                // Region=North gives Sales.Region=North.
                if (BuildStructureVariant == null || BuildStructureVariant.IsEmptyVariant)
                    return Definition.Name;

                var result = new StringBuilder();
                result.Append(Definition.Name);
                foreach (var pair in BuildStructureVariant.VariantMap)
                    result.AppendFormat("{0}{1}={2}", '.', pair.Key, pair.Value);

                return result.ToString();
            }
        }

        #endregion
        #region Constructors

        internal ReportViewInstance(ReportUnit unit)
        {
            // The unit is required because GetComplexListInstances resolves related views through
            // it.
            Guard.ArgumentNotNull(unit, nameof(unit));

            Unit = unit;
        }

        #endregion
        #region Helpers

        #region Helpers - Build structure

        internal ReportViewInstance GetComplexList(string alias)
        {
            return null;
        }
        /// <summary>
        /// Searches every simple-relation tree in pre-order and returns the first node whose alias
        /// matches. Failing that, a complex relation with the alias redirects the search to its
        /// definition's root alias, so the result is the simple-relation node feeding that
        /// relation. Returns null when nothing matches. Requires a non-null BuildStructure.
        /// </summary>
        internal ITreeNode<ReportViewBuildStructure.SimpleListRelation> FindBuildSourceNode(string alias)
        {
            foreach (var tree in BuildStructure.SimpleListRelationForestBase)
                foreach (var node in tree.GetPreOrder())
                    if (node.Value.Alias == alias)
                        return node;

            foreach (var complexRelation in BuildStructure.ComplexListRelations)
                if (complexRelation.Alias == alias)
                    return FindBuildSourceNode(complexRelation.RelationDefinition.Root.Alias);

            return null;
        }
        /// <summary>
        /// Lazily pairs each complex relation with the instance of its chosen view, fetched from
        /// the unit. Because this is an iterator, the template check runs only when enumeration
        /// begins, not at the call.
        /// </summary>
        internal IEnumerable<Tuple<ReportViewBuildStructure.ComplexListRelation, ReportViewInstance>> GetComplexListInstances()
        {
            if (IsTemplate)
                throw new InvalidOperationException("Is template instance!");

            foreach (var complex in BuildStructure.ComplexListRelations)
            {
                // With one view, that view is used. With several, the variant map value under the
                // relation's VariantName selects the view by name, e.g. VariantName Period mapped
                // to Monthly picks the view named Monthly. First throws InvalidOperationException
                // when no view has that name.
                var related = complex.Views.Count == 1
                    ? complex.Views.First()
                    : complex.Views.First(x => x.View.Name == BuildStructureVariant.VariantMap[complex.VariantName]);
                var instance = Unit.GetView(related.View);

                yield return Tuple.Create(complex, instance);
            }
        }

        #endregion

        public override string ToString()
        {
            return FullName;
        }

        #endregion

        #region Nested types

        internal class SimpleInstance : ReportViewInstance
        {
            #region Properties

            public override ReportViewDefinition Definition { get; }
            public override ReportViewBuildStructure BuildStructure => null;
            public override ReportViewBuildStructureVariant BuildStructureVariant => null;

            #endregion
            #region Constructors

            public SimpleInstance(ReportUnit unit, ReportViewDefinition view) : base(unit)
            {
                FenraNix.Utils.Guard.ArgumentNotNull(view, nameof(view));

                // Accepts only views whose BuildStructureType is None; views with a build
                // structure need one of the other forms.
                if (view.BuildStructureType != ReportViewBuildStructureType.None)
                    throw new ArgumentException("Can not create complex data list instance without build structure.", nameof(view));

                Definition = view;
            }

            #endregion
        }
        internal class ComplexInstance : ReportViewInstance
        {
            #region Properties

            /// <summary>
            /// The view definition comes from the build structure itself rather than being passed
            /// separately.
            /// </summary>
            public override ReportViewDefinition Definition => BuildStructure.View;
            public override ReportViewBuildStructure BuildStructure { get; }
            public override ReportViewBuildStructureVariant BuildStructureVariant => null;

            #endregion
            #region Constructors

            public ComplexInstance(ReportUnit unit, ReportViewBuildStructure buildStructure) : base(unit)
            {
                FenraNix.Utils.Guard.ArgumentNotNull(buildStructure, nameof(buildStructure));

                // Variant structures are rejected here because their view depends on which variant
                // is chosen; they are handled by VariantInstance.
                if (buildStructure.IsVariantStructure)
                    throw new ArgumentException(
                        "Can not create variant data list instance without build structure variant.",
                        nameof(buildStructure));

                BuildStructure = buildStructure;
            }

            #endregion
        }
        internal class VariantInstance : ReportViewInstance
        {
            #region Properties

            /// <summary>
            /// Both the view and the build structure are derived from the stored variant, so this
            /// single argument fully defines the instance.
            /// </summary>
            public override ReportViewDefinition Definition => BuildStructureVariant.View;

            public override ReportViewBuildStructure BuildStructure => BuildStructureVariant.BuildStructure;
            public override ReportViewBuildStructureVariant BuildStructureVariant { get; }

            #endregion
            #region Constructors

            public VariantInstance(ReportUnit unit, ReportViewBuildStructureVariant buildStructureVariant) : base(unit)
            {
                FenraNix.Utils.Guard.ArgumentNotNull(buildStructureVariant, nameof(buildStructureVariant));

                this.BuildStructureVariant = buildStructureVariant;
            }

            #endregion
        }

        #endregion
    }
}
