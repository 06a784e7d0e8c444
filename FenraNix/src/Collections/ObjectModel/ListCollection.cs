/*
 * Wraps a List<T> and sends every write through Insert, RemoveAt, Clear or the indexer setter.
 * Each of these checks IsReadOnly, then calls the item hooks, and finally calls OnChanged with an
 * argument describing the change. Add and AddRange end in Insert, Remove ends in RemoveAt, and the
 * non-generic IList members cast and forward to the typed ones. The base OnChanged only calls
 * OnCollectionChanged; the argument is for a subclass that overrides it to raise events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace FenraNix.Collections.ObjectModel
{
    /// <summary>
    /// List whose subclasses hook every change: OnItemInserting runs before an item enters the
    /// list (throw to reject it), OnItemInserted and OnItemRemoved after, and OnCollectionChanged
    /// once per change.
    /// </summary>
    public class ListCollection<T> : IList<T>, IList, IReadOnlyList<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;
        /// <summary>
        /// A subclass overrides this to make every write throw NotSupportedException, while reads
        /// still work.
        /// </summary>
        public virtual bool IsReadOnly => false;

        public T this[int index]
        {
            get => _items[index];
            set
            {
                ThrowIfReadOnly();

                var oldItem = _items[index];
                // The insert hook runs before the slot is written, so a throwing hook leaves the
                // old item in place. The removal and insertion hooks then run for the same index,
                // old item first.
                OnItemInserting(index, value);
                _items[index] = value;
                OnItemRemoved(index, oldItem);
                OnItemInserted(index, value);
                OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
            }
        }

        public void Add(T item) => Insert(_items.Count, item);
        /// <summary>
        /// Items are added one at a time, and each raises its own change. An item rejected by
        /// OnItemInserting stops the loop, and the items before it stay added.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
                throw new ArgumentNullException(nameof(items));

            foreach (var item in items)
                Add(item);
        }
        public void Insert(int index, T item)
        {
            ThrowIfReadOnly();
            // index may equal Count, which appends; for 3 items, 0 to 3 are valid.
            if (index < 0 || index > _items.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            OnItemInserting(index, item);
            _items.Insert(index, item);
            OnItemInserted(index, item);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }
        public bool Remove(T item)
        {
            // Only the first equal item is removed, found with the equality List<T> uses.
            var index = _items.IndexOf(item);
            if (index < 0)
                return false;

            RemoveAt(index);
            return true;
        }
        public void RemoveAt(int index)
        {
            ThrowIfReadOnly();

            // Reading the item first makes an out-of-range index throw before anything changes.
            var item = _items[index];
            _items.RemoveAt(index);
            OnItemRemoved(index, item);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }
        public void Clear()
        {
            ThrowIfReadOnly();
            // Clearing an empty list raises no change.
            if (_items.Count == 0)
                return;

            var items = _items.ToArray();
            _items.Clear();
            // Each removed item is reported with the index it had before the clear, in order, and
            // then a single Reset follows instead of one Remove per item.
            for (var i = 0; i < items.Length; i++)
                OnItemRemoved(i, items[i]);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(T item) => _items.Contains(item);
        public int IndexOf(T item) => _items.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        protected virtual void OnItemInserting(int index, T item)
        {
        }
        protected virtual void OnItemInserted(int index, T item)
        {
        }
        protected virtual void OnItemRemoved(int index, T item)
        {
        }
        protected virtual void OnCollectionChanged()
        {
        }
        /// <summary>
        /// Being private protected, this can be overridden only by derived types in the same
        /// assembly, which decide how changes are announced.
        /// </summary>
        private protected virtual void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged();
        }

        private void ThrowIfReadOnly()
        {
            if (IsReadOnly)
                throw new NotSupportedException("The collection is read-only.");
        }

        #region IList

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        object IList.this[int index]
        {
            get => this[index];
            // A value of the wrong type throws InvalidCastException before any hook runs.
            set => this[index] = (T)value;
        }
        int IList.Add(object value)
        {
            Add((T)value);
            // Add always appends, so the new item's index is Count - 1.
            return Count - 1;
        }
        /// <summary>
        /// Null and values that are not a T count as absent here and in IndexOf, even if the list
        /// holds a null.
        /// </summary>
        bool IList.Contains(object value) => value is T item && Contains(item);
        int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value)
        {
            if (value is T item)
                Remove(item);
        }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);

        #endregion
    }
}
