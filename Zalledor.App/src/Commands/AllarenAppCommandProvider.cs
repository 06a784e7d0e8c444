/*
 * Builds the command list from component exports and caches it, while group instances are fetched
 * anew on every call. The first GetCommands, or an explicit InitializeIfNeeded, creates one
 * AllarenAppCommandInfo per exported AllarenAppCommand and keys it by Id. The provider listens to
 * the component manager's export-change event only while someone subscribes to CollectionChanged.
 * When commands or groups change, it drops the cache and raises CollectionChanged, and the next
 * GetCommands rebuilds the list. One lock guards the cache and the handler list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.App.Core;
using FenraNix.ComponentModel.Composition;

namespace Zalledor.App.Commands
{
    class AllarenAppCommandProvider
    {
        #region Fields

        private readonly object _locker = new object();

        private readonly string[] _commandContractNames;
        private readonly string[] _commandGroupContractNames;

        private IDictionary<Guid, AllarenAppCommandInfo> m_commands;
        #endregion


        #region Constructor

        public AllarenAppCommandProvider(string[] commandContractNames, string[] commandGroupContractNames = null)
        {
            // A null array becomes an array holding one null contract name, so each lookup still
            // runs once with a null name instead of with no names at all.
            _commandContractNames = commandContractNames ?? new string[] { null };
            _commandGroupContractNames = commandGroupContractNames ?? new string[] { null };
        }
        #endregion


        #region Events

        private EventHandler _collectionChanged;
        public event EventHandler CollectionChanged
        {
            add
            {
                lock (_locker)
                {
                    _collectionChanged += value;

                    if (_collectionChanged != null)
                    {
                        // Removing before adding keeps exactly one subscription to the static
                        // event, however many handlers are added.
                        ApplicationComponentManager.ExportCollectionChanged -= ComponentManager_ExportCollectionChanged;
                        ApplicationComponentManager.ExportCollectionChanged += ComponentManager_ExportCollectionChanged;
                    }
                }
            }
            remove
            {
                lock (_locker)
                {
                    _collectionChanged -= value;

                    // Unsubscribing from the static event when the last handler leaves stops that
                    // event from keeping this provider reachable.
                    if (_collectionChanged == null)
                        ApplicationComponentManager.ExportCollectionChanged -= ComponentManager_ExportCollectionChanged;
                }
            }
        }
        #endregion


        #region Provider

        public IList<AllarenAppCommandInfo> GetCommands()
        {
            lock (_locker)
            {
                InitializeIfNeeded();
                // Returns a copy of the values, so callers can enumerate it while a change
                // notification clears the cache.
                return m_commands.Values.ToList();
            }
        }
        public IList<IAllarenAppCommandGroup> GetGroups()
        {
            return ApplicationComponentManager.Manager.GetManyExportInstances<IAllarenAppCommandGroup>(_commandGroupContractNames).ToList();
        }
        #endregion


        #region Helpers

        internal void InitializeIfNeeded()
        {
            lock (_locker)
            {
                if (m_commands != null)
                    return;

                m_commands = new Dictionary<Guid, AllarenAppCommandInfo>();

                // If two exports produce the same Id, the later one overwrites the earlier one.
                foreach (var x in ApplicationComponentManager.Manager.GetManyExports<AllarenAppCommand>(_commandContractNames).ToList())
                {
                    var cmd = new AllarenAppCommandInfo(x.CreateInstance(), x.Location);
                    m_commands[cmd.Id] = cmd;
                }
            }
        }
        #endregion


        #region Event handlers

        private void ComponentManager_ExportCollectionChanged(object sender, ExportCollectionChangedEventArgs e)
        {
            lock (_locker)
            {
                // Changes to group exports also clear the command cache, even though groups
                // themselves are never cached; changes to any other contract are ignored.
                if (e.ChangedContractsTypes.Contains(typeof(IAllarenAppCommandGroup)) || e.ChangedContractsTypes.Contains(typeof(AllarenAppCommand)))
                    m_commands = null;
                else
                    return;
            }

            // Raised after the lock is released, so handlers do not run while holding it.
            _collectionChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
