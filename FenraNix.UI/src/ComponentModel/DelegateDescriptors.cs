/*
 * Builds property and method descriptors from delegates instead of reflection, so a view can offer
 * members that the component type does not declare. Each descriptor keeps its name, type and a
 * read-only copy of its attributes. The generic Create helpers wrap typed lambdas into the
 * object-typed delegates that the descriptor interfaces expose, casting the component and value on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FenraNix.UI.ComponentModel
{
    /// <summary>
    /// A property that is not on the type: its value is read and written through delegates.
    /// </summary>
    public class DelegatePropertyDescriptor : IPropertyDescriptor
    {
        public string Name { get; }
        public Type Type { get; }
        public Type ComponentType { get; }
        public IList<Attribute> Attributes { get; }
        public Func<object, object> Getter { get; }
        public Action<object, object> Setter { get; }

        public DelegatePropertyDescriptor(Type componentType, Type type, string name, Func<object, object> getter, Action<object, object> setter, IEnumerable<Attribute> attributes)
        {
            ComponentType = componentType;
            // ComponentType may be null, but type, name and getter may not. A null setter is
            // accepted and marks the property read-only.
            Type = type ?? throw new ArgumentNullException(nameof(type));
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Getter = getter ?? throw new ArgumentNullException(nameof(getter));
            Setter = setter;
            // ToList copies the attributes, so later changes to the passed sequence do not show
            // here. AsReadOnly makes Add or Remove on the list throw NotSupportedException.
            Attributes = (attributes ?? Enumerable.Empty<Attribute>()).ToList().AsReadOnly();
        }

        public static DelegatePropertyDescriptor Create<TComponent>(string name, Type type, Func<TComponent, object> getter, Action<TComponent, object> setter, IEnumerable<Attribute> attributes = null)
        {
            // The wrappers cast on every call, so a component that is not a TComponent throws
            // InvalidCastException. A null setter stays null rather than being wrapped.
            return new DelegatePropertyDescriptor(typeof(TComponent), type, name, x => getter((TComponent)x), setter == null ? null : (Action<object, object>)((x, v) => setter((TComponent)x, v)), attributes);
        }
        /// <summary>
        /// The display name goes in as a DisplayNameAttribute in front of the other attributes.
        /// </summary>
        public static DelegatePropertyDescriptor Create<TComponent>(string name, Type type, string displayName, Func<TComponent, object> getter, Action<TComponent, object> setter, IEnumerable<Attribute> attributes = null)
        {
            // With null attributes, the list holds only the DisplayNameAttribute.
            return Create(name, type, getter, setter, new Attribute[] { new DisplayNameAttribute(displayName) }.Concat(attributes ?? Enumerable.Empty<Attribute>()));
        }
        public static DelegatePropertyDescriptor Create<TComponent, TValue>(string name, Func<TComponent, TValue> getter, Action<TComponent, TValue> setter = null, params Attribute[] attributes)
        {
            // Type comes from TValue. Writing null through the setter when TValue is a
            // non-nullable value type throws NullReferenceException while unboxing.
            return new DelegatePropertyDescriptor(typeof(TComponent), typeof(TValue), name, x => getter((TComponent)x), setter == null ? null : (Action<object, object>)((x, v) => setter((TComponent)x, (TValue)v)), attributes);
        }
    }

    /// <summary>
    /// A method that is not on the type: invoking it calls the delegate, whatever the component.
    /// </summary>
    public class DelegateMethodDescriptor : IMethodDescriptor
    {
        private readonly Delegate _method;

        public string Name { get; }
        /// <summary>
        /// Read from the delegate, so Create with an Action gives typeof(void) and Create with a
        /// Func&lt;int&gt; gives typeof(int).
        /// </summary>
        public Type Type => _method.Method.ReturnType;
        public Type ComponentType => null;
        public IList<Attribute> Attributes { get; }

        public DelegateMethodDescriptor(string name, Delegate method, IEnumerable<Attribute> attributes)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            _method = method ?? throw new ArgumentNullException(nameof(method));
            Attributes = (attributes ?? Enumerable.Empty<Attribute>()).ToList().AsReadOnly();
        }

        /// <summary>
        /// The component is ignored, and arguments go to DynamicInvoke unchanged. Their count must
        /// match the delegate (null or empty for both Create overloads here). A void method returns
        /// null, and an exception from the delegate arrives wrapped in TargetInvocationException.
        /// </summary>
        public object Invoke(object component, object[] arguments) => _method.DynamicInvoke(arguments);

        public static DelegateMethodDescriptor Create(string name, Action method, IEnumerable<Attribute> attributes = null)
        {
            return new DelegateMethodDescriptor(name, method, attributes);
        }
        public static DelegateMethodDescriptor Create<TResult>(string name, Func<TResult> method, IEnumerable<Attribute> attributes = null)
        {
            return new DelegateMethodDescriptor(name, method, attributes);
        }
    }
}
