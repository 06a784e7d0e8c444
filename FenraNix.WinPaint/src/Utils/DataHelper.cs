/*
 * Small value helpers: picking the largest or smallest of several comparable values, clamping a
 * float into a range, and finding the first non-empty string.
 */
using System;
using System.Collections.Generic;

namespace FenraNix.Utils
{
    internal static class DataHelper
    {
        public static T Max<T>(params T[] values) where T : IComparable<T>
        {
            // Null or empty input is rejected here, so values[0] always exists as the first
            // candidate.
            Guard.ArgumentNotNullOrEmpty(values, nameof(values));

            var max = values[0];
            for (var i = 1; i < values.Length; i++)
            {
                // The comparison is strict, so among equal maxima the earliest one is kept, e.g.
                // for (3, 7, 7) the first 7 is returned.
                if (values[i].CompareTo(max) > 0)
                    max = values[i];
            }
            return max;
        }
        public static T Min<T>(params T[] values) where T : IComparable<T>
        {
            Guard.ArgumentNotNullOrEmpty(values, nameof(values));

            var min = values[0];
            for (var i = 1; i < values.Length; i++)
            {
                if (values[i].CompareTo(min) < 0)
                    min = values[i];
            }
            return min;
        }
        /// <summary>
        /// Clamps a value into the range, e.g. 1.5 with range 0 to 1 gives 1 and -2 gives 0; NaN
        /// fails both comparisons and is returned unchanged.
        /// </summary>
        public static float ValueToRange(float value, float rangeFrom, float rangeTo)
        {
            if (value < rangeFrom)
                return rangeFrom;
            if (value > rangeTo)
                return rangeTo;

            return value;
        }

        public static string FirstNotNullOrEmpty(params string[] values)
        {
            // The cast selects the IEnumerable overload rather than calling this method again.
            return FirstNotNullOrEmpty((IEnumerable<string>)values);
        }
        public static string FirstNotNullOrEmpty(IEnumerable<string> values)
        {
            Guard.ArgumentNotNull(values, nameof(values));

            foreach (var v in values)
                if (!string.IsNullOrEmpty(v))
                    return v;

            // Null when every value is null or empty, and also when there are no values.
            return null;
        }
    }
}
