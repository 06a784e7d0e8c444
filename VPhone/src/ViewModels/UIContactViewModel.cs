/*
 * A contact entry type, and an abstract view model whose contact data is exposed through a custom
 * type descriptor. Subclasses supply the entries and inherit their Model from a parent element.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;

using VPhone.Framework.Reflection;

namespace VPhone.ViewModels
{
    /// <summary>
    /// Name, type and value are set only in the constructor, so each item is immutable after
    /// creation.
    /// </summary>
    public class UIContactViewModelItem
    {
        public string Name { get; private set; }
        public ContactType Type { get; private set; }
        public object Value { get; private set; }

        public UIContactViewModelItem(string name, ContactType type, object value)
        {
            this.Name = name;
            this.Type = type;
            this.Value = value;
        }
    }

    public abstract class UIContactViewModel<T> : UIViewModelElement<T>, ICustomTypeDescriptorProvider
    {
        protected abstract IEnumerable<UIContactViewModelItem> GetItems();

        public ITypeDescriptor GetTypeDescriptor()
        {
            // The descriptor is built from the runtime type, so a subclass's properties are
            // described, not only this base's.
            return new TypeDescriptorBuilder(this.GetType()).Create();
        }

        /// <summary>
        /// True when at least one property is reported through ICustomTypeDescriptor, and false
        /// when the list is empty.
        /// </summary>
        internal bool HasContactInformation { get { return ((ICustomTypeDescriptor)this).GetProperties().Count > 0; } }
    }
}
