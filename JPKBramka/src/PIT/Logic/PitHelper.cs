/*
 * Wraps a declaration object, flattens its public property tree into a name-to-text dictionary by
 * reflection, and serializes it to an XML string. TestGettingProperties starts a recursive walk
 * from the wrapped object, and each leaf value goes through AddUnique, so repeated names get
 * numbered suffixes instead of overwriting. Serializer uses XmlSerializer on the object's runtime
 * type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace JPKBramka.PIT.Logic
{
    public class PitHelper
    {
        /// <summary>
        /// Pit Deklaracja
        /// </summary>
        public Allaren.DataModels.PIT.Pit11_v27.Deklaracja PitDeklaracja { get; }

        /// <summary>
        /// Wrapper for Pit Deklaracja
        /// </summary>
        /// <param name="d">Pit Deklaracja</param>
        public PitHelper(Allaren.DataModels.PIT.Pit11_v27.Deklaracja d)
        {
            PitDeklaracja = d;
        }

        public int MojeProperty { get; set; }


        public IDictionary<string, string> TestGettingProperties()
        {
            var output = new Dictionary<string, string>();
            ListOfPropertiesFromInstance(PitDeklaracja, output);
            return output;
        }

        /// <summary>
        /// Depth-first walk: scalar-like properties become entries, enumerables are iterated item
        /// by item, and any other value is walked recursively. A null instance ends that branch, so
        /// unset subtrees add nothing.
        /// </summary>
        private void ListOfPropertiesFromInstance(object instance, IDictionary<string, string> PropertyList)
        {
            if (instance == null)
                return;

            var type = instance.GetType();
            var properties = type.GetProperties(
                          System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            foreach (var pi in properties)
            {
                var value = pi.GetValue(instance, null);


                // Decimal, string, enums and DateTime are not primitive, so they are listed here
                // to be treated as leaves rather than walked; sbyte is already primitive.
                if (pi.PropertyType.IsPrimitive || pi.PropertyType == typeof(string) || pi.PropertyType == typeof(sbyte)
                        || pi.PropertyType == typeof(decimal) || pi.PropertyType.IsEnum ||  pi.PropertyType == typeof(DateTime)  )
                {
                    // Properties named poz are left out of the output.
                    if (pi.Name == "poz")
                        continue;

                    if (value != null)
                        AddUnique(PropertyList, pi.Name, value.ToString());
                }
                else if (value is System.Collections.IEnumerable)
                {
                    foreach (var item in (System.Collections.IEnumerable)value)
                    {
                        if (item == null)
                            continue;
                        var itemType = item.GetType();
                        // Scalar collection items are keyed by the collection property's name, so
                        // several items become name, name_2, and so on.
                        if (itemType.IsPrimitive || itemType.IsEnum || item is string || item is decimal || item is DateTime)
                            AddUnique(PropertyList, pi.Name, item.ToString());
                        else
                            ListOfPropertiesFromInstance(item, PropertyList);
                    }
                }
                else
                {
                    ListOfPropertiesFromInstance(value, PropertyList);
                }

            }
        }


        private static void AddUnique(IDictionary<string, string> propertyList, string name, string value)
        {
            var key = name;
            var n = 1;
            // Example: adding P_7 three times gives keys P_7, P_7_2, P_7_3; n starts at 1 and is
            // pre-incremented, so no _1 suffix appears.
            while (propertyList.ContainsKey(key))
                key = name + "_" + (++n);
            propertyList.Add(key, value);
        }

        public string Serializer()
        {
            // The serializer is built from the runtime type, so a null PitDeklaracja throws here.
            var serializer = new XmlSerializer(this.PitDeklaracja.GetType());
            using (var sww = new System.IO.StringWriter())
            {
                serializer.Serialize(sww, this.PitDeklaracja);
                return sww.ToString();
            }

        }



    }
}
