/*
 * Exposes a list built from a model as a WinForms list source that is rebuilt only when chosen
 * model values change. The constructor hands GetListContent to a LateUpdateList, which calls it on
 * its first read after each reset. Each call snapshots the refresh values and subscribes to the
 * model once. On any PropertyChanged, the snapshot is compared with the current values, and a
 * differing one makes the list reset and raise ListChanged. Dispose unsubscribes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Collections
{
    public class DynamicListSource<T> : IListSource, IDisposable where T : INotifyPropertyChanged
    {
        public bool ContainsListCollection => false;

        private bool m_bindToModel;
        /// <summary>
        /// One value per refresh selector, taken at the last rebuild; null until the list is first
        /// read.
        /// </summary>
        private object[] m_cache;
        private readonly T m_model;
        private readonly Func<T, IEnumerable> m_listProvider;
        private readonly Func<T, object>[] m_listRefreshProperties;
        private readonly LateUpdateList m_list;

        public DynamicListSource(T model, Func<T, IEnumerable> listProvider, Func<T, object>[] listRefreshProperties)
        {
            Guard.ArgumentNotNull(model, nameof(model));
            Guard.ArgumentNotNull(listProvider, nameof(listProvider));
            Guard.ArgumentNotNullOrEmptyWithNotNullItems(listRefreshProperties, nameof(listRefreshProperties));

            m_model = model;
            m_listProvider = listProvider;
            m_listRefreshProperties = listRefreshProperties;
            m_list = new LateUpdateList(new Func<IEnumerable>(GetListContent));
        }


        public IList GetList()
        {
            return m_list;
        }

        private IEnumerable GetListContent()
        {
            if (m_cache == null)
                m_cache = new object[m_listRefreshProperties.Length];

            for (var i = 0; i < m_listRefreshProperties.Length; i++)
                m_cache[i] = m_listRefreshProperties[i](m_model);

            if (!m_bindToModel)
            {
                m_model.PropertyChanged += Model_PropertyChanged;
                m_bindToModel = true;
            }

            return m_listProvider(m_model);
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While a reset is pending, the next read re-snapshots anyway, so further changes are
            // ignored. Example: with a Filter selector cached as "a", a change to "b" resets once;
            // later changes wait until the next read caches "b".
            if (m_list.UpdatePending || m_cache == null)
                return;

            for (var i = 0; i < m_listRefreshProperties.Length; i++)
            {
                if (!Equals(m_cache[i], m_listRefreshProperties[i](m_model)))
                {
                    m_list.Update();
                    break;
                }
            }
        }

        public void Dispose()
        {
            if (m_bindToModel)
            {
                m_model.PropertyChanged -= Model_PropertyChanged;
                m_bindToModel = false;
            }
        }
    }
}
