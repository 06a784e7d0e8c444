/*
 * Forwards the name, attributes, component type, property type, read and write of the WinForms
 * descriptor to the wrapped UI descriptor, and turns off resetting and serialization.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.ComponentModel;

namespace FenraNix.UI.WinForms.Utils
{
    /// <summary>
    /// A WinForms (System.ComponentModel) property descriptor over a UI property descriptor, so
    /// data binding reads items described by the UI's type descriptors.
    /// </summary>
    internal class NativePropertyDescriptorProxy : PropertyDescriptor
    {
        private readonly IPropertyDescriptor _descriptor;

        /// <summary>
        /// A null Attributes list becomes an empty array because the base constructor takes an
        /// array; a null descriptor throws here at descriptor.Name.
        /// </summary>
        public NativePropertyDescriptorProxy(IPropertyDescriptor descriptor)
            : base(descriptor.Name, descriptor.Attributes?.ToArray() ?? Array.Empty<Attribute>())
        {
            _descriptor = descriptor;
        }

        public override Type ComponentType => _descriptor.ComponentType;
        public override Type PropertyType => _descriptor.Type;
        /// <summary>
        /// The property is read-only exactly when the wrapped descriptor has no Setter delegate.
        /// </summary>
        public override bool IsReadOnly => _descriptor.Setter == null;

        public override object GetValue(object component) => _descriptor.Getter(component);
        public override void SetValue(object component, object value)
        {
            _descriptor.Setter(component, value);
            // ValueChanged is raised after the write so that handlers added through
            // AddValueChanged, as WinForms binding adds them, see the new value.
            OnValueChanged(component, EventArgs.Empty);
        }
        public override bool CanResetValue(object component) => false;
        public override void ResetValue(object component)
        {
        }
        public override bool ShouldSerializeValue(object component) => false;
    }
}
