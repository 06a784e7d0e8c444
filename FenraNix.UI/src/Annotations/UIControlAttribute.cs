using System;

namespace FenraNix.UI.Annotations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public class UIControlAttribute : Attribute
    {
    }

    /// <summary>
    /// Sets a named property of the control built for the member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
    public class UIControlSettingAttribute : Attribute
    {
        public string Name { get; }
        public object Value { get; }

        public UIControlSettingAttribute(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// Keeps the member's state under a key of the view's state container; the flag says whether
    /// it is restored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class UIStateAttribute : Attribute
    {
        public string Name { get; }
        public bool Restore { get; }

        public UIStateAttribute(string name, bool restore)
        {
            Name = name;
            Restore = restore;
        }
    }

    /// <summary>
    /// Shows the member with the given control type, bound to one of its properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIEditorAttribute : Attribute
    {
        public Type ControlType { get; }
        public string PropertyName { get; }
        /// <summary>
        /// A control made already, used instead of a new one of ControlType.
        /// </summary>
        public object Instance { get; private set; }

        public UIEditorAttribute(Type controlType, string propertyName = null)
        {
            ControlType = controlType;
            PropertyName = propertyName;
        }

        public static UIEditorAttribute FromInstance(object instance) => new UIEditorAttribute(instance.GetType()) { Instance = instance };

        /// <summary>
        /// Makes the member's editor; a new ControlType unless a subclass makes its own.
        /// </summary>
        public virtual object CreateControl() => Activator.CreateInstance(ControlType);
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UIInjectAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class UIControllerAttribute : Attribute
    {
        public Type ControllerType { get; }

        public UIControllerAttribute()
        {
        }
        public UIControllerAttribute(Type controllerType)
        {
            ControllerType = controllerType;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class UIFeatureControllerAttribute : Attribute
    {
        public Type ControllerType { get; }

        public UIFeatureControllerAttribute(Type controllerType)
        {
            ControllerType = controllerType;
        }
    }
}
