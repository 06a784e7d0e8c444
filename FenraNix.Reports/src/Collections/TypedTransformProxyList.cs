using System;
using System.Collections;
using System.Collections.Generic;
using FenraNix.Utils;

namespace FenraNix.Collections
{
    /// <summary>
    /// List of <see cref="TProxy"/> synchronized with <see cref="Source"/> values collection.
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TProxy"></typeparam>
    internal class TypedTransformProxyList<TSource, TProxy> : IList<TProxy>, IList
        where TSource : class
        where TProxy : class
    {
        private readonly List<TProxy> _proxyCollection;
        private readonly Func<TSource, TProxy> _createProxyFromSourceDelegate;
        private readonly Func<TProxy, TSource> _createSourceFromProxyDelegate;
        private readonly Func<TProxy, TSource> _getSourceFromProxyDelegate;

        /// <summary>
        /// Number of items in the collection.
        /// </summary>
        public int Count => Source.Count;

        /// <summary>
        /// Source colleciton items are read only.
        /// </summary>
        public bool IsReadOnly => Source.IsReadOnly;

        /// <summary>
        /// Source collection.
        /// </summary>
        public IList<TSource> Source { get; }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public TProxy this[int index]
        {
            get
            {
                var s = Source[index];

                while (_proxyCollection.Count <= index)
                    _proxyCollection.Add(null);

                var p = _proxyCollection[index];

                if (p == null || !Equals(GetSource(p), s))
                    _proxyCollection[index] = p = CreateProxy(s);

                return p;
            }
            set
            {
                Guard.ArgumentNotNull(value, nameof(value));

                Source[index] = GetSource(value) ?? CreateSource(value);

                while (_proxyCollection.Count <= index)
                    _proxyCollection.Add(null);

                _proxyCollection[index] = value;
            }
        }

        /// <summary>
        /// Creates new instance of <see cref="TypedTransformProxyList{TSource,TProxy}"/> based on <see cref="IList&lt;T>"/> collection.
        /// </summary>
        /// <param name="sourceCollection">Source <see cref="IList&lt;T>"/> collection.</param>
        /// <param name="createProxyFromSourceDelegate">Creates proxy from source delegate.</param>
        /// <param name="createSourceFromProxyDelegate">Creates source from proxy delegate.</param>
        /// <param name="getSourceFromProxyDelegate">Gets source from proxy delegate.</param>
        public TypedTransformProxyList(IList<TSource> sourceCollection, Func<TSource, TProxy> createProxyFromSourceDelegate, Func<TProxy, TSource> createSourceFromProxyDelegate, Func<TProxy, TSource> getSourceFromProxyDelegate)
        {
            Guard.ArgumentNotNull(sourceCollection, nameof(sourceCollection));
            Guard.ArgumentNotNull(createProxyFromSourceDelegate, nameof(createProxyFromSourceDelegate));
            Guard.ArgumentNotNull(createSourceFromProxyDelegate, nameof(createSourceFromProxyDelegate));
            Guard.ArgumentNotNull(getSourceFromProxyDelegate, nameof(getSourceFromProxyDelegate));

            Source = sourceCollection;
            _proxyCollection = new List<TProxy>(sourceCollection.Count);

            _createProxyFromSourceDelegate = createProxyFromSourceDelegate;
            _createSourceFromProxyDelegate = createSourceFromProxyDelegate;
            _getSourceFromProxyDelegate = getSourceFromProxyDelegate;
        }

        /// <summary>
        /// Searches for the specified item and returns the zero-based index of the first occurrence.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf(TProxy item)
        {
            Guard.ArgumentNotNull(item, nameof(item));

            for (int i = 0; i < Count; i++)
            {
                var v = this[i];

                if (v != null && v.Equals(item))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Determines whether an element is in the collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(TProxy item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Adds an source object to the end of the value collection.
        /// </summary>
        /// <param name="item"></param>
        public void Add(TProxy item)
        {
            Insert(Count, item);
        }

        /// <summary>
        /// Inserts an source object to the collection at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, TProxy item)
        {
            Guard.ArgumentNotNull(item, nameof(item));

            var source = GetSource(item) ?? CreateSource(item);

            if (index == Count)
                Source.Add(source);
            else
                Source.Insert(index, source);

            while (_proxyCollection.Count < index)
                _proxyCollection.Add(null);

            _proxyCollection.Insert(index, item);
        }

        /// <summary>
        /// Removes the first occurrence of the specified objects.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(TProxy item)
        {
            var index = IndexOf(item);

            if (index == -1)
                return false;

            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Removes the element at the specified index from the values.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            Source.RemoveAt(index);

            if (_proxyCollection.Count > index)
                _proxyCollection.RemoveAt(index);
        }

        /// <summary>
        /// Removes all values from the collection.
        /// </summary>
        public void Clear()
        {
            Source.Clear();
            _proxyCollection.Clear();
        }

        /// <summary>
        /// Copies the elements of the <see cref="TProxy"/> collection to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(TProxy[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i];
        }

        /// <summary>
        /// Copies the elements of the <see cref="TProxy"/> collection to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(Array array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array.SetValue(this[i], arrayIndex + i);
        }

        /// <summary>
        /// Creates collecion proxy.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private TProxy CreateProxy(TSource source)
        {
            var result = _createProxyFromSourceDelegate(source);

            if (result == null)
                throw new Exception("Fails to create proxy from source.");

            return result;
        }

        /// <summary>
        /// Creates collecion source.
        /// </summary>
        /// <param name="proxy"></param>
        /// <returns></returns>
        private TSource CreateSource(TProxy proxy)
        {
            var result = _createSourceFromProxyDelegate(proxy);

            if (result == null)
                throw new Exception("Fails to create source from proxy.");

            return result;
        }

        /// <summary>
        /// Gets collecion source.
        /// </summary>
        /// <param name="proxy"></param>
        /// <returns></returns>
        private TSource GetSource(TProxy proxy)
        {
            return _getSourceFromProxyDelegate(proxy);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the values.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<TProxy> GetEnumerator()
        {
            return GetEnumerable().GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the values.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerable<TProxy> GetEnumerable()
        {
            var index = 0;

            foreach (var s in Source)
            {
                while (_proxyCollection.Count <= index)
                    _proxyCollection.Add(null);

                var p = _proxyCollection[index];

                if (p == null || !Equals(GetSource(p), s))
                    _proxyCollection[index] = p = CreateProxy(s);

                yield return p;

                index++;
            }
        }

        object ICollection.SyncRoot => (Source as ICollection)?.SyncRoot ?? Source;
        bool ICollection.IsSynchronized => false;
        bool IList.IsFixedSize => IsReadOnly;
        object IList.this[int index]
        {
            get => this[index];
            set
            {
                Guard.ArgumentIsType<TProxy>(value, nameof(value));
                this[index] = (TProxy)value;
            }
        }

        int IList.IndexOf(object value)
        {
            if (!(value is TProxy proxy))
                return -1;

            return IndexOf(proxy);
        }

        bool IList.Contains(object value)
        {
            return value is TProxy proxy && Contains(proxy);
        }

        int IList.Add(object value)
        {
            Guard.ArgumentIsType<TProxy>(value, nameof(value));
            Add((TProxy)value);
            return Count - 1;
        }

        void IList.Insert(int index, object value)
        {
            Guard.ArgumentIsType<TProxy>(value, nameof(value));
            Insert(index, (TProxy)value);
        }

        void IList.Remove(object value)
        {
            if (value is TProxy proxy)
                Remove(proxy);
        }
    }
}
