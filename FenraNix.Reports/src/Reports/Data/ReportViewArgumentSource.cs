using FenraNix.Reports.Expressions;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Model for report view argument.
    /// </summary>
    public enum ReportViewArgumentSource
    {
        /// <summary>
        /// Argument is a primitive value.
        /// </summary>
        Value,
        /// <summary>
        /// Argument value is <see cref="RecordSql"/> value the argument source dictionary.
        /// </summary>
        Dictionary,
        /// <summary>
        /// Argument value is <see cref="RecordSql"/> value the argument source view.
        /// </summary>
        Record,
        /// <summary>
        /// Names the designer and the settings use for the same sources.
        /// </summary>
        Native = Value,
        Standard = Value,
        Code = Value,
        ReportDictionary = Dictionary,
        ReportView = Record,
    }
}
