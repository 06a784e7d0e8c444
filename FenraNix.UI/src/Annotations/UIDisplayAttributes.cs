using System;
using FenraNix.UI.Components;

namespace FenraNix.UI.Annotations
{
    /// <summary>
    /// Names the resource class whose strings give the display names of the members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Enum | AttributeTargets.Field)]
    public class UIDisplayAttribute : Attribute
    {
        public Type ResourceType { get; }

        public UIDisplayAttribute(Type resourceType)
        {
            ResourceType = resourceType;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Class)]
    public class UILabelAttribute : Attribute
    {
        public bool Show { get; set; } = true;

        public UILabelAttribute()
        {
        }
        public UILabelAttribute(bool show)
        {
            Show = show;
        }
    }

    /// <summary>
    /// Gives a member its icon: a name, or a member of an icon-source type, with an optional
    /// colour; IconProperty names a member that supplies the icon at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Field)]
    public class UIIconAttribute : Attribute
    {
        public Type SourceType { get; }
        public string Name { get; }
        public object Icon { get; }
        public string Color { get; }
        public string IconProperty { get; set; }

        public UIIconAttribute()
        {
        }
        public UIIconAttribute(string name)
        {
            Name = name;
        }
        public UIIconAttribute(object icon)
        {
            Icon = icon;
        }
        public UIIconAttribute(Type sourceType, string name, string color = null)
        {
            SourceType = sourceType;
            Name = name;
            Color = color;
        }
    }

    /// <summary>
    /// Marks a class as a font-icon resource whose members are icon characters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UIIconFontResourceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Field)]
    public class UIBrowsableAttribute : Attribute
    {
        public bool Browsable { get; }

        public UIBrowsableAttribute(bool browsable)
        {
            Browsable = browsable;
        }
    }

    /// <summary>
    /// Makes a member readable or writable only as view-model members say: a boolean member by
    /// name, or a member compared with a value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class UIAccessAttribute : Attribute
    {
        public string Property { get; }
        public object Value { get; }
        public string CanReadProperty { get; set; }
        public string CanWriteProperty { get; set; }

        public UIAccessAttribute()
        {
        }
        public UIAccessAttribute(string property)
        {
            Property = property;
        }
        public UIAccessAttribute(string property, object value)
        {
            Property = property;
            Value = value;
        }
    }

    /// <summary>
    /// Validates the items of the member as well as the member itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIRecursiveValidationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public abstract class UIValidationAttribute : Attribute
    {
        /// <summary>
        /// The state a failed check gives the member.
        /// </summary>
        public DataStateType InvalidState { get; set; } = DataStateType.Error;

        public abstract bool IsValid(object value);
    }
}
