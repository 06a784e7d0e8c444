using System;

namespace FenraNix.UI.Annotations
{
    /// <summary>
    /// Names the template that shows the class in a designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UIDesignTemplateAttribute : Attribute
    {
        public Type TemplateType { get; }

        public UIDesignTemplateAttribute(Type templateType)
        {
            TemplateType = templateType;
        }
    }

    /// <summary>
    /// Defaults for members shown with the class as their value: whether they get a label and
    /// whether they fill the height.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UIViewTemplateAttribute : Attribute
    {
        public bool HasLabelDefault { get; set; } = true;
        public bool VerticalFillDefault { get; set; }
    }

    /// <summary>
    /// Keeps the layout of the member's control under a key of the view's state container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UILayoutStateAttribute : Attribute
    {
        public string LayoutStateKey { get; set; }
    }

    /// <summary>
    /// Hands the control built for the member to the named property of the model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIControlInstanceAttribute : Attribute
    {
        public string PropertyName { get; }

        public UIControlInstanceAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }
    }

    /// <summary>
    /// Calls the named model method when the member's control raises the named event.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class UIControlCommandBindingAttribute : Attribute
    {
        public string EventName { get; }
        public string MethodName { get; }

        public UIControlCommandBindingAttribute(string eventName, string methodName)
        {
            EventName = eventName;
            MethodName = methodName;
        }
    }
}
