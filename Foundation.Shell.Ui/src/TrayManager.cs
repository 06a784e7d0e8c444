using System.Windows;
using WinForms = System.Windows.Forms;

namespace Foundation.Shell.Ui;

/// <summary>
/// The notification-area icon of tray-host mode: double-click opens a window of the default
/// mode; the menu opens a window of each mode, Settings, the engine log, the tour, or quits.
/// </summary>
public sealed class TrayManager : IDisposable
{
    private readonly WinForms.NotifyIcon _icon;

    public TrayManager(Action newWindow, Action newCommander, Action newExplorer, Action newFinder,
        Action newConsole, Action openSettings, Action showEngineLog, Action openTour, Action quit)
    {
        var menu = new WinForms.ContextMenuStrip();
        menu.Items.Add("New window", null, (_, _) => OnUi(newWindow));
        menu.Items.Add(new WinForms.ToolStripSeparator());
        menu.Items.Add("New Commander window", null, (_, _) => OnUi(newCommander));
        menu.Items.Add("New Explorer window", null, (_, _) => OnUi(newExplorer));
        menu.Items.Add("New Finder window", null, (_, _) => OnUi(newFinder));
        menu.Items.Add("New Console window", null, (_, _) => OnUi(newConsole));
        menu.Items.Add(new WinForms.ToolStripSeparator());
        menu.Items.Add("Settings…", null, (_, _) => OnUi(openSettings));
        menu.Items.Add("Engine log", null, (_, _) => OnUi(showEngineLog));
        menu.Items.Add("Take the tour", null, (_, _) => OnUi(openTour));
        menu.Items.Add(new WinForms.ToolStripSeparator());
        menu.Items.Add("Quit", null, (_, _) => OnUi(quit));

        _icon = new WinForms.NotifyIcon
        {
            Text = "File Shell",
            Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath ?? string.Empty)
                   ?? System.Drawing.SystemIcons.Application,
            ContextMenuStrip = menu,
        };
        _icon.DoubleClick += (_, _) => OnUi(newWindow);
    }

    public void Show() => _icon.Visible = true;

    public void Dispose()
    {
        _icon.Visible = false;
        _icon.ContextMenuStrip?.Dispose();
        _icon.Dispose();
    }

    private static void OnUi(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is null) return;
        dispatcher.BeginInvoke(action);
    }
}
