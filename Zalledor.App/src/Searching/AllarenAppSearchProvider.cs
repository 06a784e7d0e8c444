/*
 * Gathers search groups exported by the application's component manager under the given contract
 * names, both as ISearchGroup and as related contract types. It drops unavailable
 * IAllarenSearchGroup entries and sorts the rest by priority. The result is cached under a lock
 * and cleared when the manager reports a change to any of those types, so the next GetSearchGroups
 * call rebuilds it. Dispose unsubscribes and nulls the manager, after which GetSearchGroups
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Searching;
using FenraNix.ComponentModel.Composition;

namespace Zalledor.App.Searching
{
    internal class AllarenAppSearchProvider : IDisposable
    {
        private readonly object m_locker = new object();

        private ExportComponentManager m_componentManager;
        private readonly string[] m_contractNames;
        private List<ISearchGroup> m_searchGroups;

        public AllarenAppSearchProvider(string[] contractNames = null)
        {
            m_componentManager = ApplicationComponentManager.Manager;
            // A null or empty array becomes a single null contract name. Otherwise the array is
            // copied, so later edits by the caller don't change lookups.
            m_contractNames = contractNames == null || contractNames.Length == 0 ? new string[] { null } : contractNames.ToArray();

            m_componentManager.ExportCollectionChanged += ComponentManager_ExportCollectionChanged;
        }

        ~AllarenAppSearchProvider()
        {
            Dispose();
        }

        public virtual IList<ISearchGroup> GetSearchGroups()
        {
            lock (m_locker)
            {
                ThrowDispose();

                // Groups that aren't IAllarenSearchGroup get priority float.MaxValue, so they sort
                // after every prioritized group.
                if (m_searchGroups == null)
                    m_searchGroups = GetSearchGroupsCore()
                        .Where(x => !(x is IAllarenSearchGroup) || ((IAllarenSearchGroup)x).Available)
                        .OrderBy(x => (x as IAllarenSearchGroup)?.Priority ?? float.MaxValue)
                        .ToList();

                return m_searchGroups.AsReadOnly();
            }
        }
        protected virtual List<ISearchGroup> GetSearchGroupsCore()
        {
            var result = new List<ISearchGroup>();

            // Export
            result.AddRange(m_componentManager.GetManyExports<ISearchGroup>(m_contractNames).Select(x => x.Instance));

            // Related
            foreach (var contract in GetRelatedContracts())
                if (typeof(ISearchGroup).IsAssignableFrom(contract))
                    result.AddRange(m_componentManager.GetManyExports(m_contractNames, contract).Select(x => (ISearchGroup)x.Instance));

            return result;
        }

        protected virtual IEnumerable<Type> GetRelatedContracts()
        {
            yield return typeof(IAllarenSearchGroup);
        }

        private void ComponentManager_ExportCollectionChanged(object sender, ExportCollectionChangedEventArgs e)
        {
            lock (m_locker)
                if (e.ChangedContractsTypes.Contains(typeof(ISearchGroup)) || GetRelatedContracts().Any(x => e.ChangedContractsTypes.Contains(x)))
                    m_searchGroups = null;
        }

        public void Dispose()
        {
            lock (m_locker)
                if (m_componentManager != null)
                    try
                    {
                        m_componentManager.ExportCollectionChanged -= ComponentManager_ExportCollectionChanged;
                    }
                    finally
                    {
                        // This runs in finally, so the provider counts as disposed even if
                        // unsubscribing throws; a later Dispose call, such as from the finalizer,
                        // then does nothing.
                        m_componentManager = null;
                    }
        }
        private void ThrowDispose()
        {
            if (m_componentManager == null)
                throw new ObjectDisposedException(GetType().Name);
        }
    }
}
