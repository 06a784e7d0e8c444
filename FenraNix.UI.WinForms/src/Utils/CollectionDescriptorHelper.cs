/*
 * Answers whether a collection object allows adding, removing or editing items, and builds the
 * property descriptors that describe its items. Binding lists answer for themselves, other
 * collections fall back on the read-only state of IList, and arrays are never removable. Item
 * properties are looked up in order: ITypedList, a custom item descriptor provider wrapped in
 * proxies, the first element when items are CustomTypeDescriptor, and finally the item type
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.Utils;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;

namespace FenraNix.UI.WinForms.Utils
{
    internal static class CollectionDescriptorHelper
    {
        public static bool AllowAddNew(object collection)
        {
            if (collection == null)
                return false;

            // A null collection gives false; a binding list's own AllowNew wins over the general
            // helper.
            return collection is IBindingList bindingList ? bindingList.AllowNew : CollectionHelper.AllowAdd(collection, true);
        }
        public static bool AllowRemove(object collection)
        {
            if (collection == null)
                return false;
            // Arrays implement IList with IsReadOnly false, so without this check a fixed-length
            // array would be reported as removable.
            if (collection.GetType().IsArray)
                return false;

            if (collection is IBindingList bindingList)
                return bindingList.AllowRemove;
            return collection is IList list && !list.IsReadOnly;
        }
        /// <summary>
        /// A null or non-list collection matches neither pattern and gives false.
        /// </summary>
        public static bool AllowEdit(object collection)
        {
            if (collection is IBindingList bindingList)
                return bindingList.AllowEdit;
            return collection is IList list && !list.IsReadOnly;
        }

        public static PropertyDescriptorCollection GetItemProperties(object collection)
        {
            return GetItemProperties(collection, true);
        }
        /// <summary>
        /// Passing false skips the ITypedList branch, so an ITypedList implementation can call here
        /// from its own GetItemProperties without recursing into itself.
        /// </summary>
        internal static PropertyDescriptorCollection GetItemProperties(object collection, bool checkTypedList)
        {
            Guard.ArgumentNotNull(collection, nameof(collection));

            if (checkTypedList && collection is ITypedList typedCollection)
                return typedCollection.GetItemProperties(null);

            if (collection is ICustomItemTypeDescriptorProvider provider)
                return new PropertyDescriptorCollection(provider.CreateItemTypeDescriptor().Properties.Select(x => (PropertyDescriptor)new NativePropertyDescriptorProxy(x)).ToArray());

            var type = CollectionHelper.GetItemType(collection);
            // Objects whose item type cannot be found are rejected rather than described as an
            // empty property set.
            if (type == null)
                throw new ArgumentException("Argument is not collection type.", nameof(collection));

            // Only the first element's descriptor is used; an empty collection falls through to
            // the descriptors of the item type.
            if (typeof(CustomTypeDescriptor).IsAssignableFrom(type))
            {
                var e = ((IEnumerable)collection).GetEnumerator();
                if (e.MoveNext())
                    if (e.Current is CustomTypeDescriptor customTypeDescriptor)
                        return customTypeDescriptor.GetProperties();
            }

            return TypeDescriptor.GetProperties(type);
        }
    }
}
