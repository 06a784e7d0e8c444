/*
 * Builds an ICustomTypeDescriptor that reports exactly one property, whose reads and writes go to
 * delegates bound to a fixed component. Descriptor returns the same one-entry collection for every
 * query, and Property ignores the component argument it is given and uses the captured one, so
 * binding code that asks the descriptor object for the value reaches the delegates.
 */
using System;
using System.ComponentModel;

namespace FenraNix.Utils
{
    internal static class CustomTypeDescriptorHelper
    {
        /// <summary>
        /// An object showing one property, propertyName, read and written through the getter and
        /// setter on component; used as a binding source where no real property exists.
        /// </summary>
        public static ICustomTypeDescriptor Create<TComponent, TValue>(string propertyName, TComponent component, Func<TComponent, TValue> getMethod, Action<TComponent, TValue> setMethod)
        {
            Guard.ArgumentNotNullOrEmpty(propertyName, nameof(propertyName));
            // Only the getter is required; a null setter makes IsReadOnly report true.
            Guard.ArgumentNotNull(getMethod, nameof(getMethod));

            return new Descriptor(new Property<TComponent, TValue>(propertyName, component, getMethod, setMethod));
        }

        private sealed class Descriptor : CustomTypeDescriptor
        {
            private readonly PropertyDescriptorCollection m_properties;

            public Descriptor(PropertyDescriptor property)
            {
                // The collection is created read-only, so callers cannot add or remove properties
                // from it.
                m_properties = new PropertyDescriptorCollection(new[] { property }, true);
            }

            public override PropertyDescriptorCollection GetProperties() => m_properties;
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => m_properties;
            /// <summary>
            /// The descriptor reports itself as owner, matching ComponentType and the object
            /// binding code passes back to Property.
            /// </summary>
            public override object GetPropertyOwner(PropertyDescriptor pd) => this;
        }

        private sealed class Property<TComponent, TValue> : PropertyDescriptor
        {
            private readonly TComponent m_component;
            private readonly Func<TComponent, TValue> m_get;
            private readonly Action<TComponent, TValue> m_set;

            public Property(string name, TComponent component, Func<TComponent, TValue> get, Action<TComponent, TValue> set) : base(name, null)
            {
                m_component = component;
                m_get = get;
                m_set = set;
            }

            public override Type ComponentType => typeof(ICustomTypeDescriptor);
            public override Type PropertyType => typeof(TValue);
            public override bool IsReadOnly => m_set == null;

            public override object GetValue(object component) => m_get(m_component);
            public override void SetValue(object component, object value)
            {
                // A value that is not a TValue makes this cast throw; ValueChanged is raised only
                // after the setter has returned.
                m_set(m_component, (TValue)value);
                OnValueChanged(component, EventArgs.Empty);
            }

            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => false;
        }
    }
}
