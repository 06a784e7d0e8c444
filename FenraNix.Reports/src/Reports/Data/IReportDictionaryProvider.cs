using System.Collections.Generic;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// The interface that provides dictionary information.
    /// </summary>
    public interface IReportDictionaryProvider : IEnumerable<IReportDictionary>
    {
        /// <summary>
        /// Gets dictionariy count.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the dictionary with specified name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        IReportDictionary this[string name] { get; }
    }
}
