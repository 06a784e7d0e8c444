/*
 * Contract for the application's main window. It holds the ribbon, a list of desktops with one of
 * them active, settings, the window state storage, and the factory that makes each desktop's
 * windows provider. Closing carries CancelEventArgs, so handlers can cancel a close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FenraNix.UI.Controls.Ribbons;
using ELMEVEX.Settings;
using ELMEVEX.UI.Desktop;

namespace ELMEVEX.App.Windows
{
    public interface IAppMainWindow
    {
        event EventHandler ActiveDesktopChanged;
        event EventHandler<CancelEventArgs> Closing;
        event EventHandler Closed;

        IntPtr Handle { get; }

        IRibbonControl Ribbon { get; }
        object AppMenuIcon { get; set; }

        IList<AppDesktop> Desktops { get; }
        AppDesktop ActiveDesktop { get; }

        SettingsContext SettingsContext { get; }

        IAppWindowStateStoreProvider WindowStateStoreProvider { get; }
        IAppDesktopWindowsProviderFactory WindowsProviderFactory { get; }

        IList<WindowService> Services { get; }
        object Target { get; }
        object Icon { get; set; }

        void Show();
        void Close();

        void Dispose();
        object TryInvoke(Delegate method);

        void ShowApplicationButtonContent(object content);
        void HideApplicationButtonContent();

        /// <summary>
        /// Unlike the two Add methods, this one takes a flag that chooses a widget desktop.
        /// </summary>
        AppDesktop SwitchToSingleDesktop(Guid id, bool widget);
        AppDesktop AddWidgetDesktop(Guid id);
        AppDesktop AddDesktop(Guid id);
    }
}
