/*
 * A read-only bindable list that fills itself lazily from a data source and can be told to go
 * stale. Every read member first calls CheckForRefresh, which builds a list from the source when
 * none is held. Update drops the list and raises a Reset ListChanged, so bound controls re-read
 * and trigger the rebuild. All mutating, sorting, index and search members throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FenraNix.UI.WinForms.Collections
{
    public class LateUpdateList : IBindingList
    {
        /// <summary>
        /// Null means stale: it starts null and Update sets it so, and the next read fills it.
        /// </summary>
        private IList m_list;
        private object m_dataSource;

        public event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Also true before the first read, since nothing has been built yet.
        /// </summary>
        public bool UpdatePending => m_list == null;

        public int Count
        {
            get
            {
                CheckForRefresh();
                return m_list.Count;
            }
        }
        public object this[int index]
        {
            get
            {
                CheckForRefresh();
                return m_list[index];
            }
        }

        public LateUpdateList(object dataSource)
        {
            m_dataSource = dataSource;
        }


        public bool Contains(object value)
        {
            CheckForRefresh();
            return m_list.Contains(value);
        }

        public int IndexOf(object value)
        {
            CheckForRefresh();
            return m_list.IndexOf(value);
        }

        public IEnumerator GetEnumerator()
        {
            CheckForRefresh();
            return m_list.GetEnumerator();
        }


        private void CheckForRefresh()
        {
            if (m_list is null)
            {
                // An IListSource is checked first, and its GetList result is held as is rather
                // than enumerated. A Func<IEnumerable> is invoked on each rebuild and its items
                // are copied, so a DynamicListSource delegate reruns its provider. A plain
                // IEnumerable is enumerated again. Any other source, null included, gives an empty
                // list.
                if (m_dataSource is IListSource)
                {
                    var l = (IListSource)m_dataSource;
                    m_list = l.GetList();
                }
                else
                {
                    m_list = new List<object>();

                    if (m_dataSource is Func<IEnumerable>)
                    {
                        foreach (var o in ((Func<IEnumerable>)m_dataSource)())
                            m_list.Add(o);
                    }
                    else if (m_dataSource is IEnumerable)
                    {
                        foreach (var o in (IEnumerable)m_dataSource)
                            m_list.Add(o);
                    }
                }
            }
        }

        internal void Update()
        {
            Update(m_dataSource);
        }
        /// <summary>
        /// Swapping the source takes effect lazily: nothing is read here. Only the Reset with index
        /// -1 is raised, and subscribers then pull the new contents.
        /// </summary>
        internal void Update(object dataSource)
        {
            m_list = null;
            m_dataSource = dataSource;

            if (ListChanged != null)
                ListChanged(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        bool IList.IsReadOnly => true;
        bool IList.IsFixedSize => true;

        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        int IList.Add(object value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        void IList.Remove(object value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();

        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => null;
        void ICollection.CopyTo(Array array, int index)
        {
            CheckForRefresh();
            m_list.CopyTo(array, index);
        }

        /// <summary>
        /// True because Update raises Reset; no item-level change events are ever raised.
        /// </summary>
        bool IBindingList.SupportsChangeNotification => true;
        bool IBindingList.AllowNew => false;
        bool IBindingList.AllowEdit => false;
        bool IBindingList.AllowRemove => false;

        object IBindingList.AddNew() => throw new NotSupportedException();
        void IBindingList.AddIndex(PropertyDescriptor property) => throw new NotSupportedException();
        void IBindingList.RemoveIndex(PropertyDescriptor property) => throw new NotSupportedException();

        bool IBindingList.SupportsSorting => false;
        bool IBindingList.IsSorted => false;
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotSupportedException();
        void IBindingList.RemoveSort() => throw new NotSupportedException();
        ListSortDirection IBindingList.SortDirection => throw new NotSupportedException();
        PropertyDescriptor IBindingList.SortProperty => throw new NotSupportedException();

        bool IBindingList.SupportsSearching => false;
        int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotSupportedException();
    }
}
