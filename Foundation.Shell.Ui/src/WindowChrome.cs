using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Foundation.Shell.Ui;

public static class WindowChrome
{
    private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
    private const int DWMWA_USE_IMMERSIVE_DARK_MODE_LEGACY = 19;
    private const int DWMWA_WINDOW_CORNER_PREFERENCE = 33;

    private const int DWMWCP_DEFAULT = 0;
    private const int DWMWCP_DONOTROUND = 1;
    private const int DWMWCP_ROUND = 2;
    private const int DWMWCP_ROUNDSMALL = 3;

    /// <summary>
    /// Dark is the default until SetDarkMode is called.
    /// </summary>
    private static bool _useDark = true;
    private static bool _initialized;

    [DllImport("dwmapi.dll")]
    private static extern int DwmSetWindowAttribute(nint hwnd, int attribute, ref int value, int size);

    /// <summary>
    /// Install a process-wide WPF window-loaded handler that auto-applies the current
    /// dark-mode state to every newly-loaded Window. Call `SetDarkMode` afterwards to
    /// flip the title-bar colour app-wide; the handler will re-apply on next load.
    /// </summary>
    public static void Initialize()
    {
        // Guards against registering the class handler twice, which would apply the attribute
        // twice per load.
        if (_initialized) return;
        _initialized = true;
        // A class handler on Window.Loaded reaches every Window, including ones created later,
        // with no per-window wiring.
        EventManager.RegisterClassHandler(
            typeof(Window),
            FrameworkElement.LoadedEvent,
            new RoutedEventHandler(OnAnyWindowLoaded));
    }

    /// <summary>
    /// Toggle the Windows 10/11 immersive dark-mode title bar on every open Window. Passing
    /// `true` applies <c>DWMWA_USE_IMMERSIVE_DARK_MODE = 1</c> (dark title bar); `false`
    /// clears it (light title bar). The change persists for the process and auto-applies
    /// to any new Window via the WPF loaded handler installed by <see cref="Initialize"/>.
    ///
    /// Falls back silently where the attribute isn't implemented — the title bar just
    /// stays whatever colour Windows picked.
    /// </summary>
    public static void SetDarkMode(bool dark)
    {
        _useDark = dark;
        var app = Application.Current;
        // No Application, as in some tests or before startup, means no open windows; _useDark is
        // still stored for later.
        if (app is null) return;
        foreach (Window w in app.Windows)
        {
            ApplyToWindow(w, dark);
        }
    }

    private static void OnAnyWindowLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is Window w) ApplyToWindow(w, _useDark);
    }

    /// <summary>
    /// Toggle the Windows 11 rounded-corner preference on a window. Silently no-ops on
    /// builds where the attribute isn't implemented. Pass `true` for modern rounded
    /// corners, `false` for sharp 90° corners.
    /// </summary>
    public static void SetRoundedCorners(Window window, bool rounded)
    {
        if (window is null) return;
        nint hwnd;
        try
        {
            hwnd = new WindowInteropHelper(window).Handle;
        }
        catch
        {
            return; // window not yet realized
        }
        // A zero handle means no native window yet; DWM calls need a real HWND.
        if (hwnd == nint.Zero) return;

        // Example: rounded true sends 2, false sends 1; the default and small-round values are not
        // used here.
        int preference = rounded ? DWMWCP_ROUND : DWMWCP_DONOTROUND;
        try
        {
            DwmSetWindowAttribute(
                hwnd,
                DWMWA_WINDOW_CORNER_PREFERENCE,
                ref preference,
                sizeof(int));
        }
        catch
        {
            // Attribute not implemented on this build; corners stay as they are.
        }
    }

    private static void ApplyToWindow(Window window, bool dark)
    {
        if (window is null) return;
        nint hwnd;
        try
        {
            hwnd = new WindowInteropHelper(window).Handle;
        }
        catch
        {
            // Window not yet realized; the Loaded handler re-applies once it is.
            return;
        }
        if (hwnd == nint.Zero) return;

        // DWM takes a 4-byte BOOL: 1 is dark, 0 is light.
        int value = dark ? 1 : 0;
        // Try the current attribute first, fall back to the legacy attribute id
        // if Dwm rejects the modern one.
        try
        {
            int hr = DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref value, sizeof(int));
            // A nonzero HRESULT means the attribute id 20 was rejected, so 19 is tried; the second
            // result is not checked.
            if (hr != 0)
            {
                DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE_LEGACY, ref value, sizeof(int));
            }
        }
        catch
        {
            // Attribute not implemented, ignore.
        }
    }
}
