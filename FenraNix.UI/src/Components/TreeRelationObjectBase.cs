using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using FenraNix.Collections.ObjectModel;
using FenraNix.UI.Annotations;

namespace FenraNix.UI.Components
{
    /// <summary>
    /// Observable model that knows its parent: values set through SetValue raise change
    /// notification, and a model value without a parent becomes a child of this one.
    /// </summary>
    public abstract class TreeRelationObjectBase : INotifyPropertyChanged
    {
        private TreeRelationObjectBase _parent;

        public event PropertyChangedEventHandler PropertyChanged;

        [IgnoreDataMember]
        [Browsable(false)]
        [UIBrowsable(false)]
        public TreeRelationObjectBase Parent
        {
            get => _parent;
            protected set
            {
                if (_parent == value)
                    return;

                var oldValue = _parent;
                _parent = value;
                OnParentChanged(oldValue, value);
            }
        }

        /// <summary>
        /// The nearest ancestor of type T; this object itself is not considered.
        /// </summary>
        public T GetParent<T>() where T : class
        {
            for (var current = Parent; current != null; current = current.Parent)
                if (current is T result)
                    return result;

            return null;
        }

        protected virtual void OnParentChanged(TreeRelationObjectBase oldValue, TreeRelationObjectBase newValue)
        {
        }

        /// <summary>
        /// Stores the value and raises the change unless it equals the current one. A previous
        /// child value of this object is detached; a new model value with no parent is attached.
        /// </summary>
        protected bool SetValue<T>(string propertyName, ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            var oldValue = field;
            field = value;

            if (oldValue is TreeRelationObjectBase oldChild && oldChild.Parent == this)
                oldChild.Parent = null;
            if (value is TreeRelationObjectBase newChild && newChild.Parent == null)
                newChild.Parent = this;

            OnPropertyChanged(propertyName, oldValue, value);
            return true;
        }
        /// <summary>
        /// <see cref="SetValue{T}(string, ref T, T)"/> for the calling property.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            return SetValue(propertyName, ref field, value);
        }
        /// <summary>
        /// Stores the value through the setter (a value kept in a model) and raises the change
        /// unless it equals the current one.
        /// </summary>
        protected bool SetValue<T>(string propertyName, Func<T> getter, Action<T> setter, T value)
        {
            var oldValue = getter();
            if (EqualityComparer<T>.Default.Equals(oldValue, value))
                return false;

            setter(value);
            OnPropertyChanged(propertyName, oldValue, value);
            return true;
        }
        protected virtual void OnPropertyChanged<T>(string propertyName, T oldValue, T newValue)
        {
            CallPropertyChanged(propertyName);
        }
        /// <summary>
        /// An empty name tells listeners that every property changed.
        /// </summary>
        protected void CallPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Attaches the child to this object, or detaches it when it is a child of this one.
        /// </summary>
        protected void SetChild(TreeRelationObjectBase child, bool attach)
        {
            if (child == null)
                return;

            if (attach)
                child.Parent = this;
            else if (child.Parent == this)
                child.Parent = null;
        }
        protected T GetOrCreateChild<T>(ref T field) where T : TreeRelationObjectBase, new()
        {
            if (field == null)
            {
                field = new T();
                field.Parent = this;
            }
            return field;
        }
        protected ChildCollection<T> GetOrCreateChildCollection<T>(ref ChildCollection<T> field) where T : TreeRelationObjectBase
        {
            return field ?? (field = new ChildCollection<T>(this));
        }

        /// <summary>
        /// A memberwise copy with no parent and no listeners.
        /// </summary>
        protected TreeRelationObjectBase ShallowClone()
        {
            var clone = (TreeRelationObjectBase)MemberwiseClone();
            clone._parent = null;
            clone.PropertyChanged = null;
            return clone;
        }
        /// <summary>
        /// Drops values cached from the tree, e.g. after the tree they were resolved against changed.
        /// </summary>
        protected virtual void ResetCache()
        {
        }

