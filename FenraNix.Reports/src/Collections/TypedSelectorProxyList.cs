using System;
using System.Collections;
using System.Collections.Generic;
using FenraNix.Utils;

namespace FenraNix.Collections
{
    internal class TypedSelectorProxyList<TSource, TResult> : IList<TResult>, IList where TSource : class
    {
        private readonly Func<TSource, TResult> _selector;

        /// <summary>
        /// Number of items in the collection.
        /// </summary>
        public int Count => Source.Count;

        /// <summary>
        /// Collection is read-only.
        /// </summary>
        public bool IsReadOnly => true;

        /// <summary>
        /// Source collection.
        /// </summary>
        public IList<TSource> Source { get; }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public TResult this[int index]
        {
            get
            {
                var s = Source[index];
                return _selector(s);
            }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Creates new instance of <see cref="TypedSelectorProxyList{TSource,TResult}"/> based on <see cref="IList&lt;T>"/> collection.
        /// </summary>
        /// <param name="sourceCollection">Source <see cref="IList"/> collection.</param>
        /// <param name="selector">Selector.</param>
        public TypedSelectorProxyList(IList<TSource> sourceCollection, Func<TSource, TResult> selector)
        {
            Guard.ArgumentNotNull(sourceCollection, nameof(sourceCollection));
            Guard.ArgumentNotNull(selector, nameof(selector));

            Source = sourceCollection;
            _selector = selector;
        }

        /// <summary>
        /// Searches for the specified item and returns the zero-based index of the first occurrence.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf(TResult item)
        {
            Guard.ArgumentNotNull(item, nameof(item));

            for (int i = 0; i < Count; i++)
            {
                var v = this[i];

                if (EqualityComparer<TResult>.Default.Equals(v, item))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Determines whether an element is in the collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(TResult item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="item"></param>
        public void Add(TResult item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, TResult item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(TResult item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Copies the elements of the <see cref="TResult"/> collection to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(TResult[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i];
        }

        /// <summary>
        /// Copies the elements of the <see cref="TResult"/> collection to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(Array array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array.SetValue(this[i], arrayIndex + i);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the values.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<TResult> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        /// <summary>
        /// Returns an enumerator that iterates through the values.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        object ICollection.SyncRoot => (Source as ICollection)?.SyncRoot ?? Source;
        bool ICollection.IsSynchronized => false;
        bool IList.IsFixedSize => IsReadOnly;
        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        int IList.IndexOf(object value)
        {
            if (!(value is TResult v))
                return -1;

            return IndexOf(v);
        }

        bool IList.Contains(object value)
        {
            return value is TResult v && Contains(v);
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }
    }
}
