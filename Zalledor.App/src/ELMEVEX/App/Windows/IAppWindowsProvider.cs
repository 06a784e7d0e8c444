/*
 * Lists window identities and groups and has a CollectionChanged event. GetOrCreateIdentity needs
 * a definition type with a parameterless constructor.
 */
using System;
using System.Collections.Generic;

namespace ELMEVEX.App.Windows
{
    public interface IAppWindowsProvider
    {
        event EventHandler CollectionChanged;

        AppWindowIdentity GetById(Guid windowId);
        IList<AppWindowIdentity> GetIdentities();

        IList<IAppWindowGroup> GetGroups();

        AppWindowIdentity GetOrCreateIdentity<T>() where T : IAppWindowDefinition, new();
    }
}
