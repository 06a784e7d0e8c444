using System.Collections.Generic;
using FenraNix.UI.Drawing;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Defines a methods that support a report unit builders.
    /// </summary>
    public interface IReportUnitBuilder : IReportBuilderBase<ReportUnit>
    {
        /// <summary>
        /// Gets or sets a report base unit (<see cref="ReportUnit.BaseUnit"/>).
        /// </summary>
        /// <remarks>
        /// REMARKS:
        /// It's in a state of experiments.
        /// </remarks>
        ReportUnit BaseUnit { get; set; }
        /// <summary>
        /// Gets or sets value indicating that the <see cref="BaseUnit"/> is a report container.
        /// </summary>
        /// <remarks>
        /// REMARKS:
        /// It's in a state of experiments.
        /// </remarks>
        bool BaseUnitIsResourceContainer { get; set; }
        /// <summary>
        /// Gets or sets the report data source provider (<see cref="ReportUnit.ReportDataSourceProvider"/>).
        /// </summary>
        IReportDataSourceProvider SourceProvider { get; set; }

        /// <summary>
        /// Gets report arguments.
        /// </summary>
        ReportArgumentValueCollection Arguments { get; }
        /// <summary>
        /// Gets views list.
        /// </summary>
        IList<ReportViewDefinition> Views { get; }
        /// <summary>
        /// Gets dictionaries list.
        /// </summary>
        IList<IReportDictionary> Dictionaries { get; }

        /// <summary>
        /// Gets or sets the image provider.
        /// </summary>
        IImageProvider ImageProvider { get; set; }
    }
}
