using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Components;
using FenraNix.Utils;
using FenraNix.UI.WinForms.Utils;
using System.Collections.Specialized;

namespace FenraNix.UI.WinForms.Collections
{
    /// <summary>
    /// Adapts an IList that raises collection change notifications to IBindingList, so Windows
    /// Forms binding can edit it and follow its changes.
    /// </summary>
    public class ObservableCollectionToBindingListProxy : IBindingList, ICancelAddNew, ITypedList
    {
        private readonly IList m_container;
        private ListChangedEventHandler m_listChanged;
        // Items AddNew added that are not yet in the container: the last rows of the list.
        private readonly List<object> m_newItems = new List<object>();
        private object[] m_newItemValues;
        private bool m_newItemCancelled;

        /// <summary>
        /// The container is subscribed only while at least one handler is attached, so an unbound
        /// proxy holds no handler on the container.
        /// </summary>
        public event ListChangedEventHandler ListChanged
        {
            add
            {
                var isEmpty = m_listChanged == null;
                m_listChanged += value;

                // Checking emptiness before combining makes only the first handler subscribe, so
                // duplicate subscriptions never occur.
                if (m_listChanged != null && isEmpty)
                {
                    if (m_container is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)m_container).CollectionChanged += Container_CollectionChanged;
                }
            }

