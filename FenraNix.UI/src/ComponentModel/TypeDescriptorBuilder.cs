/*
 * Builds read-only type descriptors, either from reflection over a type or from an existing member
 * descriptor. A TypeDescriptorBuilder holds a name, type, attributes, properties and methods in
 * mutable lists that callers may extend before calling Create. Create copies them into a private
 * TypeDescriptor. ReflectionMemberDescriptor supplies the property and method descriptors,
 * wrapping PropertyInfo and MethodInfo so that every get, set and invoke goes through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// Builds a type descriptor: starts from a type (optionally with its attributes and its public
    /// properties and methods) or from a member, then takes added members.
    /// </summary>
    public class TypeDescriptorBuilder
    {
        public string Name { get; }
        public Type Type { get; }
        public List<Attribute> Attributes { get; } = new List<Attribute>();
        public List<IPropertyDescriptor> Properties { get; } = new List<IPropertyDescriptor>();
        public List<IMethodDescriptor> Methods { get; } = new List<IMethodDescriptor>();

        public TypeDescriptorBuilder(Type type, bool exportAttributes = true, bool exportProperties = true)
        {
            // The null-conditional lets a null type reach the ArgumentNullException on the next
            // line instead of failing here.
            Name = type?.Name;
            Type = type ?? throw new ArgumentNullException(nameof(type));

            // Passing true also collects attributes that the type inherits from its base types.
            if (exportAttributes)
                Attributes.AddRange(type.GetCustomAttributes(true).Cast<Attribute>());
            // This flag covers methods too: false leaves both lists empty for the caller to fill.
            if (exportProperties)
            {
                Properties.AddRange(ReflectionMemberDescriptor.CreateProperties(type));
                Methods.AddRange(ReflectionMemberDescriptor.CreateMethods(type));
            }
        }
        /// <summary>
        /// Takes only the name, type and attributes of the member, not its properties or methods;
        /// for a property descriptor Type is the property's type.
        /// </summary>
        public TypeDescriptorBuilder(IMemberDescriptor member)
        {
            if (member == null)
                throw new ArgumentNullException(nameof(member));

            Name = member.Name;
            Type = member.Type;
            if (member.Attributes != null)
                Attributes.AddRange(member.Attributes);
        }

        /// <summary>
        /// A snapshot: later changes to the builder do not reach it.
        /// </summary>
        public ITypeDescriptor Create()
        {
            return new TypeDescriptor(Name, Type, Attributes.ToList().AsReadOnly(), Properties.ToList().AsReadOnly(), Methods.ToList().AsReadOnly());
        }

        private sealed class TypeDescriptor : ITypeDescriptor
        {
            public string Name { get; }
            public Type Type { get; }
            /// <summary>
            /// A built descriptor never reports a component type, unlike the member descriptors
            /// below, which report their declaring type.
            /// </summary>
            public Type ComponentType => null;
            public IList<Attribute> Attributes { get; }
            public IReadOnlyList<IPropertyDescriptor> Properties { get; }
            public IReadOnlyList<IMethodDescriptor> Methods { get; }

            public TypeDescriptor(string name, Type type, IList<Attribute> attributes, IReadOnlyList<IPropertyDescriptor> properties, IReadOnlyList<IMethodDescriptor> methods)
            {
                Name = name;
                Type = type;
                Attributes = attributes;
                Properties = properties;
                Methods = methods;
            }
        }
    }

    /// <summary>
    /// Descriptors of a type's public instance properties (not indexers) and public instance
    /// methods (not accessors, nor those of object).
    /// </summary>
    public static class ReflectionMemberDescriptor
    {
        public static List<IPropertyDescriptor> CreateProperties(Type type)
        {
            // Inherited public properties are included. Write-only properties and indexers are
            // dropped, since Getter passes no index arguments.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.CanRead && x.GetIndexParameters().Length == 0)
                .Select(x => (IPropertyDescriptor)new PropertyDescriptor(x))
                .ToList();
        }
        /// <summary>
        /// A descriptor of the property, public or not.
        /// </summary>
        public static IPropertyDescriptor CreateProperty(PropertyInfo property) => new PropertyDescriptor(property);
        public static List<IMethodDescriptor> CreateMethods(Type type)
        {
            // IsSpecialName drops property and event accessors. A ToString override declared in a
            // subclass is kept, because its DeclaringType is that subclass, not object. Open
            // generic methods are dropped.
            return type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => !x.IsSpecialName && x.DeclaringType != typeof(object) && !x.IsGenericMethodDefinition)
                .Select(x => (IMethodDescriptor)new MethodDescriptor(x))
                .ToList();
        }

        private sealed class PropertyDescriptor : IPropertyDescriptor
        {
            public string Name { get; }
            public Type Type { get; }
            public Type ComponentType { get; }
            public IList<Attribute> Attributes { get; }
            public Func<object, object> Getter { get; }
            public Action<object, object> Setter { get; }

            public PropertyDescriptor(PropertyInfo property)
            {
                Name = property.Name;
                Type = property.PropertyType;
                ComponentType = property.DeclaringType;
                Attributes = property.GetCustomAttributes(true).Cast<Attribute>().ToList().AsReadOnly();
                // Each call reflects afresh through PropertyInfo.GetValue; nothing is cached.
                Getter = x => property.GetValue(x, null);
                // GetSetMethod() returns only a public setter, so a property with a private setter
                // keeps a null Setter, which PropertyColumnDescriptor treats as not writable.
                if (property.CanWrite && property.GetSetMethod() != null)
                    Setter = (x, v) => property.SetValue(x, v, null);
            }
        }
        private sealed class MethodDescriptor : IMethodDescriptor
        {
            /// <summary>
            /// Name, Type and ComponentType are read from this on each access rather than stored.
            /// </summary>
            private readonly MethodInfo _method;

            public string Name => _method.Name;
            public Type Type => _method.ReturnType;
            public Type ComponentType => _method.DeclaringType;
            public IList<Attribute> Attributes { get; }

            public MethodDescriptor(MethodInfo method)
            {
                _method = method;
                Attributes = method.GetCustomAttributes(true).Cast<Attribute>().ToList().AsReadOnly();
            }

            /// <summary>
            /// Exceptions thrown by the method reach the caller wrapped in a
            /// TargetInvocationException.
            /// </summary>
            public object Invoke(object component, object[] arguments) => _method.Invoke(component, arguments);
        }
    }
}
