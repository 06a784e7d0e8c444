/*
 * Defines a report column: its CLR type, name, localized display name and description, logic,
 * metadata, and elements that supply values, filters and ordering. A nested builder writes
 * directly into a private column instance, because the column has no public setters. The builder's
 * Create optionally validates, then fills in defaults: a "g" display format for DateTime columns
 * and a display name derived from the name. It then releases the instance, so each builder yields
 * at most one column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using FenraNix.Collections.ObjectModel;
using FenraNix.Reports.Logic;
using FenraNix.UI;
using FenraNix.Utils;
using Guard = FenraNix.Utils.Guard;

namespace FenraNix.Reports.Data
{
    [DebuggerDisplay("ViewColumn {" + nameof(Name) + "}")]
    public class ReportViewColumn : IReportViewColumn
    {
        private LocalizedString m_displayName;
        private LocalizedString m_description;

        public Type Type { get; private set; }
        public string Name { get; private set; }
        public string DisplayName => m_displayName.ToString();
        public string Description => m_description.ToString();

        /// <summary>
        /// Read-only view over ElementsInternal; elements the builder adds to the inner list show
        /// through this view.
        /// </summary>
        public IList<ReportViewColumnElement> Elements { get; }
        private ListCollection<ReportViewColumnElement> ElementsInternal { get; }

        /// <summary>
        /// Both start as the shared Default objects and change only through the builder.
        /// </summary>
        public IReportViewColumnLogic Logic { get; private set; } = ReportViewColumnLogic.Default;
        public ReportViewColumnMetadata Metadata { get; private set; } = ReportViewColumnMetadata.Default;

        /// <summary>
        /// Starts null; the builder reads and writes it unchanged.
        /// </summary>
        internal IList<Attribute> Attributes { get; set; }

        /// <summary>
        /// Filtered anew on each enumeration, so they reflect the current element list.
        /// </summary>
        public IEnumerable<ReportViewColumnElement> ValueElements => Elements.Where(i => i.IsValueElement);
        public IEnumerable<ReportViewColumnElement> FilterElements => Elements.Where(i => i.IsFilterElement);
        public IEnumerable<ReportViewColumnElement> OrderElements => Elements.Where(i => i.IsOrderElement);

        /// <summary>
        /// Private, so columns can only be created through the nested builder.
        /// </summary>
        private ReportViewColumn()
        {
            ElementsInternal = new ListCollection<ReportViewColumnElement>();
            Elements = new ReadOnlyCollection<ReportViewColumnElement>(ElementsInternal);
        }

        public override string ToString() => Name;

        public static IReportViewColumnBuilder CreateBuilder()
        {
            return new Builder();
        }
        public static IReportViewColumnBuilder CreateBuilder(string columnName, Type expressionType, string expression)
        {
            // Display name and description are null; the nulls reach the LocalizedString
            // parameters through that type's conversion from string.
            return CreateBuilder(columnName, (string)null, (string)null, expressionType, expression);
        }
        public static IReportViewColumnBuilder CreateBuilder(string columnName, LocalizedString columnDisplayName, Type expressionType, string expression)
        {
            return CreateBuilder(columnName, columnDisplayName, (string)null, expressionType, expression);
        }
        /// <summary>
        /// Builds a single-element column: one value element named after the column, read from the
        /// data source, for all destinations. Example: ("Total", "Total", null, typeof(decimal),
        /// expr) gives column Total with one DataSource element Total. The setters used here throw
        /// at once on a null type or an invalid name.
        /// </summary>
        public static IReportViewColumnBuilder CreateBuilder(string columnName, LocalizedString columnDisplayName, LocalizedString columnDescription, Type expressionType, string expression)
        {
            var builder = new Builder();
            builder.Name = columnName;
            builder.DisplayName = columnDisplayName;
            builder.Description = columnDescription;
            builder.Type = expressionType;

            builder.AddElement(columnName, columnDisplayName, ReportViewColumnValueSourceType.DataSource, expressionType, expression);

            return builder;
        }

        private class Builder : IReportViewColumnBuilder
        {
            /// <summary>
            /// Set to null when Create returns it; after that the builder is spent.
            /// </summary>
            private ReportViewColumn m_instance = new ReportViewColumn();
            /// <summary>
            /// Created on first read of Metadata. While it is null, the column keeps the default
            /// metadata.
            /// </summary>
            private IReportViewColumnMetadataBuilder m_metadata;

            public Type Type
            {
                get => m_instance.Type;
                set
                {
                    Guard.ArgumentNotNull(value, nameof(value));

                    m_instance.Type = value;
                }
            }
            public string Name
            {
                get => m_instance.Name;
                set
                {
                    Guard.ArgumentIsValidMemberName(value, nameof(value));

                    m_instance.Name = value;
                }
            }
            public LocalizedString DisplayName
            {
                get => m_instance.m_displayName;
                set => m_instance.m_displayName = value;
            }
            public LocalizedString Description
            {
                get => m_instance.m_description;
                set => m_instance.m_description = value;
            }
            public IReportViewColumnMetadataBuilder Metadata
            {
                get
                {
                    if (m_metadata == null)
                        m_metadata = ReportViewColumnMetadata.CreateBuilder();
                    return m_metadata;
                }
            }
            public IReportViewColumnLogic Logic
            {
                get => m_instance.Logic;
                set
                {
                    Guard.ArgumentNotNull(value, nameof(value));
                    m_instance.Logic = value;
                }
            }

            /// <summary>
            /// Exposes the column's mutable inner list, not the read-only view, so elements can be
            /// changed here until Create.
            /// </summary>
            public IList<ReportViewColumnElement> Elements => m_instance.ElementsInternal;
            public IList<Attribute> Attributes
            {
                get => m_instance.Attributes;
                set => m_instance.Attributes = value;
            }

            /// <summary>
            /// Both overloads build a primitive from the source type and expression, set its
            /// display name, and wrap it in an element for the destination (All by default). The
            /// element is appended and returned for further setup.
            /// </summary>
            public ReportViewColumnElement AddElement(string primitiveName, string displayName, ReportViewColumnValueSourceType sourceType, Type expressionType, string expression, ReportViewColumnPrimitiveDestination destination = ReportViewColumnPrimitiveDestination.All)
            {
                var expressionEx = new ReportViewColumnPrimitive(primitiveName, sourceType, expression, expressionType);
                expressionEx.DisplayNameInternal = displayName;
                var element = new ReportViewColumnElement(expressionEx, destination);
                Elements.Add(element);
                return element;
            }
            public ReportViewColumnElement AddElement(string primitiveName, LocalizedString primitiveDisplayName, ReportViewColumnValueSourceType sourceType, Type expressionType, string expression, ReportViewColumnPrimitiveDestination destination = ReportViewColumnPrimitiveDestination.All)
            {
                var expressionEx = new ReportViewColumnPrimitive(primitiveName, sourceType, expression, expressionType);
                expressionEx.DisplayNameInternal = primitiveDisplayName;
                var element = new ReportViewColumnElement(expressionEx, destination);
                Elements.Add(element);
                return element;
            }

            public void Validate()
            {
                // Checks run in order: type, name, at least one value element, then the metadata
                // builder, but only if it was ever requested.
                if (Type == null)
                    throw new Exception("Type is required.");
                if (!Name.IsIdentifier())
                    throw new Exception("Name is required.");

                if (!Elements.Any(i => i.IsValueElement))
                    throw new Exception("At least one value element is required.");

                m_metadata?.Validate();
            }
            public ReportViewColumn Create(bool validate)
            {
                // A second call, or any call after an exception inside the try, finds the instance
                // cleared and throws.
                if (m_instance == null)
                    throw new InvalidOperationException();

                // Validation runs before the try, so a failure here leaves the instance in place
                // and Create can be called again after corrections.
                if (validate)
                    Validate();

                try
                {
                    // Reading Metadata creates the metadata builder on demand, but the && means
                    // that only happens for DateTime columns. "g" is the standard general
                    // date/time pattern with short time. This step comes first so that the newly
                    // created builder is built into the column just below.
                    if (Type == typeof(DateTime) && String.IsNullOrEmpty(Metadata.DisplayFormat))
                        Metadata.DisplayFormat = "g";

                    if (m_metadata != null)
                        m_instance.Metadata = m_metadata.Create(false);

                    if (DisplayName.IsEmpty)
                        DisplayName = Name.ToDisplayName();

                    return m_instance;
                }
                finally
                {
                    // Runs on return and on any exception inside the try, so later edits through
                    // the builder cannot reach the returned column.
                    m_instance = null;
                }
            }
        }
    }
}
