/*
 * Keeps an in-memory map from idFor strings to templates, one template per key, and reads and
 * writes templates with BinaryFormatter. RegisterFromStream deserializes through a binder that
 * admits only ITemplate implementations, primitives and strings, then stores the result under the
 * given key. The extension methods push every stored template into an IIdentificating object and
 * serialize a single template to a stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zalledor.Services.Biometric
{
    /// <summary>
    /// Containes template repository from sensors
    /// </summary>
    public class TemplatesDB
    {
        Dictionary<string, ITemplate> m_map = new Dictionary<string, ITemplate>();

        public TemplatesDB()
        {

        }

        /// <summary>
        /// Replaces any existing entry, so a key always maps to the latest template; a null idFor
        /// makes the Dictionary throw ArgumentNullException.
        /// </summary>
        public void RegisterTemplate(string idFor, ITemplate fingerprintTemplate)
        {
            ITemplate found;

            //Delete if already exists
            if (m_map.TryGetValue(idFor, out found))
            {
                m_map.Remove(idFor);
            }

            m_map.Add(idFor, fingerprintTemplate);
        }

        public void RegisterFromStream(string idFor, Stream stream)
        {
            var bf = new BinaryFormatter();
            bf.Binder = new TemplateBinder();
            object template = bf.Deserialize(stream);
            // A stream holding an allowed value that is not a template, such as a string,
            // deserializes without error but registers nothing.
            if (template is ITemplate)
            {
                RegisterTemplate(idFor, template as ITemplate);
            }
         }

        /// <summary>
        /// Znajdz wzorzec w bazie o podanym idFor
        /// </summary>
        /// <param name="idFor"></param>
        /// <returns>Znaleziony wzorzec, lub null</returns>
        public ITemplate FindTemplate(string idFor)
        {
            ITemplate ret;
            if (m_map.TryGetValue(idFor, out ret))
            {
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Exposes the live dictionary, so enumerating it while RegisterTemplate runs invalidates
        /// the enumerator.
        /// </summary>
        public IEnumerable<KeyValuePair<string, ITemplate>> Templates { get { return m_map; } }

        /// <summary>
        /// Allows only template types and primitive values to be deserialized
        /// </summary>
        private sealed class TemplateBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                // Unresolvable names and any other type throw SerializationException, which makes
                // Deserialize fail for the whole stream.
                if (type != null && (typeof(ITemplate).IsAssignableFrom(type) || type.IsPrimitive || type == typeof(string)))
                {
                    return type;
                }
                throw new SerializationException("Type not allowed: " + typeName);
            }
        }
    }

    public static class TemplatesDBExtension
    {
        public static void RegisterTemplates(this IIdentificating iObj, TemplatesDB db)
        {
            // ToArray takes a snapshot, so the loop keeps working even if registering changes db
            // while it runs.
            foreach (var record in db.Templates.ToArray())
            {
                iObj.RegisterTemplate(record.Key, record.Value);
            }

        }

        public static void SerializeToStream(this ITemplate tpl, Stream s)
        {
            var bf = new BinaryFormatter();
            bf.Serialize(s, tpl);
        }
    }

}
