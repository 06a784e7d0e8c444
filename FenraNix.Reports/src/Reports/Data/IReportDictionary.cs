using System.Collections.Generic;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// The interface that provides information about the report dictionary.
    /// Provides functionality to get a specific dictionary entry.
    /// </summary>
    public interface IReportDictionary : IEnumerable<ReportDictionaryEntry>
    {
        /// <summary>
        /// Gets the name of the dictionary.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets the display name of the dictionary.
        /// </summary>
        string DisplayName { get; }
        /// <summary>
        /// Gets a description of the dictionary.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the entry with the specified key.
        /// If this entry does not exist then returns null.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        ReportDictionaryEntry GetEntry(object key);
    }
}
