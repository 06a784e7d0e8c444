using System.ComponentModel;
using FenraNix.UI;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// The interface that defines methods that allow you to build a dictionary object.
    /// </summary>
    public interface IReportDictionaryBuilder : IReportBuilderBase<IReportDictionary>
    {
        /// <summary>
        /// Gets or sets the name of dictionary.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets the display name of dictionary.
        /// </summary>
        LocalizedString DisplayName { get; set; }
        /// <summary>
        /// Gets or sets the description of the dictionary.
        /// </summary>
        LocalizedString Description { get; set; }

        /// <summary>
        /// Adds dictionary entry.
        /// </summary>
        /// <param name="entry">Entry.</param>
        void AddEntry(ReportDictionaryEntry entry);
        /// <summary>
        /// Adds dictionary entry with specified icon name and display name.
        /// </summary>
        /// <param name="key">Entry key.</param>
        /// <param name="iconName"></param>
        /// <param name="displayName"></param>
        void AddEntry(string key, string iconName, LocalizedString displayName);
    }
}
