using System;
using System.Collections.Generic;
using System.Reflection;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Utils
{
    /// <summary>
    /// Reads one named property from objects of any type; the property is looked up once per type.
    /// An object without it gives null.
    /// </summary>
    internal sealed class DynamicPropertyCache
    {
        private readonly string _propertyName;
        private readonly Dictionary<Type, PropertyInfo> _properties = new Dictionary<Type, PropertyInfo>();

        public DynamicPropertyCache(string propertyName)
        {
            _propertyName = propertyName;
        }

        public object GetValue(object obj)
        {
            if (obj == null)
                return null;

            var type = obj.GetType();
            if (!_properties.TryGetValue(type, out var property))
                _properties[type] = property = TypeUtils.GetProperty(type, _propertyName, false, false);

            return property?.GetValue(obj, null);
        }
    }
}
