/*
 * Contracts for getting state stores per desktop or per window, and for windows that show settings
 * or that save, restore and reset their state through streams.
 */
using ELMEVEX.IO;

namespace ELMEVEX.App.Windows
{
    public interface IAppWindowStateStoreProvider
    {
        IStateStore GetDesktopStore(System.Guid desktopId);
        IStateStore GetWindowStore(AppWindowIdentity windowIdentity);
    }

    public interface IAppWindowWithSettings
    {
        void ShowSettings();
    }
    public interface IAppWindowWithState
    {
        void SaveState(System.IO.Stream stream);
        void RestoreState(System.IO.Stream stream);
        void ResetState();
    }
}
