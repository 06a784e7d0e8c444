using System;
using FenraNix.Reports.Logic;
using FenraNix.Reports.Models;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Defines methods that allow you to set up a view metadata.
    /// </summary>
    public interface IReportViewMetadataBuilder : IReportBuilderBase<ReportViewMetadata>
    {
        /// <summary>
        /// Gets or sets the report template.
        /// </summary>
        ReportViewTemplate ReportTemplate { get; set; }
        /// <summary>
        /// Gets or sets the report template provider.
        /// </summary>
        Func<ReportViewTemplate> ReportTemplateProvider { get; set; }
        /// <summary>
        /// Gets or sets hyperlink macro.
        /// </summary>
        string HyperlinkMacro { get; set; }
        /// <summary>
        /// Gets or sets hyperlink macro for adding.
        /// </summary>
        string AddHyperlinkMacro { get; set; }
        /// <summary>
        /// Gets or sets hyperlink macro for deleting.
        /// </summary>
        string DeleteHyperlinkMacro { get; set; }
        /// <summary>
        /// Gets or sets the default display property name.
        /// </summary>
        string DefaultDisplayPropertyName { get; set; }
        /// <summary>
        /// Gets or sets the default search property name.
        /// </summary>
        string DefaultSearchPropertyName { get; set; }
        /// <summary>
        /// Gets or sets the default sort column.
        /// </summary>
        string DefaultSortColumn { get; set; }
        /// <summary>
        /// Gets or sets the name of the custom search list.
        /// </summary>
        string CustomSearchListName { get; set; }
        /// <summary>
        /// Gets or sets flag that information whether this view is treated as an extension.
        /// </summary>
        bool TreatAsExtension { get; set; }
        /// <summary>
        /// Gets or sets the record model type.
        /// </summary>
        Type RecordModelType { get; set; }
        /// <summary>
        /// Gets or sets the record model factory.
        /// </summary>
        Func<object> RecordModelFactory { get; set; }
        /// <summary>
        /// Gets or sets method that provides style for view.
        /// </summary>
        ReportViewStyleDelegate StyleDelegate { get; set; }
    }
}
