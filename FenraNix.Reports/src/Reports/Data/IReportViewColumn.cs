using System;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// The interface that provides information about the report source view column.
    /// </summary>
    public interface IReportViewColumn
    {
        /// <summary>
        /// Gets the name of the column.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets the type of the column.
        /// </summary>
        Type Type { get; }
    }
}
