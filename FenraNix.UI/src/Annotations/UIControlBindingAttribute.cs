using System;

namespace FenraNix.UI.Annotations
{
    /// <summary>
    /// Binds a property of the member's control (e.g. ForeColor) to the named model property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class UIControlBindingAttribute : Attribute
    {
        public string ControlProperty { get; }
        public string ModelProperty { get; }

        public UIControlBindingAttribute(string controlProperty, string modelProperty)
        {
            ControlProperty = controlProperty;
            ModelProperty = modelProperty;
        }
    }
}
