/*
 * Converts models to and from JSON text with Newtonsoft.Json, using the same settings for streams
 * and strings. Each call builds a new serializer that skips nulls and default values, writes type
 * names only where the actual type differs from the declared one, and throws on reference loops.
 * Type names are resolved first through the optional CustomTypeResolver. The contract resolver
 * drops members marked IgnoreDataMember, omits empty collections and leaves out read-only strings
 * and value types. RemoveEmptyKeys separately prunes empty objects, arrays and properties from
 * JSON text that already exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FenraNix.UI.WinForms.Utils
{
    internal static class ModelManager
    {
        /// <summary>
        /// Shared by all callers and consulted on every type-name lookup; null leaves only the
        /// default binding.
        /// </summary>
        public static TypeResolverDelegate CustomTypeResolver { get; set; }

        public static void ToStream(object model, Stream stream)
        {
            // Disposing the writer also closes the caller's stream, so the stream cannot be used
            // after this call.
            using (var sw = new StreamWriter(stream))
            using (var writer = new JsonTextWriter(sw))
                GetSerializer().Serialize(writer, model);
        }
        public static T FromStream<T>(Stream stream)
        {
            // A result of another type throws InvalidCastException.
            return (T)FromStream(stream, typeof(T));
        }
        public static object FromStream(Stream stream, Type type)
        {
            using (var sr = new StreamReader(stream))
            using (var reader = new JsonTextReader(sr))
                return GetSerializer().Deserialize(reader, type);
        }

        public static string ToString(object model)
        {
            return ToString(model, false);
        }
        public static string ToString(object model, bool indentedFormat)
        {
            var sb = new StringBuilder(512);
            // Written into a StringBuilder with an initial capacity of 512, using invariant
            // culture.
            using (var sw = new StringWriter(sb, CultureInfo.InvariantCulture))
            using (var writer = new JsonTextWriter(sw))
                GetSerializer(indentedFormat ? Formatting.Indented : Formatting.None).Serialize(writer, model);
            return sb.ToString();
        }
        public static T FromString<T>(string content)
        {
            return (T)FromString(content, typeof(T));
        }
        public static object FromString(string content, Type type)
        {
            using (var sr = new StringReader(content))
            using (var reader = new JsonTextReader(sr))
                return GetSerializer().Deserialize(reader, type);
        }

        public static string RemoveEmptyKeys(string json)
        {
            return RemoveEmptyKeys(json, false);
        }
        public static string RemoveEmptyKeys(string json, bool indentedFormat)
        {
            // Null or blank text is returned unchanged without parsing.
            if (string.IsNullOrWhiteSpace(json))
                return json;

            // The root must be a JSON object or array, since it is cast to JContainer.
            var jobject = (JContainer)JsonConvert.DeserializeObject(json);
            var toDelete = new List<JToken>();
            // Passes repeat because removing an empty child can leave its parent empty. Example:
            // {"a":{"b":{}}} loses "b" in pass 1, giving {"a":{}}, loses "a" in pass 2, giving {},
            // and pass 3 finds nothing and stops.
            do
            {
                toDelete.Clear();
                ClearEmpty(jobject, toDelete);
                // Removal waits until the walk is over so the children being enumerated are not
                // changed mid-loop.
                foreach (var token in toDelete)
                    token.Remove();
            }
            while (toDelete.Count > 0);

            return jobject.ToString(indentedFormat ? Formatting.Indented : Formatting.None);
        }
        private static void ClearEmpty(JContainer container, List<JToken> nodesToDelete)
        {
            if (container == null)
                return;

            foreach (var node in container.Children())
            {
                var childContainer = node as JContainer;

                // Only objects, arrays and properties are checked; scalar values, including null
                // and empty strings, are always kept.
                switch (node.Type)
                {
                    case JTokenType.Array:
                    case JTokenType.Object:
                    case JTokenType.Property:
                        {
                            if (node.HasValues)
                            {
                                ClearEmpty(childContainer, nodesToDelete);
                            }
                            else
                            {
                                // When the empty node is a property's value, the whole property is
                                // marked so the key goes with it, and its remaining children need
                                // no more checks.
                                if (container.Type == JTokenType.Property)
                                {
                                    nodesToDelete.Add(container);
                                    return;
                                }
                                nodesToDelete.Add(node);
                            }
                            break;
                        }
                }
            }
        }

        private static JsonSerializer GetSerializer(Formatting formatting = Formatting.None)
        {
            // IgnoreAndPopulate leaves default values out on write and fills in missing members
            // with their defaults on read; TypeNameHandling.Auto adds a type name only where the
            // runtime type differs from the declared type.
            return new JsonSerializer
            {
                SerializationBinder = new CustomSerializationBinder(),
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = formatting,
                MaxDepth = null,
                ReferenceLoopHandling = ReferenceLoopHandling.Error,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ContractResolver = new WritablePropertiesOnlyResolver()
            };
        }

        #region Support

        /// <summary>
        /// Tries the custom resolver first, then the default binding; a type that cannot be loaded
        /// gives null instead of an exception from the binder.
        /// </summary>
        private class CustomSerializationBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = CustomTypeResolver?.Invoke(assemblyName, typeName);
                if (type != null)
                    return type;

                try
                {
                    return base.BindToType(assemblyName, typeName);
                }
                catch
                {
                    return null;
                }
            }
        }
        private class WritablePropertiesOnlyResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = base.GetSerializableMembers(objectType);
                // Walks backwards so RemoveAt keeps the remaining indices valid; inherited
                // IgnoreDataMember attributes count too.
                for (var i = list.Count - 1; i >= 0; i--)
                    if (list[i].GetCustomAttribute<IgnoreDataMemberAttribute>(true) != null)
                        list.RemoveAt(i);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);

                // Applies to non-string enumerables whose own DefaultValueHandling is unset or
                // includes Ignore. Example: an empty List<int> property is left out, while an
                // enumerable that is not an ICollection is always written.
                if (((property.DefaultValueHandling ?? DefaultValueHandling.Ignore) & DefaultValueHandling.Ignore) == DefaultValueHandling.Ignore &&
                    !typeof(string).IsAssignableFrom(property.PropertyType) &&
                    typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    var oldShouldSerialize = property.ShouldSerialize;
                    var newShouldSerialize = (Predicate<object>)(o =>
                    {
                        var propertyValue = property.ValueProvider.GetValue(o);
                        return !(propertyValue is ICollection collection) || collection.Count > 0;
                    });
                    // Any existing ShouldSerialize is kept and combined with the empty check, so
                    // both must allow the value.
                    property.ShouldSerialize = oldShouldSerialize != null ? (Predicate<object>)(o => oldShouldSerialize(o) && newShouldSerialize(o)) : newShouldSerialize;
                }

                return property;
            }
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = base.CreateProperties(type, memberSerialization);
                for (var i = properties.Count - 1; i >= 0; i--)
                {
                    var propertyToSerialize = properties[i];

                    // Read-only strings and value types cannot be set back and are dropped; other
                    // read-only properties stay so their contents are still written, with no type
                    // name.
                    if (!propertyToSerialize.Writable)
                    {
                        if (propertyToSerialize.PropertyType == typeof(string) ||
                            propertyToSerialize.PropertyType.IsValueType)
                            properties.RemoveAt(i);

                        else
                            properties[i].TypeNameHandling = TypeNameHandling.None;
                    }
                }
                return properties;
            }
        }

        /// <summary>
        /// Returning null hands the name on to the default binding.
        /// </summary>
        public delegate Type TypeResolverDelegate(string assemblyName, string typeName);

        #endregion
    }
}
