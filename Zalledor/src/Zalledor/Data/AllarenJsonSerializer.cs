using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Zalledor.Data
{
    /// <summary>
    /// JSON of settings, states and models (Newtonsoft.Json, indented, nulls left out).
    /// </summary>
    public static class AllarenJsonSerializer
    {
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore
        };

        public static string ToString(object value) => JsonConvert.SerializeObject(value, s_settings);
        public static T FromString<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_settings);

        /// <summary>
        /// Writes UTF-8 JSON to the stream and leaves it open.
        /// </summary>
        public static void ToStream(object value, Stream stream)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
                writer.Write(ToString(value));
        }
        public static T FromStream<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
                return FromString<T>(reader.ReadToEnd());
        }

        public static void ToFile(object value, string fileName) => File.WriteAllText(fileName, ToString(value), new UTF8Encoding(false));
        /// <summary>
        /// defaultValue when the file does not exist.
        /// </summary>
        public static T FromFile<T>(string fileName, T defaultValue) => File.Exists(fileName) ? FromString<T>(File.ReadAllText(fileName, Encoding.UTF8)) : defaultValue;
    }
}
