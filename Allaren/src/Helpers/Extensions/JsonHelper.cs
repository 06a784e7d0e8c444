using Newtonsoft.Json;

namespace Allaren.Helpers.Extensions
{
    public static class JsonHelper
    {
        /// <summary>
        /// The JSON as an object of the named type (full name, in this module); null when the type
        /// is not known.
        /// </summary>
        public static object GetModel(string data, string entityName)
        {
            var type = typeof(JsonHelper).Assembly.GetType(entityName);
            return type == null || string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject(data, type);
        }
    }
}
