/*
 * Builds the framework's type descriptors from System.ComponentModel metadata when a data source
 * implements ITypedList or a model implements ICustomTypeDescriptor, and otherwise defers to the
 * base provider. In both cases a CustomTypeDescriptorMember describes the whole type, each
 * PropertyDescriptor is wrapped in a PropertyDescriptorProxy, and a TypeDescriptorBuilder
 * assembles the result. Proxies read names, types and values live from the wrapped descriptor, but
 * copy its attributes once when they are created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.ComponentModel;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Design
{
    internal class WinFormsModelDescriptorProvider : TypeDescriptorProvider
    {
        public override ITypeDescriptor CreateFromDataSource(object dataSource)
        {
            if (dataSource is ITypedList)
            {
                var data = (ITypedList)dataSource;

                // Null accessors ask for the top-level list's name. The member type is the list
                // object's own runtime type, and passing no attributes leaves the member's
                // attribute list empty.
                var member = new CustomTypeDescriptorMember(data.GetListName(null), data.GetType(), null);
                // These are the item properties, which describe each row of the list, not
                // properties of the list object itself. This path adds no methods.
                var properties = data.GetItemProperties(null).Cast<PropertyDescriptor>().Select(x => (IPropertyDescriptor)new PropertyDescriptorProxy(x)).ToList();

                var builder = new TypeDescriptorBuilder(member);
                builder.Properties.AddRange(properties);
                return builder.Create();
            }

            return base.CreateFromDataSource(dataSource);
        }
        public override ITypeDescriptor CreateFromObject(object model)
        {
            if (model is ICustomTypeDescriptor)
            {
                var model2 = (ICustomTypeDescriptor)model;

                // The name and attributes come from the custom descriptor, while the CLR type is
                // still the model's runtime type.
                var member = new CustomTypeDescriptorMember(model2.GetClassName(), model.GetType(), model2.GetAttributes());
                var properties = ((ICustomTypeDescriptor)model).GetProperties().Cast<PropertyDescriptor>().Select(x => (IPropertyDescriptor)new PropertyDescriptorProxy(x)).ToList();
                // ICustomTypeDescriptor exposes no methods, so methods are read by reflection from
                // the runtime type.
                var methods = ReflectionMemberDescriptor.CreateMethods(model.GetType());

                var builder = new TypeDescriptorBuilder(member);
                builder.Properties.AddRange(properties);
                builder.Methods.AddRange(methods);
                return builder.Create();
            }

            return base.CreateFromObject(model);
        }

        /// <summary>
        /// Wraps a single PropertyDescriptor the same way both Create methods wrap theirs.
        /// </summary>
        public static IPropertyDescriptor ToMember(PropertyDescriptor descriptor)
        {
            return new PropertyDescriptorProxy(descriptor);
        }

        private class PropertyDescriptorProxy : IPropertyDescriptor
        {
            private readonly PropertyDescriptor _property;

            public string Name => _property.Name;
            public Type Type => _property.PropertyType;
            public Type ComponentType => _property.ComponentType;
            public IList<Attribute> Attributes { get; }
            /// <summary>
            /// Getter and setter call PropertyDescriptor.GetValue and SetValue directly, so the
            /// object passed in must be a component that this descriptor accepts.
            /// </summary>
            public Func<object, object> Getter => _property.GetValue;
            public Action<object, object> Setter => _property.SetValue;

            public PropertyDescriptorProxy(PropertyDescriptor property)
            {
                _property = property;
                // The attributes are captured here as a read-only snapshot, so later changes to
                // the descriptor's attributes are not seen.
                Attributes = _property.Attributes.Cast<Attribute>().ToList().AsReadOnly();
            }
        }

        private class CustomTypeDescriptorMember : IMemberDescriptor
        {
            public string Name { get; }
            public Type Type { get; }
            /// <summary>
            /// Always null, because this describes a whole type rather than a member of some
            /// component.
            /// </summary>
            public Type ComponentType => null;
            public IList<Attribute> Attributes { get; }

            public CustomTypeDescriptorMember(string memberName, Type memberType, AttributeCollection attributes)
            {
                Name = memberName;
                Type = memberType;
                // A null collection becomes an empty array, so Attributes is never null.
                Attributes = attributes?.Cast<Attribute>().ToList().AsReadOnly() ?? (IList<Attribute>)Array.Empty<Attribute>();
            }
        }
    }
}
