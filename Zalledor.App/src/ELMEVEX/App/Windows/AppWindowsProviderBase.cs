/*
 * Builds window identities from the component manager's exports on demand and caches them in a map
 * keyed by Id. The cache is cleared when the manager reports changes to window definition or
 * window group contracts. Subclasses decide how definitions become identities. Public reads check
 * disposal, take m_locker, and rebuild the cache if it is null. Dispose detaches from the manager
 * and nulls it, after which these methods throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using Zalledor;
using System.ComponentModel.Composition;
using System.Linq;
using ELMEVEX.App.Windows.Toolboxes;
using FenraNix.ComponentModel.Composition;

namespace ELMEVEX.App.Windows
{
    public abstract class AppWindowsProviderBase : IAppWindowsProvider, IDisposable
    {
        private readonly Object m_locker = new object();
        private ExportComponentManager m_componentManager;

        /// <summary>
        /// Passed to GetManyExports. A null constructor argument becomes a one-element array
        /// holding null.
        /// </summary>
        private readonly String[] m_windowContractNames;
        private readonly String[] m_windowGroupContractNames;
        /// <summary>
        /// Null means not built yet, or invalidated by a change. It is rebuilt on the next read.
        /// </summary>
        private IDictionary<Guid, AppWindowIdentity> m_windows;

        #region CreateIdentity()

        /// <summary>
        /// Called by GetOrCreateIdentity when no cached identity has a definition of the requested
        /// type.
        /// </summary>
        protected abstract AppWindowIdentity CreateIdentity(IAppWindowDefinition definition);
        /// <summary>
        /// May return null, which leaves the cache empty until the next invalidation.
        /// </summary>
        protected abstract IEnumerable<AppWindowIdentity> CreateIdentities(IList<ExportComponent<IAppWindowDefinition>> definitions);

        #endregion

        #region CollectionChanged

        public event EventHandler CollectionChanged;

        #endregion

        #region Constructors

        protected AppWindowsProviderBase(ExportComponentManager componentManager)
            : this(componentManager, null, null)
        {
        }
        /// <summary>
        /// The same names are used for both definitions and groups.
        /// </summary>
        protected AppWindowsProviderBase(ExportComponentManager componentManager, String[] contractNames)
            : this(componentManager, contractNames, contractNames)
        {
        }
        protected AppWindowsProviderBase(ExportComponentManager componentManager, String[] windowContractNames, String[] windowGroupContractNames)
        {
                AllarenGuard.ArgumentNotNull(componentManager, "componentManager");

                this.m_componentManager = componentManager;
                this.m_windowContractNames = windowContractNames ?? new string[1];
                this.m_windowGroupContractNames = windowGroupContractNames ?? new string[1];

                // Removed again in Dispose.
                this.m_componentManager.ExportCollectionChanged += this.ComponentManager_ExportCollectionChanged;
        }
        /// <summary>
        /// Runs Dispose so the manager's event no longer references this provider.
        /// </summary>
        ~AppWindowsProviderBase()
        {
            this.Dispose();
        }

        #endregion

        #region GetById()

        public AppWindowIdentity GetById(Guid windowId)
        {
            this.ThrowDispose();

            lock (this.m_locker)
            {
                this.InitializeIfNeeded();
                return this.m_windows.TryGetValueDefault(windowId);
            }
        }

        #endregion

        #region GetWindows()

        public IList<AppWindowIdentity> GetIdentities()
        {
            this.ThrowDispose();

            lock (this.m_locker)
            {
                this.InitializeIfNeeded();
                // ToList copies the values, so callers can enumerate after the lock is released.
                return this.m_windows.Values.ToList();
            }
        }
        public IList<IAppWindowGroup> GetGroups()
        {
            this.ThrowDispose();
            // Groups are not cached. They are fetched from the manager on every call, outside the
            // lock.
            return this.m_componentManager.GetManyExportInstances<IAppWindowGroup>(this.m_windowGroupContractNames).ToList();
        }

        #endregion

        #region GetIdentity()

        /// <summary>
        /// A newly created identity is not added to m_windows. Repeated calls without a matching
        /// cached definition therefore create a new identity each time, though these compare equal
        /// when their Ids match.
        /// </summary>
        public AppWindowIdentity GetOrCreateIdentity<T>() where T : IAppWindowDefinition, new()
        {
            var identity = this.GetIdentities().FirstOrDefault(x => x.Definition is T);
            if (identity != null)
                return identity;

            var definition = new T();
            return this.CreateIdentity(definition);
        }

        #endregion

        #region Helpers

        internal void InitializeIfNeeded()
        {
            // Monitor locks are reentrant, so GetById and GetIdentities can call this while
            // already holding m_locker.
            lock (this.m_locker)
            {
                if (this.m_windows != null)
                    return;

                // Assigned before filling, so later calls return early even if CreateIdentities
                // yields null.
                this.m_windows = new Dictionary<Guid, AppWindowIdentity>();

                var definitions = this.m_componentManager.GetManyExports<IAppWindowDefinition>(this.m_windowContractNames).ToList();
                var identities = this.CreateIdentities(definitions);
                if (identities == null)
                    return;

                foreach (var identity in identities)
                {
                    // When two identities share an Id, the first one wins and later ones are
                    // skipped.
                    if (!this.m_windows.ContainsKey(identity.Id))
                        this.m_windows.Add(identity.Id, identity);
                }

            }
        }

        private void ComponentManager_ExportCollectionChanged(Object sender, ExportCollectionChangedEventArgs e)
        {
            // Changes to any other contract types leave the cache and subscribers untouched.
            if (!e.ChangedContractsTypes.Contains(typeof(IAppWindowGroup)) && !e.ChangedContractsTypes.Contains(typeof(IAppWindowDefinition)))
                return;

            this.OnCollectionChanged();
        }

        protected void OnCollectionChanged()
        {
            // The cache is cleared under the lock, and the event is raised after the lock is
            // released. Handlers that read identities get a rebuilt list.
            lock (this.m_locker)
                this.m_windows = null;

            this.CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Dispose()

        public void Dispose()
        {
            lock (this.m_locker)
            {
                // A second Dispose call finds the manager null and does nothing.
                if (this.m_componentManager != null)
                {
                    try
                    {
                        this.m_componentManager.ExportCollectionChanged -= this.ComponentManager_ExportCollectionChanged;
                    }
                    finally
                    {
                        // Sits in finally so the provider counts as disposed even if unsubscribing
                        // throws.
                        this.m_componentManager = null;
                    }
                }
            }
        }

        private void ThrowDispose()
        {
            if (this.m_componentManager == null)
                throw new ObjectDisposedException(this.GetType().Name);
        }

        #endregion
    }
}
