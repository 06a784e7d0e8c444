using System;
using System.Reflection;
using FenraNix.Utils;

namespace FenraNix.UI
{
    /// <summary>
    /// Display text of a type or enum value, made from its name ("ColorPicker" gives "Color
    /// Picker").
    /// </summary>
    internal class UIMemberDescriptor
    {
        public string DisplayName { get; }

        private UIMemberDescriptor(string displayName)
        {
            DisplayName = displayName;
        }

        public static UIMemberDescriptor Create(Type type)
        {
            Guard.ArgumentNotNull(type, nameof(type));

            return new UIMemberDescriptor(StringUtils.ToDisplayName(type.Name));
        }
        public static UIMemberDescriptor Create(Enum value)
        {
            Guard.ArgumentNotNull(value, nameof(value));

            return new UIMemberDescriptor(StringUtils.ToDisplayName(value.ToString()));
        }

        /// <summary>
        /// Reads the static string property name of a resource class; the name itself when there
        /// is none.
        /// </summary>
        public static string GetResourceValue(Type resourceType, string name)
        {
            Guard.ArgumentNotNull(resourceType, nameof(resourceType));

            var property = resourceType.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return property?.GetValue(null) as string ?? name;
        }
    }
}
