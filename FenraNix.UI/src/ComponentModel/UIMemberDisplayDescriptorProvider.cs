using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using FenraNix.UI.Annotations;

namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// Display name and icon of a type, member or enum value.
    /// </summary>
    public class UIMemberDisplayDescriptor
    {
        private readonly UIIconAttribute _icon;

        public string DisplayName { get; }

        public UIMemberDisplayDescriptor(string displayName, UIIconAttribute icon)
        {
            DisplayName = displayName;
            _icon = icon;
        }

        /// <summary>
        /// The icon of the UIIcon attribute: its icon object, else the named static member of its
        /// source type; null without one.
        /// </summary>
        public object GetImage()
        {
            if (_icon == null)
                return null;
            if (_icon.Icon != null)
                return _icon.Icon;
            if (_icon.SourceType == null || string.IsNullOrEmpty(_icon.Name))
                return null;

            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            var property = _icon.SourceType.GetProperty(_icon.Name, flags);
            if (property != null)
                return property.GetValue(null, null);
            return _icon.SourceType.GetField(_icon.Name, flags)?.GetValue(null);
        }
    }

    /// <summary>
    /// Display names come from a DisplayNameAttribute, else from the resource class of the
    /// UIDisplay attribute (on the member, else on its type): "Type" for a type, "Type_Member" for
    /// a member or enum value. Without either the name itself is used.
    /// </summary>
    public static class UIMemberDisplayDescriptorProvider
    {
        public static UIMemberDisplayDescriptor GetDescriptor(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            return Create(type.Name, null, type.GetCustomAttributes(true).Cast<Attribute>().ToList(), type);
        }
        public static UIMemberDisplayDescriptor GetDescriptor(MemberInfo member)
        {
            if (member == null)
                throw new ArgumentNullException(nameof(member));
            if (member is Type type)
                return GetDescriptor(type);

            return Create(member.Name, member.DeclaringType, member.GetCustomAttributes(true).Cast<Attribute>().ToList(), null);
        }
        public static UIMemberDisplayDescriptor GetDescriptor(IMemberDescriptor member)
        {
            if (member == null)
                throw new ArgumentNullException(nameof(member));

            return Create(member.Name, member.ComponentType, member.Attributes ?? Array.Empty<Attribute>(), null);
        }
        public static UIMemberDisplayDescriptor GetDescriptorForEnumValue(object value)
        {
            return TryGetDescriptorForEnumValue(value) ?? throw new ArgumentException("Value is not a defined enum value.", nameof(value));
        }
        /// <summary>
        /// Null when the value is not a defined member of an enum.
        /// </summary>
        public static UIMemberDisplayDescriptor TryGetDescriptorForEnumValue(object value)
        {
            if (!(value is Enum))
                return null;

            var field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field == null ? null : GetDescriptor(field);
        }

        private static UIMemberDisplayDescriptor Create(string name, Type componentType, IList<Attribute> attributes, Type type)
        {
            var icon = attributes.OfType<UIIconAttribute>().FirstOrDefault();

            var displayName = attributes.OfType<DisplayNameAttribute>().FirstOrDefault()?.DisplayName;
            if (displayName == null)
            {
                var resourceType = attributes.OfType<UIDisplayAttribute>().FirstOrDefault()?.ResourceType
                    ?? componentType?.GetCustomAttributes(typeof(UIDisplayAttribute), true).OfType<UIDisplayAttribute>().FirstOrDefault()?.ResourceType;
                if (resourceType != null)
                {
                    if (type != null)
                        displayName = GetResourceString(resourceType, name);
                    for (var current = componentType; displayName == null && current != null; current = current.BaseType)
                        displayName = GetResourceString(resourceType, current.Name + "_" + name);
                }
            }

            return new UIMemberDisplayDescriptor(displayName ?? name, icon);
        }
        private static string GetResourceString(Type resourceType, string key)
        {
            return resourceType.GetProperty(key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null, null) as string;
        }
    }
}
