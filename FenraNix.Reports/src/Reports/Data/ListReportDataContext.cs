/*
 * Collects what a list-report query needs: the structure of directories rooted at a view, the
 * data, filter and order sections, arguments, an optional row limit and a bag of options. Each
 * section receives this context as its owner. The sections call back into CheckProperty and
 * IncludePropertyPrimitive. These validate a column's directory against the structure, include the
 * directory there, and return the primitive's full name qualified by that node's alias.
 */
using System;
using System.Collections.Generic;
using FenraNix.Reports.Expressions;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ListReportDataContext
    {
        public object Owner { get; internal set; }
        public ListReportDataContextStructure Structure { get; }
        public ListReportDataContextDataSection DataSection { get; }
        public ListReportDataContextFilterSection FilterSection { get; }
        public ListReportDataContextOrderBySection OrderBySection { get; }
        public ReportArgumentValueCollection Arguments { get; }
        public int? Limit { get; set; }

        public ReportUnit Unit => RootView.Unit;
        public ReportUnit RootUnit => Structure.RootUnit;
        public ReportViewInstance RootView => Structure.RootView;
        public ReportViewColumnLocation BaseListKey => BaseDirectory.CurrentViewKey;
        public ReportViewExplorer BaseDirectory => Structure.RootDirectory;

        /// <summary>
        /// String-keyed query options; ReadEndAsync, for example, sets "UseCursor" to false here.
        /// </summary>
        public IDictionary<string, object> Bag { get; } = new Dictionary<string, object>();

        public ListReportDataContext(ReportViewInstance list)
        {
            Structure = new ListReportDataContextStructure(list);
            DataSection = new ListReportDataContextDataSection(this);
            FilterSection = new ListReportDataContextFilterSection(this);
            OrderBySection = new ListReportDataContextOrderBySection(this);
            Arguments = new ReportArgumentValueCollection();

            // Root-directory columns whose metadata marks them required for the root view are
            // added up front, so every query built from this context selects them.
            foreach (var prop in BaseDirectory.GetColumns())
                if (prop.Property.Metadata.IsRequiredForRootView)
                    DataSection.Add(prop);
        }

        internal void CheckProperty(ReportViewColumnLocation property)
        {
            Guard.ArgumentNotNull(property, nameof(property));
            Structure.CheckDirectory(property.Directory);
        }
        internal string IncludePropertyPrimitive(ReportViewColumnLocation property, ReportViewColumnPrimitive primitive)
        {
            // Only database-sourced primitives can be turned into a qualified name; any other
            // source type raises ArgumentException.
            if (primitive.SourceType != ReportViewColumnValueSourceType.Database)
                throw new ArgumentException("primitive.SourceType != DataListPropertyValueSourceType.DataSource", nameof(primitive));

            var node = Structure.IncludeDirectory(property.Directory);
            // Extension nodes supply an alias map for resolving the name, while other nodes pass
            // null. MarkAliasAsUsed is passed in so that resolving the name can flag the aliases
            // it touches.
            var aliasMap = node is ListReportDataContextStructureNode.ExtensionItem e ? e.AliasMap : null;
            return primitive.GetFullName(node.RealAlias, aliasMap, Structure.MarkAliasAsUsed);
        }
    }
}
