/*
 * Copies public property values from one object to another by reflection, either assigning them as
 * they are or passing each through a per-value clone. Clone creates or checks an object of the
 * same runtime type, then hands it to ShallowUpdate or DeepUpdate. Both walk the readable,
 * non-indexed properties, assign those they can set, and refill in place those holding a writable
 * ICollection<T>. TryCloneObjectInner picks a strategy for each value, and ShallowInterfaceUpdate
 * copies only the properties of a given interface type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Utils
{
    internal static class CloneHelper
    {
        /// <summary>
        /// The generic overload uses the static type T, not the runtime type, so only the
        /// properties declared on T are copied.
        /// </summary>
        public static void ShallowInterfaceUpdate<T>(T source, T destination)
            => ShallowInterfaceUpdate(typeof(T), source, destination);
        public static void ShallowInterfaceUpdate(Type interfaceType, object source, object destination)
        {
            Guard.ArgumentIsType(source, nameof(source), interfaceType);
            Guard.ArgumentNotNull(destination, nameof(destination));

            // For an interface type, GetProperties returns only the members declared on that
            // interface, not those of the interfaces it inherits.
            foreach (var property in interfaceType.GetProperties())
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    // If the interface property has no setter, a public property with the same
                    // name and type on the concrete destination is used instead. For example, a
                    // get-only Name on the interface is still copied when the class has a public
                    // setter; otherwise the property is skipped.
                    var destinationProperty = property.CanWrite ? property : null;
                    if (destinationProperty is null)
                    {
                        destinationProperty = destination.GetType().GetProperty(property.Name, property.PropertyType);
                        if (destinationProperty is null || !destinationProperty.CanWrite || !destinationProperty.SetMethod.IsPublic)
                            continue;
                    }

                    // The value is assigned by reference, without cloning.
                    var value = property.GetValue(source, null);
                    destinationProperty.SetValue(destination, value, null);
                }
            }
        }

        public static object Clone(object source, bool deepClone = true)
        {
            Guard.ArgumentNotNull(source, nameof(source));

            var type = source.GetType();
            // The runtime type needs a public parameterless constructor, or CreateInstance throws.
            var copy = Activator.CreateInstance(type);
            if (deepClone)
                DeepUpdate(type, source, copy);
            else
                ShallowUpdate(type, source, copy);

            return copy;
        }
        public static void Clone(object source, object destination, bool deepClone = true)
        {
            Guard.ArgumentNotNull(source, nameof(source));
            Guard.ArgumentNotNull(destination, nameof(destination));

            var type = source.GetType();
            // The two types must match exactly, so an instance of a derived type is rejected.
            if (type != destination.GetType())
                throw new ArgumentException("model.GetType() != newModel.GetType()", "newModel");

            if (deepClone)
                DeepUpdate(type, source, destination);
            else
                ShallowUpdate(type, source, destination);
        }

        private static void ShallowUpdate(Type modelType, object source, object destination)
        {
            foreach (var property in modelType.GetProperties())
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    if (property.CanWrite && property.SetMethod.IsPublic)
                    {
                        var value = property.GetValue(source, null);
                        property.SetValue(destination, value, null);
                    }
                    else
                    {
                        // Clear, Add

                        if (property.DeclaringType.GetTypeCode() == TypeCode.Object)
                        {
                            // Only a result with exactly one type argument counts as an element
                            // type; any other length skips the property.
                            var s = property.PropertyType.GetGenericArguments(typeof(ICollection<>));
                            if (s.Length == 1)
                            {
                                // dynamic binds Clear and Add at runtime without knowing the
                                // element type at compile time.
                                dynamic sCollection = property.GetValue(source, null);
                                dynamic dCollection = property.GetValue(destination, null);

                                if (sCollection != null && dCollection != null)
                                {
                                    var dCollectionChildType = s[0];
                                    // IsReadOnly is read through the ICollection<T> interface, so
                                    // explicit implementations are found too. Read-only
                                    // destinations are left as they are instead of failing on
                                    // Clear.
                                    var dCollectionPropIsReadOnly = typeof(ICollection<>).MakeGenericType(dCollectionChildType).GetProperty(nameof(ICollection<string>.IsReadOnly));
                                    if (!(bool)dCollectionPropIsReadOnly.GetValue(dCollection, null))
                                        CollectionHelper.SynchronizeWithClear(sCollection, dCollection);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors ShallowUpdate, but assigned values and collection items go through
        /// TryCloneObjectInner. Nested plain objects that are neither ICloneable nor collections
        /// stay as shared references.
        /// </summary>
        private static void DeepUpdate(Type modelType, object source, object destination)
        {
            foreach (var property in modelType.GetProperties())
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    // SetMethod also returns non-public setters, so properties with private
                    // setters are assigned here, unlike in ShallowUpdate.
                    if (property.CanWrite && property.SetMethod != null)
                    {
                        var value = property.GetValue(source, null);
                        if (value != null)
                            value = TryCloneObjectInner(value);

                        property.SetValue(destination, value, null);
                    }
                    else
                    {
                        // Clear, Add

                        if (property.DeclaringType.GetTypeCode() == TypeCode.Object)
                        {
                            var s = property.PropertyType.GetGenericArguments(typeof(ICollection<>));
                            if (s.Length == 1)
                            {
                                dynamic sCollection = property.GetValue(source, null);
                                dynamic dCollection = property.GetValue(destination, null);

                                if (sCollection != null && dCollection != null)
                                {
                                    var dCollectionChildType = s[0];
                                    var dCollectionPropIsReadOnly = typeof(ICollection<>).MakeGenericType(dCollectionChildType).GetProperty(nameof(ICollection<string>.IsReadOnly));
                                    if (!(bool)dCollectionPropIsReadOnly.GetValue(dCollection, null))
                                    {
                                        // Clearing first leaves the destination with the source's
                                        // items in source enumeration order, not a merge.
                                        dCollection.Clear();
                                        foreach (object sCollectionValue in sCollection)
                                        {
                                            dynamic sCollectionValueClone = TryCloneObjectInner(sCollectionValue);

                                            dCollection.Add(sCollectionValueClone);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This null-safe entry point is also used for dictionary keys and values and for list
        /// items, so nulls inside collections stay null.
        /// </summary>
        public static object TryCloneObject(object value) => value == null ? null : TryCloneObjectInner(value);
        private static object TryCloneObjectInner(object value)
        {
            var type = value.GetType();
            if (type.IsValueType)
                return value;

            // ICloneable is checked before the collection branches, so a cloneable collection's
            // own Clone decides how deep the copy goes.
            if (typeof(ICloneable).IsAssignableFrom(type))
                return ((ICloneable)value).Clone();

            // Rebuilding a collection needs a parameterless constructor; types without one fall
            // through and are shared.
            if (type.GetConstructor(Type.EmptyTypes) != null)
            {
                // Dictionaries are tested before the general collection branch so each entry is
                // added with the two-argument Add, cloning both key and value.
                if (type.ContainsGenericDefinition(typeof(IDictionary<,>)))
                {
                    dynamic clone = Activator.CreateInstance(type);

                    foreach (dynamic item in (IEnumerable)value)
                        clone.Add(TryCloneObject(item.Key), TryCloneObject(item.Value));

                    return clone;
                }

                // Items are cloned recursively, so a List<List<int>> yields a new outer list
                // holding new inner lists.
                if (typeof(IList).IsAssignableFrom(type) || type.ContainsGenericDefinition(typeof(ICollection<>)))
                {
                    dynamic clone = Activator.CreateInstance(type);

                    foreach (var item in (IEnumerable)value)
                    {
                        dynamic itemClone = TryCloneObject(item);
                        clone.Add(itemClone);
                    }

                    return clone;
                }
            }

            // Any other reference type is returned as the same instance, so the copy shares it
            // with the source.
            return value;
        }
    }
}
