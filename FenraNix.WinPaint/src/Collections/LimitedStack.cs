/*
 * Keeps a bounded last-in-first-out history in a linked list whose first node is the top. Push
 * adds at the front and Trim drops from the back, so the oldest entries leave first once the limit
 * is passed; lowering Limit trims at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenraNix.Utils;

namespace FenraNix.Collections
{
    /// <summary>
    /// Stack holding at most Limit items (0 means no limit); a push over the limit drops the
    /// oldest item and reports it through LimitExceeded.
    /// </summary>
    internal class LimitedStack<T> : IEnumerable<T>
    {
        private readonly LinkedList<T> m_items = new LinkedList<T>();
        private int m_limit;

        public event EventHandler<EventArgs<T>> LimitExceeded;

        public int Count => m_items.Count;
        public int Limit
        {
            get => m_limit;
            set
            {
                m_limit = value;
                Trim();
            }
        }

        public LimitedStack(int limit)
        {
            m_limit = limit;
        }

        public void Push(T item)
        {
            m_items.AddFirst(item);
            Trim();
        }
        public T Pop()
        {
            if (m_items.Count == 0)
                throw new InvalidOperationException("Stack is empty.");

            var item = m_items.First.Value;
            m_items.RemoveFirst();
            return item;
        }
        public void Clear()
        {
            m_items.Clear();
        }
        /// <summary>
        /// Returns how many items were removed.
        /// </summary>
        public int Remove(Func<T, bool> predicate)
        {
            var count = 0;
            for (var node = m_items.First; node != null;)
            {
                // Next is read before any removal, because a removed node no longer links to the
                // rest of the list.
                var next = node.Next;
                if (predicate(node.Value))
                {
                    m_items.Remove(node);
                    count++;
                }
                node = next;
            }
            return count;
        }

        private void Trim()
        {
            // Each dropped item raises LimitExceeded on its own; with limit 3 holding D,C,B after
            // pushes B,C,D, pushing E gives E,D,C,B, then B is removed and reported.
            while (m_limit > 0 && m_items.Count > m_limit)
            {
                var item = m_items.Last.Value;
                m_items.RemoveLast();
                LimitExceeded?.Invoke(this, new EventArgs<T>(item));
            }
        }

        /// <summary>
        /// Enumerates from top to bottom, newest item first.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