        /// <summary>
        /// Checks the validation attributes of the public properties. A property marked
        /// UIRecursiveValidation also validates its model value or its model items, and takes the
        /// most severe state found there.
        /// </summary>
        public virtual void Validate(DataStateBuilder stateBuilder)
        {
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;

                var attributes = property.GetCustomAttributes(true);
                if (!attributes.Any(x => x is ValidationAttribute || x is UIValidationAttribute || x is UIRecursiveValidationAttribute))
                    continue;

                var value = property.GetValue(this, null);
                foreach (var attribute in attributes)
                {
                    if (attribute is ValidationAttribute validation)
                    {
                        var result = validation.GetValidationResult(value, new ValidationContext(this) { MemberName = property.Name, DisplayName = property.Name });
                        if (result != ValidationResult.Success)
                            stateBuilder.Add(property.Name, DataStateType.Error, result?.ErrorMessage);
                    }
                    else if (attribute is UIValidationAttribute uiValidation && !uiValidation.IsValid(value))
                        stateBuilder.Add(property.Name, uiValidation.InvalidState);
                }

                if (attributes.OfType<UIRecursiveValidationAttribute>().Any())
                {
                    var children = value is TreeRelationObjectBase child
                        ? new[] { child }
                        : (value as IEnumerable)?.OfType<TreeRelationObjectBase>() ?? Enumerable.Empty<TreeRelationObjectBase>();
                    foreach (var item in children)
                    {
                        var childBuilder = new DataStateBuilder();
                        item.Validate(childBuilder);
                        if (childBuilder.StateType != DataStateType.None)
                            stateBuilder.Add(property.Name, childBuilder.StateType, childBuilder.Entries.Values.FirstOrDefault(x => x.Type == childBuilder.StateType)?.Message);
                    }
                }
            }
        }

        #region Collections

        /// <summary>
        /// Observable list owned by a model; subclasses hook its changes.
        /// </summary>
        public class ItemCollection<T> : ObservableListCollection<T>
        {
            protected TreeRelationObjectBase Owner { get; }

            public ItemCollection(TreeRelationObjectBase owner)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }
        }

        /// <summary>
        /// List of child models: an inserted item gets the owner as parent, a removed one loses it.
        /// </summary>
        public class ChildCollection<T> : ItemCollection<T> where T : TreeRelationObjectBase
        {
            public ChildCollection(TreeRelationObjectBase owner) : base(owner)
            {
            }

            protected override void OnItemInserting(int index, T item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));
                base.OnItemInserting(index, item);
            }
            protected override void OnItemInserted(int index, T item)
            {
                item.Parent = Owner;
                base.OnItemInserted(index, item);
            }
            protected override void OnItemRemoved(int index, T item)
            {
                if (item.Parent == Owner)
                    item.Parent = null;
                base.OnItemRemoved(index, item);
            }
        }

        /// <summary>
        /// Binding list of child models (for list controls that bind to IBindingList), parenting
        /// its items like ChildCollection.
        /// </summary>
        public class BindingChildCollection<T> : BindingList<T> where T : TreeRelationObjectBase
        {
            protected TreeRelationObjectBase Owner { get; }

            public BindingChildCollection(TreeRelationObjectBase owner)
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            }

            protected override void InsertItem(int index, T item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));
                base.InsertItem(index, item);
                item.Parent = Owner;
            }
            protected override void SetItem(int index, T item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));
                Detach(this[index]);
                base.SetItem(index, item);
                item.Parent = Owner;
            }
            protected override void RemoveItem(int index)
            {
                var item = this[index];
                base.RemoveItem(index);
                Detach(item);
            }
            protected override void ClearItems()
            {
                var items = this.ToList();
                base.ClearItems();
                foreach (var item in items)
                    Detach(item);
            }

            private void Detach(T item)
            {
                if (item.Parent == Owner)
                    item.Parent = null;
            }
        }

        #endregion
    }
}
