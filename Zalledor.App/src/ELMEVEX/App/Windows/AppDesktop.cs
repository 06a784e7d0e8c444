/*
 * Contracts for a desktop that hosts app windows, for the windows in it, and for the numbered
 * window kinds. A desktop belongs to a main window, gets its windows from a windows provider and
 * keeps its state in a state store. Each desktop window points back to its desktop and has its own
 * identity, content and store.
 */
using System;
using System.Collections.Generic;
using ELMEVEX.IO;
using ELMEVEX.UI.Desktop.Controls.Panels;

namespace ELMEVEX.App.Windows
{
    public interface AppDesktop
    {
        event EventHandler ActiveWindowChanged;
        event EventHandler Loaded;

        Guid Id { get; }
        bool IsActive { get; }
        bool IsLoaded { get; }
        bool ViewLocked { get; set; }
        DocumentManagerViewType ViewType { get; }
        IAppMainWindow MainWindow { get; }
        IAppWindowsProvider WindowsProvider { get; }

        /// <summary>
        /// Windows and ActiveWindow use the window interface below, whose Desktop property leads
        /// back to this desktop.
        /// </summary>
        IList<AppDesktopWindow> Windows { get; }
        AppDesktopWindow ActiveWindow { get; }

        bool AutoSaveState { get; set; }
        IStateStore StateStore { get; }
        IStateReader DefaultStateReader { get; }


        void Activate();
        /// <summary>
        /// The activate parameter defaults to true, so a caller must pass false to add a window
        /// without activating it.
        /// </summary>
        AppDesktopWindow AddWindow(AppWindowIdentity identity, bool activate = true);
    }
    public interface AppDesktopWindow
    {
        event EventHandler Closed;

        AppDesktop Desktop { get; }
        AppWindowIdentity Identity { get; }
        string Caption { get; set; }
        object Content { get; }
        IStateStore StateStore { get; }

        bool IsClosed { get; }
        bool IsPanel { get; }

        void Activate();
        void Close();
    }
    /// <summary>
    /// The values are fixed, so stored numbers keep their meaning.
    /// </summary>
    public enum AppWindowType
    {
        Document = 0,
        Widget = 1,
        Toolbox = 2,
        FloatingToolbox = 3,
        Group = 4,
        Dialog = 5,
        Static = 6
    }
}
