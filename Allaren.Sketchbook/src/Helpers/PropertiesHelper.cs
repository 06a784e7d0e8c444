/*
 * Copies values by reflection from an object into another object whose type it derives from,
 * pairing public properties by name. ShapeModelFabric uses this to turn itself into a plain
 * ShapeModel.
 */
using System.Linq;
using System.Reflection;

namespace Allaren.Sketchbook.Helpers
{
    internal static class PropertiesHelper
    {
        internal static void MapPropertiesToBase<T,K>(ref T baseObject, K derivedObject) where K: T
        {
            PropertyInfo[] derivedProperties = derivedObject.GetType().GetProperties();
            PropertyInfo[] baseProperies = baseObject.GetType().GetProperties();
            var baseNames = baseProperies.Select(x => x.Name).ToArray();

            foreach (var prop in derivedProperties) 
            {               
                // Matching is by name only. A base property without a setter, or one whose type
                // can't take the value, makes SetValue throw.
                if (baseNames.Contains(prop.Name))
                {
                    //look for the property with the same name in base object
                    PropertyInfo p = baseProperies.FirstOrDefault(x => x.Name.Equals(prop.Name));
                    //found 
                    p.SetValue(baseObject, prop.GetValue(derivedObject));
                }
            }
        }
    }
}
