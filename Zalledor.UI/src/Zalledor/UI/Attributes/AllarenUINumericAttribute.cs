using System;
using FenraNix.UI.Annotations;

namespace Zalledor.UI.Attributes
{
    /// <summary>
    /// The value ranges of numeric fields.
    /// </summary>
    public enum AllarenUINumericRange
    {
        /// <summary>
        /// Amounts and counts: zero and up.
        /// </summary>
        Count,
        Any
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AllarenUINumericAttribute : UINumericAttribute
    {
        public AllarenUINumericRange Range { get; }

        public AllarenUINumericAttribute(AllarenUINumericRange range)
        {
            Range = range;
            Minimum = range == AllarenUINumericRange.Count ? 0 : double.MinValue;
            Maximum = double.MaxValue;
        }
    }
}
