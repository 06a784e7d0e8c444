/*
 * Saves objects as indented JSON files and reads them back. Null values are left out. Type names
 * are written where a value's runtime type differs from its declared type, so derived objects come
 * back as themselves.
 */
using System.IO;
using Newtonsoft.Json;

namespace VPhone.Framework
{
    /// <summary>
    /// JSON with type names, so the settings keep their typed objects.
    /// </summary>
    public static class AllarenJsonSerializer
    {
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto
        };

        public static void ToFile(object value, string fileName) => File.WriteAllText(fileName, JsonConvert.SerializeObject(value, s_settings));

        /// <summary>
        /// A missing file returns the caller's default instead of throwing.
        /// </summary>
        public static T FromFile<T>(string fileName, T defaultValue) =>
            File.Exists(fileName) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(fileName), s_settings) : defaultValue;
    }
}
