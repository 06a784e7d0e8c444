/*
 * Makes a windows provider either for a desktop id or for a module window id.
 */
using System;

namespace ELMEVEX.App.Windows
{
    public interface IAppDesktopWindowsProviderFactory
    {
        IAppWindowsProvider CreateWindowsProvider(Guid desktopId);
        IAppWindowsProvider CreateModulWindowsProvider(Guid moduleWindowId);
    }
}
