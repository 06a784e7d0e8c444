using System;
using System.Globalization;
using System.Linq;

namespace FenraNix.Utils
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when the value equals one of the values.
        /// </summary>
        public static bool In<T>(this T value, params T[] values) => values.Contains(value);
    }

    public static class StringExtensions
    {
        /// <summary>
        /// The text cut to at most maxLength characters, the last of them "…" when cut.
        /// </summary>
        public static string EllipsisTo(this string text, int maxLength)
        {
            if (text == null || text.Length <= maxLength)
                return text;
            return text.Substring(0, Math.Max(0, maxLength - 1)) + "…";
        }

        /// <summary>
        /// A byte count as text in the largest unit it reaches: 512 B, 1.5 KB, 20 MB.
        /// </summary>
        public static string GetSizeString(this long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = size;
            var unit = 0;
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString(unit == 0 ? "0" : "0.#", CultureInfo.CurrentCulture) + " " + units[unit];
        }
    }

    public static class TypeExtensions
    {
        /// <summary>
        /// Integral, floating-point and decimal types, also nullable.
        /// </summary>
        public static bool IsNumericType(this Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return false;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// float, double and decimal, also nullable.
        /// </summary>
        public static bool IsFloatNumericType(this Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(float) || type == typeof(double) || type == typeof(decimal);
        }

        /// <summary>
        /// A Tuple type, or with includeValueTuple also a ValueTuple type.
        /// </summary>
        public static bool IsTuple(this Type type, bool includeValueTuple = false)
        {
            if (!type.IsGenericType)
                return false;
            var name = type.GetGenericTypeDefinition().FullName;
            return name.StartsWith("System.Tuple`", StringComparison.Ordinal)
                   || includeValueTuple && name.StartsWith("System.ValueTuple`", StringComparison.Ordinal);
        }
        /// <summary>
        /// The number of items of a tuple type; 0 for another type.
        /// </summary>
        public static int GetTupleLength(this Type type, bool includeValueTuple = false)
        {
            return type.IsTuple(includeValueTuple) ? type.GetGenericArguments().Length : 0;
        }
    }
}
