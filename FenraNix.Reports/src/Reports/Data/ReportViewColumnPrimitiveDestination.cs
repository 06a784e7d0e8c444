using System;
using FenraNix.Collections;
using FenraNix.Reports.Logic;
using FenraNix.Reports.Models;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Model for all view columns.
    /// </summary>
    [Flags]
    public enum ReportViewColumnPrimitiveDestination
    {
        /// <summary>
        /// Primitive for data.
        /// </summary>
        Data = 1,
        /// <summary>
        /// Primitive for sorting.
        /// </summary>
        OrderBy = 2,
        /// <summary>
        /// Primitive for filters.
        /// </summary>
        Filter = 4,
        /// <summary>
        /// Primitive data, to sort and filter or for another destination.
        /// </summary>
        All = Data | OrderBy | Filter,
        /// <summary>
        /// The name the designer uses for <see cref="Data"/>.
        /// </summary>
        Value = Data
    }
}
