/*
 * Supplies extra window identities; a separate internal interface gives a provider a Refresh call.
 */
using System.Collections.Generic;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Providers
{
    public interface IAllarenAppWindowCustomProvider
    {
        IList<AppWindowIdentity> GetIdentities();
    }
    interface IAllarenAppWindowProviderRefreshSupport
    {
        void Refresh();
    }
}
