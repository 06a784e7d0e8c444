using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FenraNix.Utils;

namespace Zalledor
{
    /// <summary>
    /// Value conversions and string joins of the Zalledor code; FenraNix's DataHelper does the
    /// conversions.
    /// </summary>
    public static class AllarenDataHelper
    {
        public static T TryChangeTypeDefault<T>(object value, T defaultValue) => DataHelper.TryChangeTypeDefault(value, defaultValue);

        public static bool TryChangeType<T>(object value, out T result)
        {
            if (DataHelper.TryChangeType(value, typeof(T), out var o))
            {
                result = (T)o;
                return true;
            }

            result = default(T);
            return false;
        }

        /// <summary>
        /// Parses the text with the type's converter (current culture); null, empty text or text
        /// that does not parse gives defaultValue.
        /// </summary>
        public static T TryParseDefault<T>(string value, T defaultValue = default(T))
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                var converter = TypeDescriptor.GetConverter(type);
                return (T)converter.ConvertFromString(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static string ToString(object value) => DataHelper.ToString(value);

        public static T ValueToRange<T>(T value, T rangeFrom, T rangeTo) where T : IComparable<T> => DataHelper.ValueToRange(value, rangeFrom, rangeTo);
        public static T Max<T>(params T[] values) where T : IComparable<T> => DataHelper.Max(values);

        public static string FirstNotNullOrEmpty(params string[] values) => DataHelper.FirstNotNullOrEmpty(values);
        public static string FirstNotNullOrEmptyWhiteSpace(params string[] values) => DataHelper.FirstNotNullOrEmptyWhiteSpace(values);

        /// <summary>
        /// Joins the values that are not null or empty; null when none is left.
        /// </summary>
        public static string JoinWithoutNullOrEmpty(string separator, params string[] values) => JoinWithoutNullOrEmpty(separator, (IEnumerable<string>)values);
        public static string JoinWithoutNullOrEmpty(string separator, IEnumerable<string> values)
        {
            var items = values?.Where(x => !string.IsNullOrEmpty(x)).ToList();
            return items == null || items.Count == 0 ? null : string.Join(separator, items);
        }

        /// <summary>
        /// A repeatable id derived from a base id and a name: the same pair always gives the same
        /// id.
        /// </summary>
        public static Guid CreateGuid(Guid baseId, string name)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = baseId.ToByteArray().Concat(Encoding.UTF8.GetBytes(name ?? string.Empty)).ToArray();
                return new Guid(md5.ComputeHash(bytes));
            }
        }
    }
}
