/*
 * Describes a report view: its name, texts, key, columns, foreign keys, variants, layout templates
 * and an optional build structure, with the view kind worked out from that structure and the base
 * query. Instances come only from the nested builder. The builder mutates the private lists that
 * the public read-only collections wrap, checks the column dependency graph in Validate, and in
 * Create freezes the metadata and build structure from their own builders. Create may be called
 * once per builder, and its validate flag decides whether the checks run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraNix.Collections.ObjectModel;
using FenraNix.DataStructures;
using FenraNix.Reports.Logic;
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Represents report view definition.
    /// </summary>
    [Serializable]
    public class ReportViewDefinition : IReportViewDefinition
    {
        #region Fields

        private LocalizedString m_displayName;
        private LocalizedString m_description;
        private LocalizedString m_category;

        /// <summary>
        /// The builder mutates these lists directly, and the public collections are read-only
        /// wrappers over the same lists, so changes show through them.
        /// </summary>
        private readonly ListCollection<ReportViewForeignKey> m_foreignKeys;
        private readonly ListCollection<ReportViewColumn> m_columns;
        private readonly ListCollection<ReportViewVariant> m_variants;
        private readonly ListCollection<ReportViewLayoutTemplate> m_layoutTemplates;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the View Name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the View Display Name.
        /// </summary>
        public string DisplayName => m_displayName.ToString();

        /// <summary>
        /// Gets the View Category.
        /// </summary>
        public string Category => m_category.ToString();

        /// <summary>
        /// Gets the View Description.
        /// </summary>
        public string Description => m_description.ToString();

        /// <summary>
        /// Gets the View Metadata.
        /// </summary>
        public ReportViewMetadata Metadata { get; private set; }

        /// <summary>
        /// Gets base query expression.
        /// </summary>
        public string BaseQuery { get; protected set; }

        /// <summary>
        /// Gets build structure.
        /// </summary>
        public ReportViewBuildStructureDefinition BuildStructureDefinition { get; private set; }

        /// <summary>
        /// Gets view type base on <see cref="BaseQuery"/> and <see cref="BuildStructureType"/>.
        /// </summary>
        public ReportViewType Type
        {
            // For example, no build structure gives Source; a structure with an empty BaseQuery
            // gives Extension; a structure together with a query gives Complex.
            get
            {
                if (BuildStructureType == ReportViewBuildStructureType.None)
                    return ReportViewType.Source;

                if (String.IsNullOrEmpty(BaseQuery))
                    return ReportViewType.Extension;

                return ReportViewType.Complex;
            }
        }

        /// <summary>
        /// Gets build structure type.
        /// </summary>
        public ReportViewBuildStructureType BuildStructureType => BuildStructureDefinition?.StructureType ?? ReportViewBuildStructureType.None;

        /// <summary>
        /// Gets the view logic.
        /// </summary>
        public IReportViewLogic Logic { get; private set; }

        /// <summary>
        /// Gets key column.
        /// </summary>
        public ReportViewColumn Key { get; private set; }

        /// <summary>
        /// Gets foreign keys.
        /// </summary>
        public ForeignKeyCollection ForeignKeys { get; }

        /// <summary>
        /// Gets columns.
        /// </summary>
        public ColumnCollection Columns { get; }

        /// <summary>
        /// Gets variants.
        /// </summary>
        public ReadOnlyCollection<ReportViewVariant> Variants { get; }

        /// <summary>
        /// Gets layout templates.
        /// </summary>
        public ReadOnlyCollection<ReportViewLayoutTemplate> LayoutTemplates { get; }

        /// <summary>
        /// Gets hierarchical relationships between sources.
        /// </summary>
        public IEnumerable<string> InnerViewsAliases
        {
            // Lazy iterator that yields nothing without a build structure. Otherwise it yields
            // each source forest root's aliases in pre-order, then the aliases of the complex
            // relations.
            get
            {
                if (BuildStructureDefinition != null)
                {
                    foreach (var root in BuildStructureDefinition.SourceListRelationsForestBase)
                        foreach (var node in root.GetPreOrder())
                            yield return node.Value.Alias;

                    foreach (var relation in BuildStructureDefinition.ComplexListRelations)
                        yield return relation.Alias;
                }
            }
        }

        IReportViewColumn IReportViewDefinition.Key => Key;
        IEnumerable<IReportViewColumn> IReportViewDefinition.Columns => Columns;

        #endregion

        #region Ctor

        /// <summary>
        /// Starts from the default logic and metadata, so a view built without setting them still
        /// has both.
        /// </summary>
        private ReportViewDefinition()
        {
            Logic = FenraNix.Reports.Logic.ReportViewLogic.Default;
            Metadata = ReportViewMetadata.Default;

            m_foreignKeys = new ListCollection<ReportViewForeignKey>();
            m_columns = new ListCollection<ReportViewColumn>();
            m_layoutTemplates = new ListCollection<ReportViewLayoutTemplate>();
            m_variants = new ListCollection<ReportViewVariant>();

            Columns = new ColumnCollection(m_columns);
            ForeignKeys = new ForeignKeyCollection(m_foreignKeys);
            Variants = new ReadOnlyCollection<ReportViewVariant>(m_variants);
            LayoutTemplates = new ReadOnlyCollection<ReportViewLayoutTemplate>(m_layoutTemplates);
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        public static IReportViewDefinitionBuilder CreateBuilder()
        {
            return new Builder();
        }

        #region Nested types

        /// <summary>
        /// Read-only collection of view columns with lookup by name.
        /// </summary>
        public class ColumnCollection : ReadOnlyCollection<ReportViewColumn>
        {
            public ReportViewColumn this[string name]
            {
                get
                {
                    Guard.ArgumentIsValidMemberName(name, nameof(name));

                    // Linear search that returns the first column with a matching name, or null.
                    // An invalid name throws before the search.
                    return this.FirstOrDefault(x => x.Name == name);
                }
            }

            public ColumnCollection(IList<ReportViewColumn> collection) : base(collection)
            {
            }
        }

        /// <summary>
        /// Read-only collection of view foreign keys with lookup by column or name.
        /// </summary>
        public class ForeignKeyCollection : ReadOnlyCollection<ReportViewForeignKey>
        {
            public ReportViewForeignKey this[ReportViewColumn property]
            {
                get
                {
                    Guard.ArgumentNotNull(property, nameof(property));

                    // Matches by reference only, so an equal but separate column instance is not
                    // found.
                    return this.FirstOrDefault(x => ReferenceEquals(x.Property, property));
                }
            }
            public ReportViewForeignKey this[string name]
            {
                get
                {
                    Guard.ArgumentIsValidMemberName(name, nameof(name));

                    // Looks up a foreign key by the name of its local column.
                    return this.FirstOrDefault(x => x.Property.Name == name);
                }
            }

            public ForeignKeyCollection(IList<ReportViewForeignKey> collection) : base(collection)
            {
            }
        }

        /// <summary>
        /// Holds the view under construction plus lazily created builders for metadata and build
        /// structure. Those builders only become objects when Create is called.
        /// </summary>
        private class Builder : IReportViewDefinitionBuilder
        {
            private ReportViewDefinition m_instance = new ReportViewDefinition();

            private IReportViewMetadataBuilder m_metadata;
            private IReportViewBuildStructureDefinitionBuilder m_buildStructure;

            #region IReportViewBuilder Members

            public string Name
            {
                get => m_instance.Name;
                set
                {
                    Guard.ArgumentIsValidMemberName(value, "value");

                    m_instance.Name = value;
                }
            }
            public LocalizedString DisplayName
            {
                get => m_instance.m_displayName;
                set
                {
                    if (value.IsEmpty)
                        throw new ArgumentException();

                    m_instance.m_displayName = value;
                }
            }
            public LocalizedString Category
            {
                get => m_instance.m_category;
                set => m_instance.m_category = value;
            }
            public LocalizedString Description
            {
                get => m_instance.m_description;
                set => m_instance.m_description = value;
            }

            /// <summary>
            /// Created on first access, so m_metadata stays null, and its validation is skipped,
            /// unless a caller touches Metadata.
            /// </summary>
            public IReportViewMetadataBuilder Metadata => m_metadata ?? (m_metadata = ReportViewMetadata.CreateBuilder());

            public string BaseQuery
            {
                get => m_instance.BaseQuery;
                set => m_instance.BaseQuery = value;
            }
            public IReportViewBuildStructureDefinitionBuilder BuildStructure => m_buildStructure ?? (m_buildStructure = ReportViewBuildStructureDefinition.CreateBuilder());

            public IReportViewLogic Logic
            {
                get => m_instance.Logic;
                set
                {
                    Guard.ArgumentNotNull(value, nameof(value));

                    m_instance.Logic = value;
                }
            }
            public ReportViewColumn Key
            {
                get => m_instance.Key;
                set
                {
                    // Assigning the same column again does nothing, and null clears the key. A key
                    // may use only DataSource primitives, because a key built from other columns
                    // or views is rejected.
                    if (!ReferenceEquals(m_instance.Key, value))
                    {
                        if (value != null)
                        {
                            if (value.Elements.Any(i => i.Primitive.SourceType != ReportViewColumnValueSourceType.DataSource))
                                throw new ArgumentException("Key value can not depend on other columns.", nameof(value));
                        }
                        m_instance.Key = value;
                    }
                }
            }
            /// <summary>
            /// These expose the instance's mutable lists, while the built definition only offers
            /// read-only views of them.
            /// </summary>
            public IList<ReportViewForeignKey> ForeignKeys => m_instance.m_foreignKeys;
            public IList<ReportViewColumn> Columns => m_instance.m_columns;
            public IList<ReportViewVariant> Variants => m_instance.m_variants;
            public IList<ReportViewLayoutTemplate> LayoutTemplates => m_instance.m_layoutTemplates;

            #endregion

            #region IReportViewBuilder Members

            /// <summary>
            /// The Key setter runs first, so an invalid key throws before anything is added to
            /// Columns.
            /// </summary>
            public ReportViewColumn AddKey(string columnName, LocalizedString columnDisplayName, LocalizedString columnDescription, Type expressionType, string expression)
            {
                var builder = this.CreateColumnBuilder(columnName, columnDisplayName, columnDescription, expressionType, expression);
                builder.Metadata.IsRequiredForRootView = true;

                Key = builder.Create(false);
                Columns.Add(Key);
                return Key;
            }
            /// <summary>
            /// The foreign-key column is not added to Columns here; CheckColumns adds it during
            /// Validate or Create. The column is browsable only when its first primitive is not an
            /// expression, and ReportViewForeignKey throws if any element is not a DataSource
            /// value.
            /// </summary>
            public ReportViewForeignKey AddForeignKey(string foreignViewName, string columnName, LocalizedString columnDisplayName,
                                                      LocalizedString columnDescription, Type expressionType, string expression)
            {
                var builder = this.CreateColumnBuilder(columnName, columnDisplayName, columnDescription, expressionType, expression);
                builder.Metadata.IsForeignKey = true;
                builder.Metadata.IsBrowsable = !builder.Elements[0].Primitive.IsExpression;

                var property = builder.Create(false);
                var key = new ReportViewForeignKey(property, foreignViewName);
                ForeignKeys.Add(key);
                return key;
            }
            public ReportViewColumn AddColumn(string columnName, LocalizedString columnDisplayName, LocalizedString columnDescription, Type expressionType, string expression)
            {
                var property = this.CreateColumnBuilder(columnName, columnDisplayName, columnDescription, expressionType, expression).Create(false);
                Columns.Add(property);
                return property;
            }
            private IReportViewColumnBuilder CreateColumnBuilder(string columnName, LocalizedString columnDisplayName, LocalizedString columnDescription, Type expressionType, string expression)
            {
                return ReportViewColumn.CreateBuilder(columnName, columnDisplayName, columnDescription, expressionType, expression);
            }

            /// <summary>
            /// Duplicate template names are accepted here and only rejected by Validate.
            /// </summary>
            public ReportViewLayoutTemplate AddLayoutTemplate(string name, LocalizedString displayName, LocalizedString description, Func<ReportLayout> provider)
            {
                var layout = new ReportViewLayoutTemplate(name, displayName, description, provider);
                LayoutTemplates.Add(layout);
                return layout;
            }

            #endregion

            /// <summary>
            /// Makes sure the key column and every foreign-key column appear in Columns, adding any
            /// that are not already there.
            /// </summary>
            private void CheckColumns()
            {
                if (Key != null && !Columns.Contains(Key))
                    Columns.Add(Key);

                foreach (var foreignKey in ForeignKeys)
                {
                    if (!Columns.Contains(foreignKey.Property))
                        Columns.Add(foreignKey.Property);
                }
            }
            /// <summary>
            /// CheckColumns runs first so that key and foreign-key columns take part in the
            /// duplicate-name and dependency checks below.
            /// </summary>
            public void Validate()
            {
                CheckColumns();

                if (!Name.IsIdentifier())
                    throw new Exception("Invalid view name.");
                // Reserved because column primitives use "this" as the alias of the current view.
                if (Name == "this")
                    throw new ArgumentException("Invalid list name. Name \"this\" is reserved.", nameof(Name));

                // A view with no build structure, or with structure type None, has no other source
                // of columns.
                if ((m_buildStructure == null || m_buildStructure.StructureType == ReportViewBuildStructureType.None) && Columns.Count == 0)
                    throw new Exception("Source view requires at least one column.");

                var columnNames = new HashSet<string>();
                foreach (var column in Columns)
                {
                    if (!columnNames.Add(column.Name))
                        throw new Exception("View contains more then one column with name \"" + column.Name + "\".");
                }

                // Depth-first walk over references to columns of this same view, with stackPath as
                // the current path and nonLoopColumns as the columns already known to have no
                // cycle below them. For example, if A uses this.B and B uses this.A: A is pushed,
                // then B; B's reference to A is found on the stack, and the check throws with the
                // path A, B, A.
                var nonLoopColumns = new HashSet<ReportViewColumn>();
                foreach (var column in Columns)
                {
                    if (!nonLoopColumns.Contains(column))
                    {
                        var stackPath = new Stack<ReportViewColumn>();
                        stackPath.Push(column);

                        while (stackPath.Count > 0)
                        {
                            var good = false;
                            var last = stackPath.Peek();

                            foreach (var v in last.Elements)
                            {
                                if (v.Primitive.SourceType == ReportViewColumnValueSourceType.ReportView && v.Primitive.IsCurrentList)
                                {
                                    // Looks the referenced column up in the same list the builder
                                    // fills, so a reference to a missing column fails here.
                                    var relColumn = m_instance.Columns[v.Primitive.ListPropertyName];
                                    if (relColumn == null)
                                        throw new Exception("Property \"" + last.Name + "\" needs property with name \"" + v.Primitive.ConstructPropertyName + "\" which not exists in List.");

                                    if (stackPath.Contains(relColumn))
                                        throw new Exception("Recursive relationship \"" +
                                                            String.Join("\" -> \"", stackPath.Reverse().Concat(new[] { relColumn })) + "\".");

                                    // Only the first unresolved dependency is pushed. When it is
                                    // finished, the parent is scanned again and skips children
                                    // that are already resolved.
                                    if (!nonLoopColumns.Contains(relColumn))
                                    {
                                        good = true;
                                        stackPath.Push(relColumn);
                                        break;
                                    }
                                }
                            }

                            // No unresolved dependency is left, so the column is finished and is
                            // never walked again from another start.
                            if (!good)
                            {
                                stackPath.Pop();
                                nonLoopColumns.Add(last);
                            }
                        }
                    }
                }

                // Checked only when a build-structure builder exists. Each reference to another
                // view's alias must name a prefix that the build structure declares.
                if (m_buildStructure != null)
                {
                    m_buildStructure.Validate();

                    var prefixes = m_buildStructure.GetBuildPrefixes();

                    foreach (var column in Columns)
                    {
                        foreach (var v in column.Elements)
                            if (v.Primitive.SourceType == ReportViewColumnValueSourceType.ReportView &&
                                !v.Primitive.IsCurrentList && !prefixes.Contains(v.Primitive.ListAlias))
                                throw new Exception("Column \"" + column.Name + "\" is using view prefix \"" + v.Primitive.ListAlias +
                                                    "\" not listed in view build definition.");
                    }
                }

                // Layout template names must be unique.
                var layoutQuery = LayoutTemplates.GetFirstNonuniqueOrDefault(x => x.Name);
                if (layoutQuery != null)
                    throw new Exception("View contains more then one layout template with name \"" + layoutQuery.Name + "\".");

                // Null-conditional because metadata is validated only if its builder was ever
                // created.
                m_metadata?.Validate();
            }
            /// <summary>
            /// A second call throws because the instance reference has been dropped. Without
            /// validation, CheckColumns still runs so that key and foreign-key columns end up in
            /// Columns.
            /// </summary>
            public ReportViewDefinition Create(bool validate)
            {
                if (m_instance == null)
                    throw new InvalidOperationException();

                if (validate)
                    this.Validate();
                else
                    CheckColumns();

                try
                {
                    // Sub-builders are created without their own checks; when validation was
                    // requested, Validate has already run them.
                    if (m_metadata != null)
                        m_instance.Metadata = m_metadata.Create(false);
                    if (m_buildStructure != null)
                        m_instance.BuildStructureDefinition = m_buildStructure.Create(false);
                    if (DisplayName.IsEmpty)
                        DisplayName = Name.ToDisplayName();

                    // Set again here because a key assigned through the Key setter, rather than
                    // AddKey, may lack the flag.
                    if (m_instance.Key != null)
                        m_instance.Key.Metadata.IsRequiredForRootView = true;

                    return m_instance;
                }
                finally
                {
                    // Cleared on success and on failure alike, so a finished definition cannot be
                    // changed through this builder.
                    m_instance = null;
                }
            }
        }

        #endregion
    }
}