            remove
            {
                var isEmpty = m_listChanged == null;
                m_listChanged -= value;

                // Likewise only removal of the last handler unsubscribes; removing a handler that
                // was never added changes nothing.
                if (m_listChanged == null && !isEmpty)
                {
                    if (m_container is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)m_container).CollectionChanged -= Container_CollectionChanged;
                }
            }
        }

        #region Properties

        public IList Real => m_container;

        public int Count => m_container.Count + m_newItems.Count;
        public bool IsReadOnly => m_container.IsReadOnly;
        /// <summary>
        /// New items need an instantiable type: value types always, reference types only when
        /// concrete with a parameterless constructor, matching AddNew.
        /// </summary>
        public bool AllowNew
        {
            get
            {
                if (IsReadOnly)
                    return false;

                var itemType = CollectionHelper.GetItemType(m_container);
                return itemType.IsValueType || !itemType.IsAbstract && !itemType.IsInterface && TypeUtils.HasDefaultConstructor(itemType);
            }
        }
        public bool AllowEdit => !IsReadOnly;
        public bool AllowRemove => !IsReadOnly;

        public object this[int index]
        {
            get => index < m_container.Count ? m_container[index] : m_newItems[index - m_container.Count];
            set => m_container[index] = value;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors cast to IList, so the container must also implement IList or
        /// construction throws.
        /// </summary>
        public ObservableCollectionToBindingListProxy(ICustomItemTypeDescriptorProvider container)
        {
            Guard.ArgumentNotNull(container, nameof(container));
            m_container = (IList)container;
        }
        public ObservableCollectionToBindingListProxy(INotifyCollectionChanged container)
        {
            Guard.ArgumentNotNull(container, nameof(container));
            m_container = (IList)container;
        }

        #endregion

        #region IList

        public int IndexOf(object value)
        {
            var index = m_newItems.FindIndex(x => ReferenceEquals(x, value));
            return index >= 0 ? m_container.Count + index : m_container.IndexOf(value);
        }
        public bool Contains(object value) => IndexOf(value) >= 0;
        public void CopyTo(Array array, int index) => m_container.CopyTo(array, index);

        public int Add(object value) => m_container.Add(value);
        public void Insert(int index, object value) => m_container.Insert(index, value);
        public void Remove(object value) => m_container.Remove(value);
        public void RemoveAt(int index) => m_container.RemoveAt(index);
        public void Clear() => m_container.Clear();
        #endregion

        #region IEnumerable<>

        public IEnumerator GetEnumerator()
        {
            return m_container.Cast<object>().Concat(m_newItems).GetEnumerator();
        }

        #endregion

        #region Events

        /// <summary>
        /// Translates collection actions to list change types; unknown actions become a Reset so
        /// bound controls re-read everything.
        /// </summary>
        private void Container_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A new item put into the container keeps the row it has.
            if (e.Action == NotifyCollectionChangedAction.Add && m_newItems.Any(x => ReferenceEquals(x, e.NewItems[0])))
                return;

            ListChangedEventArgs l;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    l = new ListChangedEventArgs(ListChangedType.ItemAdded, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    l = new ListChangedEventArgs(ListChangedType.ItemDeleted, e.OldStartingIndex);
                    break;
                // A replace is reported as a change at the new index, so a multi-item replace
                // marks only its first item.
                case NotifyCollectionChangedAction.Replace:
                    l = new ListChangedEventArgs(ListChangedType.ItemChanged, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // ListChangedEventArgs takes the new index first, then the old.
                    l = new ListChangedEventArgs(ListChangedType.ItemMoved, e.NewStartingIndex, e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                default:
                    l = new ListChangedEventArgs(ListChangedType.Reset, -1);
                    break;
            }

            // Invoked without a null check; this relies on the handler being subscribed only while
            // listeners exist.
            m_listChanged(this, l);
        }

        #endregion

        #region ITypedList

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            return m_container.ToString();
        }

        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Item properties come from the container's descriptors so columns match its item
            // type.
            return CollectionDescriptorHelper.GetItemProperties(m_container, true);
        }

        #endregion

        #region ICancelAddNew

        /// <summary>
        /// A new item is a row of the list but goes into the container only once it holds what
        /// was put in it, so a row left as it was added never reaches the container. A grid that
        /// enters its new row again gets the same item, unless the row was cancelled: Mono's grid
        /// then wants a row more, so it gets another one.
        /// </summary>
        public object AddNew()
        {
            var last = m_newItems.LastOrDefault();
            if (last != null && !m_newItemCancelled && IsAsAdded(last))
                return last;

            EndNew();
            var o = Activator.CreateInstance(CollectionHelper.GetItemType(m_container));
            m_newItemValues = GetValues(o);
            m_newItems.Add(o);
            m_newItemCancelled = false;
            m_listChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemAdded, Count - 1));
            return o;
        }

        /// <summary>
        /// Only the last new item left as it was added is cancelled (Mono's grid also cancels the
        /// row it has just ended).
        /// </summary>
        void ICancelAddNew.CancelNew(int itemIndex)
        {
            if (itemIndex == Count - 1 && itemIndex >= m_container.Count && IsAsAdded(this[itemIndex]))
                m_newItemCancelled = true;
        }
        /// <summary>
        /// An index of any other item than a new one commits nothing; new items given values go
        /// into the container. Once the grid leaves the last one, the rows before it left as they
        /// were added are taken back when the grid is done (a row removed while Mono's grid moves
        /// makes it enter its new row again).
        /// </summary>
        void ICancelAddNew.EndNew(int itemIndex)
        {
            if (itemIndex < m_container.Count || itemIndex >= Count)
                return;

            if (itemIndex == Count - 1)
                foreach (var item in m_newItems.Take(m_newItems.Count - 1).Where(IsAsAdded).ToList())
                    UIManager.Post(() =>
                    {
                        var index = IndexOf(item);
                        if (m_newItems.Remove(item))
                            m_listChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
                    });
            EndNew();
        }
        private void EndNew()
        {
            foreach (var item in m_newItems.Where(x => !IsAsAdded(x)).ToList())
            {
                m_container.Add(item);
                m_newItems.Remove(item);
            }
        }
        private bool IsAsAdded(object item) => GetValues(item).SequenceEqual(m_newItemValues);
        private object[] GetValues(object item) => ((ITypedList)this).GetItemProperties(null).Cast<PropertyDescriptor>().Select(x => x.GetValue(item)).ToArray();

        #endregion

        #region Not supported

        // Control.CanUseFormattingEnabled()
        bool IList.IsFixedSize => m_container.IsFixedSize;
        bool ICollection.IsSynchronized => m_container.IsSynchronized;
        object ICollection.SyncRoot => m_container.SyncRoot;

        // DataSourceUpdater target must implement the INotifyPropertyChanged or IBindingList interface if UpdateBehavior is set to OnPropertyChanged
        bool IBindingList.SupportsChangeNotification => true;
        void IBindingList.AddIndex(PropertyDescriptor property) => throw new NotSupportedException();
        void IBindingList.RemoveIndex(PropertyDescriptor property) => throw new NotSupportedException();

        // Control.CanUseFormattingEnabled()
        bool IBindingList.SupportsSorting => false;
        bool IBindingList.IsSorted => false;
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotSupportedException();
        void IBindingList.RemoveSort() => throw new NotSupportedException();
        ListSortDirection IBindingList.SortDirection => throw new NotSupportedException();
        PropertyDescriptor IBindingList.SortProperty => throw new NotSupportedException();

        // Control.CanUseFormattingEnabled()
        bool IBindingList.SupportsSearching => false;
        int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotSupportedException();

        #endregion
    }
}
