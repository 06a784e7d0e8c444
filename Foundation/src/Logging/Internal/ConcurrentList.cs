/*
 * A thread-safe list with no duplicates, built on copy-on-write. Every change takes one lock,
 * builds a new array and publishes it with a volatile write, while a dictionary records which
 * items are present. Readers never lock: enumeration, the indexer and Count each read the current
 * array once and work on that snapshot. Contains asks the dictionary rather than the array. Each
 * write copies the whole array, so its cost grows with the list's length.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Foundation.Logging.Internal
{
    public class ConcurrentList<T> : IEnumerable<T>
    {
        // Populated under _writeLock during structural writes. Tracks membership only.
        private readonly ConcurrentDictionary<T, T> _items = new ConcurrentDictionary<T, T>();

        // Volatile-published immutable array. Iteration reads this reference once and walks the snapshot.
        // A published snapshot is never mutated in place — all writes allocate a new array under _writeLock.
        private T[] _snapshot = Array.Empty<T>();

        /// <summary>
        /// This lock serializes all writers so the dictionary and the array change together;
        /// readers never take it.
        /// </summary>
        private readonly object _writeLock = new object();

        public ConcurrentList() { }

        public ConcurrentList(IEnumerable<T> data)
        {
            AddRange(data);
        }

        public void Add(T item)
        {
            lock (_writeLock)
            {
                // A failed TryAdd means the item is already present, so a duplicate leaves the
                // list unchanged; a null key makes the dictionary throw.
                if (_items.TryAdd(item, item))
                {
                    var prev = _snapshot;
                    var next = new T[prev.Length + 1];
                    Array.Copy(prev, next, prev.Length);
                    next[prev.Length] = item;
                    // Until this write, readers still see the old array even though Contains
                    // already reports the item.
                    Volatile.Write(ref _snapshot, next);
                }
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            if (items == null) return;

            lock (_writeLock)
            {
                List<T> added = null;
                // Duplicates within the batch are dropped too, because the second TryAdd of the
                // same item fails. For example, existing [a] plus [b, a, b] gives [a, b] with a
                // single new array.
                foreach (var item in items)
                {
                    if (_items.TryAdd(item, item))
                    {
                        if (added == null) added = new List<T>();
                        added.Add(item);
                    }
                }

                if (added == null) return;

                var prev = _snapshot;
                var next = new T[prev.Length + added.Count];
                Array.Copy(prev, next, prev.Length);
                added.CopyTo(next, prev.Length);
                Volatile.Write(ref _snapshot, next);
            }
        }

        public bool Remove(T item)
        {
            lock (_writeLock)
            {
                // Removal matches by equality, not by position; the array search in the helper
                // uses the same default equality as the dictionary.
                if (_items.TryRemove(item, out _))
                {
                    RemoveFromSnapshotUnderLock(item);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This reads the dictionary without the lock, so during a write it can briefly disagree
        /// with Count and enumeration.
        /// </summary>
        public bool Contains(T item) => _items.ContainsKey(item);

        public void Clear()
        {
            lock (_writeLock)
            {
                _items.Clear();
                Volatile.Write(ref _snapshot, Array.Empty<T>());
            }
        }

        // ----- Enumeration: zero-lock, snapshot-based -----

        public Enumerator GetEnumerator() => new Enumerator(Volatile.Read(ref _snapshot));

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            var snap = Volatile.Read(ref _snapshot);
            return ((IEnumerable<T>)snap).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => Volatile.Read(ref _snapshot).GetEnumerator();

        /// <summary>
        /// The struct enumerator lets foreach on the concrete type walk the captured array without
        /// allocating. Reading Current before the first MoveNext indexes -1 and throws.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            private readonly T[] _array;
            private int _index;

            internal Enumerator(T[] array)
            {
                _array = array;
                _index = -1;
            }

            public T Current => _array[_index];
            object IEnumerator.Current => Current;
            public bool MoveNext()
            {
                int next = _index + 1;
                if (next < _array.Length)
                {
                    _index = next;
                    return true;
                }
                return false;
            }
            public void Reset() { _index = -1; }
            public void Dispose() { }
        }

        public T this[int index]
        {
            get
            {
                var snap = Volatile.Read(ref _snapshot);
                // An index that was valid when the caller checked Count can fail here if a writer
                // shrank the list in between, because each call reads the array afresh.
                if (index < 0 || index >= snap.Length)
                    throw new IndexOutOfRangeException("Index is out of range.");
                return snap[index];
            }
        }

        public int Count => Volatile.Read(ref _snapshot).Length;

        /// <summary>
        /// Sorting reorders a copy and then publishes it, leaving the dictionary untouched because
        /// membership does not change. A comparison that throws leaves the old order in place.
        /// </summary>
        public void Sort()
        {
            lock (_writeLock)
            {
                var clone = CloneSnapshotUnderLock();
                Array.Sort(clone);
                Volatile.Write(ref _snapshot, clone);
            }
        }

        public void Sort(Comparison<T> comparison)
        {
            lock (_writeLock)
            {
                var clone = CloneSnapshotUnderLock();
                Array.Sort(clone, comparison);
                Volatile.Write(ref _snapshot, clone);
            }
        }

        public void Sort(IComparer<T> comparer)
        {
            lock (_writeLock)
            {
                var clone = CloneSnapshotUnderLock();
                Array.Sort(clone, comparer);
                Volatile.Write(ref _snapshot, clone);
            }
        }

        public void Sort(int index, int count, IComparer<T> comparer)
        {
            lock (_writeLock)
            {
                var clone = CloneSnapshotUnderLock();
                // An invalid index/count range makes Array.Sort throw before the publish, so the
                // list keeps its previous order.
                Array.Sort(clone, index, count, comparer);
                Volatile.Write(ref _snapshot, clone);
            }
        }

        /// <summary>
        /// Removes by position. For [a, b, c] and v = 1, a is copied to slot 0 and c moves from
        /// slot 2 to slot 1, giving [a, c].
        /// </summary>
        public void RemoveAt(int v)
        {
            lock (_writeLock)
            {
                var prev = _snapshot;
                if (v < 0 || v >= prev.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(v));
                }

                var item = prev[v];
                var next = new T[prev.Length - 1];
                if (v > 0) Array.Copy(prev, 0, next, 0, v);
                if (v < prev.Length - 1) Array.Copy(prev, v + 1, next, v, prev.Length - v - 1);
                Volatile.Write(ref _snapshot, next);
                // Here the dictionary entry is removed last, the reverse of Add's order, so
                // Contains can still report the item briefly after it has left the array.
                _items.TryRemove(item, out _);
            }
        }

        // ----- Helpers -----

        // Caller must hold _writeLock.
        private T[] CloneSnapshotUnderLock()
        {
            var snap = _snapshot;
            var copy = new T[snap.Length];
            Array.Copy(snap, copy, snap.Length);
            return copy;
        }

        // Caller must hold _writeLock.
        private void RemoveFromSnapshotUnderLock(T item)
        {
            var prev = _snapshot;
            int idx = Array.IndexOf(prev, item);
            if (idx < 0) return;

            var next = new T[prev.Length - 1];
            if (idx > 0) Array.Copy(prev, 0, next, 0, idx);
            if (idx < prev.Length - 1) Array.Copy(prev, idx + 1, next, idx, prev.Length - idx - 1);
            Volatile.Write(ref _snapshot, next);
        }
    }
}
