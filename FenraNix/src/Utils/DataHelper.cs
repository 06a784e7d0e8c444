using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace FenraNix.Utils
{
    /// <summary>
    /// Value helpers shared by the FenraNix assemblies: type conversion with a fallback, ranges,
    /// first non-empty text.
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// Converts value to type with the invariant culture. Null and DBNull convert to null for
        /// reference and Nullable types and fail for other value types; Nullable targets convert
        /// to their underlying type; enums take names (any case) or numbers; a failed conversion
        /// gives false and null.
        /// </summary>
        public static bool TryChangeType(object value, Type type, out object result)
        {
            Guard.ArgumentNotNull(type, nameof(type));

            result = null;
            var targetType = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
                return !type.IsValueType || targetType != type;

            if (targetType.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }

            try
            {
                if (targetType == typeof(string))
                    result = Convert.ToString(value, CultureInfo.InvariantCulture);
                else if (targetType.IsEnum)
                    result = value is string name ? Enum.Parse(targetType, name, true) : Enum.ToObject(targetType, value);
                else if (value is IConvertible && Type.GetTypeCode(targetType) != TypeCode.Object)
                    result = Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
                else
                {
                    var converter = TypeDescriptor.GetConverter(targetType);
                    if (converter.CanConvertFrom(value.GetType()))
                        result = converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
                    else
                    {
                        converter = TypeDescriptor.GetConverter(value);
                        if (!converter.CanConvertTo(targetType))
                            return false;
                        result = converter.ConvertTo(null, CultureInfo.InvariantCulture, value, targetType);
                    }
                }
                return result != null;
            }
            catch
            {
                result = null;
                return false;
            }
        }
        /// <summary>
        /// The converted value, or defaultValue when value is null, DBNull or cannot be converted.
        /// </summary>
        public static T TryChangeTypeDefault<T>(object value, T defaultValue)
        {
            return value != null && !(value is DBNull) && TryChangeType(value, typeof(T), out var result) ? (T)result : defaultValue;
        }
        public static object TryChangeTypeDefault(object value, Type type)
        {
            // A separate overload so that a call with a Type does not bind to the generic one.
            return TryChangeTypeDefault(value, type, null);
        }
        public static object TryChangeTypeDefault(object value, Type type, object defaultValue)
        {
            return value != null && !(value is DBNull) && TryChangeType(value, type, out var result) ? result : defaultValue;
        }

        /// <summary>
        /// Parses text typed in the current culture, thousands separators allowed.
        /// </summary>
        public static bool TryParse(string value, out decimal result)
        {
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out result);
        }

        /// <summary>
        /// Invariant-culture text of value; null gives null.
        /// </summary>
        public static string ToString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        public static string ToStringDefault(this object value, string defaultValue = null)
        {
            return value?.ToString() ?? defaultValue;
        }

        /// <summary>
        /// Clamps to the range: 1.5 in [0,1] gives 1.
        /// </summary>
        public static T ValueToRange<T>(this T value, T rangeFrom, T rangeTo) where T : IComparable<T>
        {
            if (value.CompareTo(rangeFrom) < 0)
                return rangeFrom;
            if (value.CompareTo(rangeTo) > 0)
                return rangeTo;

            return value;
        }

        /// <summary>
        /// Throws through Guard on a null or empty array. On ties the earliest value is kept.
        /// </summary>
        public static T Max<T>(params T[] values) where T : IComparable<T>
        {
            Guard.ArgumentNotNullOrEmpty(values, nameof(values));

            var max = values[0];
            for (var i = 1; i < values.Length; i++)
                if (values[i].CompareTo(max) > 0)
                    max = values[i];
            return max;
        }
        /// <summary>
        /// Throws through Guard on a null or empty array. On ties the earliest value is kept.
        /// </summary>
        public static T Min<T>(params T[] values) where T : IComparable<T>
        {
            Guard.ArgumentNotNullOrEmpty(values, nameof(values));

            var min = values[0];
            for (var i = 1; i < values.Length; i++)
                if (values[i].CompareTo(min) < 0)
                    min = values[i];
            return min;
        }

        /// <summary>
        /// Null and empty entries are skipped. Returns null when none remain.
        /// </summary>
        public static string FirstNotNullOrEmpty(params string[] values)
        {
            return First(values, string.IsNullOrEmpty);
        }
        /// <summary>
        /// Null, empty and white-space entries are skipped. Returns null when none remain.
        /// </summary>
        public static string FirstNotNullOrEmptyWhiteSpace(params string[] values)
        {
            return First(values, string.IsNullOrWhiteSpace);
        }
        private static string First(IEnumerable<string> values, Func<string, bool> skip)
        {
            Guard.ArgumentNotNull(values, nameof(values));

            foreach (var v in values)
                if (!skip(v))
                    return v;

            return null;
        }
    }
}
