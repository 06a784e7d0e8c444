using System.Collections.Generic;

namespace VPhone
{
    /// <summary>
    /// Helpers of the Zalledor core that VPhone's files call from several namespaces (the chat
    /// logic, the settings, the main window); declared at the root so every file finds them.
    /// </summary>
    public static class HelperExtensions
    {
        public static TValue TryGetValueDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue)) => Zalledor.CollectionHelper.TryGetValueDefault(dictionary, key, defaultValue);

        public static string EllipsisTo(this string text, int maxLength) => Zalledor.ObjectExtensions.EllipsisTo(text, maxLength);
    }
}
