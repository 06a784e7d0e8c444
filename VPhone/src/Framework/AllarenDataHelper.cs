/*
 * Forwards each value helper to the same-named method of Zalledor.AllarenDataHelper. Several are
 * marked as extension methods, so calls read as value.TryParseDefault(...). No logic lives here:
 * what happens on null or bad input is decided by the core methods.
 */
using System;
using System.Collections.Generic;

namespace VPhone.Framework
{
    /// <summary>
    /// Value helpers: those of the Zalledor core, also as extension methods.
    /// </summary>
    public static class AllarenDataHelper
    {
        /// <summary>
        /// Database.GetSetting uses this to turn a stored setting string into the requested type.
        /// </summary>
        public static T TryChangeTypeDefault<T>(this object value, T defaultValue) => Zalledor.AllarenDataHelper.TryChangeTypeDefault(value, defaultValue);
        public static bool TryChangeType<T>(object value, out T result) => Zalledor.AllarenDataHelper.TryChangeType(value, out result);
        /// <summary>
        /// The optional default means a call without one falls back to default(T), for example 0
        /// for int or null for string.
        /// </summary>
        public static T TryParseDefault<T>(this string value, T defaultValue = default(T)) => Zalledor.AllarenDataHelper.TryParseDefault(value, defaultValue);
        public static T ValueToRange<T>(this T value, T rangeFrom, T rangeTo) where T : IComparable<T> => Zalledor.AllarenDataHelper.ValueToRange(value, rangeFrom, rangeTo);
        public static string FirstNotNullOrEmpty(params string[] values) => Zalledor.AllarenDataHelper.FirstNotNullOrEmpty(values);
        public static string FirstNotNullOrEmptyWhiteSpace(params string[] values) => Zalledor.AllarenDataHelper.FirstNotNullOrEmptyWhiteSpace(values);
        public static string JoinWithoutNullOrEmpty(string separator, params string[] values) => Zalledor.AllarenDataHelper.JoinWithoutNullOrEmpty(separator, values);
        public static string JoinWithoutNullOrEmpty(string separator, IEnumerable<string> values) => Zalledor.AllarenDataHelper.JoinWithoutNullOrEmpty(separator, values);
    }
}
