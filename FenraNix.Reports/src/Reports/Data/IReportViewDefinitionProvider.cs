using System.Collections.Generic;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Provides views definitions.
    /// </summary>
    public interface IReportViewDefinitionProvider : IEnumerable<ReportViewDefinition>
    {
        /// <summary>
        /// Gets count of view definitions.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the view definition with the specified name.
        /// </summary>
        /// <param name="listName"></param>
        /// <returns></returns>
        ReportViewDefinition this[string listName] { get; }
    }
}
