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


                if (pi.PropertyType.IsPrimitive || pi.PropertyType == typeof(string) || pi.PropertyType == typeof(sbyte)
                        || pi.PropertyType == typeof(decimal) || pi.PropertyType == typeof(Enum) ||  pi.PropertyType == typeof(DateTime)  )
                {
                    if (pi.Name == "poz")
                        continue;

                    if (value != null)
                        PropertyList.Add(pi.Name, value.ToString());
                }
                else
                {
                    ListOfPropertiesFromInstance(value, PropertyList);
                }

            }
        }


        public string Serializer()
        {
            var serializer = new XmlSerializer(this.PitDeklaracja.GetType());
            using (var sww = new System.IO.StringWriter())
            {
                serializer.Serialize(sww, this.PitDeklaracja);
                return sww.ToString();
            }

        }



    }
}
