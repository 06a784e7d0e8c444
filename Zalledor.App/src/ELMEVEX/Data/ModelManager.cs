using System.IO;
using Newtonsoft.Json;

namespace ELMEVEX.Data
{
    /// <summary>
    /// Reads and writes a model of type T as JSON (start configs, toolbar states).
    /// </summary>
    public static class ModelManager<T>
    {
        public static T FromFile(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return FromStream(stream);
        }
        public static T FromStream(Stream stream)
        {
            using (var reader = new JsonTextReader(new StreamReader(stream)))
                return JsonSerializer.CreateDefault().Deserialize<T>(reader);
        }
        public static void ToStream(T model, Stream stream)
        {
            using (var writer = new JsonTextWriter(new StreamWriter(stream)))
                JsonSerializer.CreateDefault().Serialize(writer, model);
        }
    }
}
