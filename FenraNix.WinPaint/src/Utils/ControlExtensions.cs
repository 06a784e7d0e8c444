/*
 * Creates Windows Forms data bindings from lambda expressions or getter/setter delegates instead
 * of property-name strings. Every overload builds a Binding with formatting enabled, removes an
 * existing binding on the same control property, and then adds the new one, so binding a property
 * again replaces the earlier binding. The delegate overloads wrap the component in a custom type
 * descriptor that exposes the getter and setter as one named property.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using FenraNix.ComponentModel;

namespace FenraNix.Utils
{
    internal static class ControlExtensions
    {
        public static Binding Bind<ControlType, ObjectType, R1, R2>(this ControlType control, Expression<Func<ControlType, R1>> controlPropertyName, ObjectType dataSource, Expression<Func<ObjectType, R2>> dataSourcePropertyName, DataSourceUpdateMode updateMode = DataSourceUpdateMode.OnPropertyChanged) where ControlType : Control where ObjectType : class
        {
            // Both property names are read from the expressions, and the fourth argument turns
            // formatting on.
            var binding = new Binding(controlPropertyName.Name(), dataSource, dataSourcePropertyName.Name(), true, updateMode);

            // Only the first binding found for the same control property is removed; the bindings
            // collection rejects a second binding to one control property, so without this step
            // Add would fail on rebinding.
            for (var i = 0; i < control.DataBindings.Count; i++)
            {
                if (control.DataBindings[i].PropertyName == binding.PropertyName)
                {
                    control.DataBindings.RemoveAt(i);
                    break;
                }
            }

            control.DataBindings.Add(binding);
            return binding;
        }
        public static Binding Bind<ControlType, ObjectType, R1>(this ControlType control, Expression<Func<ControlType, R1>> controlPropertyName, ObjectType component, Func<ObjectType, R1> getMethod, Action<ObjectType, R1> setMethod, DataSourceUpdateMode updateMode = DataSourceUpdateMode.OnPropertyChanged) where ControlType : Control where ObjectType : class
        {
            // Passes a fixed property name, because the getter and setter supply the value and the
            // name only has to match between the descriptor and the binding.
            return control.Bind(controlPropertyName, component, "NoNameProperty", getMethod, setMethod, updateMode);
        }
        public static Binding Bind<ControlType, ObjectType, R1>(this ControlType control, Expression<Func<ControlType, R1>> controlPropertyName, ObjectType component, string propertyName, Func<ObjectType, R1> getMethod, Action<ObjectType, R1> setMethod, DataSourceUpdateMode updateMode = DataSourceUpdateMode.OnPropertyChanged) where ControlType : Control where ObjectType : class
        {
            var customTypeDescriptor = CustomTypeDescriptorHelper.Create<ObjectType, R1>(propertyName, component, getMethod, setMethod);
            // The data member must be the same propertyName given to the descriptor above, or the
            // binding would not find the exposed property.
            var binding = new Binding(controlPropertyName.Name(), customTypeDescriptor, propertyName, true, updateMode);

            for (var i = 0; i < control.DataBindings.Count; i++)
            {
                if (control.DataBindings[i].PropertyName == binding.PropertyName)
                {
                    control.DataBindings.RemoveAt(i);
                    break;
                }
            }

            control.DataBindings.Add(binding);
            return binding;
        }

        /// <summary>
        /// String-based overload for property names that are not available as expressions, with the
        /// same replace-then-add behaviour.
        /// </summary>
        public static Binding Bind(this Control control, string controlPropertyName, object dataSource, string dataSourcePropertyName, DataSourceUpdateMode updateMode = DataSourceUpdateMode.OnPropertyChanged)
        {
            var binding = new Binding(controlPropertyName, dataSource, dataSourcePropertyName, true, updateMode);

            for (var i = 0; i < control.DataBindings.Count; i++)
            {
                if (control.DataBindings[i].PropertyName == binding.PropertyName)
                {
                    control.DataBindings.RemoveAt(i);
                    break;
                }
            }

            control.DataBindings.Add(binding);
            return binding;
        }
    }
}
