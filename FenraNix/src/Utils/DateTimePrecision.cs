/*
 * Defines six DateTime units, ordered from year down to second, and two DateTime extensions that
 * use them. SafeAdd moves a value by a whole number of units and RoundTo truncates it to the start
 * of a unit. Both methods switch over the same six members and throw ArgumentOutOfRangeException
 * for any other value, such as an integer cast to the enum.
 */
using System;

namespace FenraNix.Utils
{
    public enum DateTimePrecision
    {
        Year,
        Month,
        Day,
        Hour,
        Minute,
        Second,
    }

    public static class DateTimeHelper
    {
        /// <summary>
        /// Adds count units; past the calendar's ends the result stops at DateTime.MinValue or
        /// MaxValue instead of throwing.
        /// </summary>
        public static DateTime SafeAdd(this DateTime value, DateTimePrecision precision, int count)
        {
            // AddYears through AddSeconds throw ArgumentOutOfRangeException when the result would
            // leave the DateTime range. The catch maps that to the end lying in the direction of
            // count, so DateTime.MaxValue.SafeAdd(Day, 1) gives MaxValue.
            try
            {
                switch (precision)
                {
                    case DateTimePrecision.Year: return value.AddYears(count);
                    case DateTimePrecision.Month: return value.AddMonths(count);
                    case DateTimePrecision.Day: return value.AddDays(count);
                    case DateTimePrecision.Hour: return value.AddHours(count);
                    case DateTimePrecision.Minute: return value.AddMinutes(count);
                    case DateTimePrecision.Second: return value.AddSeconds(count);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return count < 0 ? DateTime.MinValue : DateTime.MaxValue;
            }
            // Reached only when precision matched no case. It sits outside the try, so this
            // exception is never turned into a clamped date.
            throw new ArgumentOutOfRangeException(nameof(precision));
        }
        /// <summary>
        /// Cuts the value down to the start of its unit: Month gives the first day of the month at
        /// midnight. The Kind is kept.
        /// </summary>
        public static DateTime RoundTo(this DateTime value, DateTimePrecision precision)
        {
            switch (precision)
            {
                case DateTimePrecision.Year: return new DateTime(value.Year, 1, 1, 0, 0, 0, value.Kind);
                case DateTimePrecision.Month: return new DateTime(value.Year, value.Month, 1, 0, 0, 0, value.Kind);
                // Date keeps the Kind just as the constructors in the other cases do.
                case DateTimePrecision.Day: return value.Date;
                // For example, 14:35:50 with Hour gives 14:00:00 on the same day.
                case DateTimePrecision.Hour: return new DateTime(value.Year, value.Month, value.Day, value.Hour, 0, 0, value.Kind);
                case DateTimePrecision.Minute: return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0, value.Kind);
                // Only the fraction of a second, milliseconds and finer ticks, is dropped here.
                case DateTimePrecision.Second: return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, value.Kind);
                default: throw new ArgumentOutOfRangeException(nameof(precision));
            }
        }
    }
}
