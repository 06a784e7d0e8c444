/*
 * Creates window providers: one cached per desktop, where only the primary desktop defaults to an
 * empty instance id, and a new one on every module-window request.
 */
using ELMEVEX.App.Windows;
using Zalledor.App.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Zalledor.App.Providers
{
    [Export(typeof(IAppDesktopWindowsProviderFactory))]
    internal class AllarenAppDesktopWindowsProviderFactory : IAppDesktopWindowsProviderFactory
    {
        /// <summary>
        /// Keyed by desktop id, so each desktop's provider, and the event subscriptions its
        /// constructor makes, is built once.
        /// </summary>
        private readonly Dictionary<Guid, AllarenAppWindowsProvider> _cache = new Dictionary<Guid, AllarenAppWindowsProvider>();

        public IAppWindowsProvider CreateWindowsProvider(Guid desktopId)
        {
            if (!_cache.TryGetValue(desktopId, out var provider))
            {
                _cache[desktopId] = provider = new AllarenAppWindowsProvider(desktopId, false, desktopId == AllarenAppDesktopInfo.PrimaryDesktopId);
            }

            return provider;
        }

        public IAppWindowsProvider CreateModulWindowsProvider(Guid moduleWindowId) =>
            new AllarenAppWindowsProvider(moduleWindowId, true, true);
    }
}
