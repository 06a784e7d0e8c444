/*
 * Wraps user32 and kernel32 calls for WinForms. They find the focused control, switch a control's
 * repainting off and on with WM_SETREDRAW, bring a window to the front, count the process's GDI
 * and USER handles, and turn a system error code into its text. The focus lookup and the handle
 * counts catch a missing library or entry point and fall back: to the nested ActiveControl of the
 * active form, or to zero. Suspend and Resume need a created handle, while SuspendWithCreate first
 * creates the handle and suspends once HandleCreated fires.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Utils
{
  internal static class Win32Native
  {
    /// <summary>
    /// With wParam false the window stops repainting; with true it paints again.
    /// </summary>
    private const int WM_SETREDRAW = 11;
    public const int SW_RESTORE = 9;
    public const int SW_SHOWNORMAL = 1;

    /// <summary>
    /// Creates a temporary file name in a specific directory.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false)]
    private static extern uint GetTempFileName(string tmpPath, string prefix, uint uniqueIdOrZero, [Out] StringBuilder tmpFileName);

    /// <summary>
    /// Returns the number of characters written, or zero when the system has no text for the code.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, BestFitMapping = true)]
    private static extern int FormatMessage(int dwFlags, IntPtr lpSource, int dwMessageId, int dwLanguageId, [Out] StringBuilder lpBuffer, int nSize, IntPtr va_list_arguments);
    /// <summary>
    /// uiFlags 0 counts GDI objects and 1 counts USER objects, as the two public wrappers pass
    /// them.
    /// </summary>
    [DllImport("User32", EntryPoint = "GetGuiResources")]
    private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

    [DllImport("user32.dll")]
    private static extern IntPtr GetFocus();

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool ShowWindowAsync(IntPtr windowHandle, Int32 nCmdShow);
    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

    public static Control GetFocusedControl()
    {
      IntPtr hWnd;
      try
      {
        hWnd = GetFocus();
      }
      catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
      {
        // No user32 (Mono): the focused control of the active form (of the form holding the
        // focus where no window manager made it active).
        Control c = Form.ActiveForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.ContainsFocus);
        while (c is ContainerControl cc && cc.ActiveControl != null)
          c = cc.ActiveControl;
        return c;
      }
      // Control.FromHandle returns null when the focused window is not a control of this
      // application.
      return hWnd != IntPtr.Zero ? Control.FromHandle(hWnd) : null;
    }
    public static Control GetFocusedControl(Control control)
    {
      var c = GetFocusedControl();
      // Control.Contains is true only for child controls, so a focus on the control itself gives
      // null.
      return c != null && control.Contains(c) ? c : null;
    }

    public static void SuspendWithCreate(Control control, Action onCreated = null)
    {
      if (control.IsHandleCreated)
      {
        Suspend(control);
        onCreated?.Invoke();
      }
      else
      {
        // The handler is attached before CreateControl because the handle can be made inside that
        // call. It removes itself so that a later re-creation of the handle does not suspend
        // again.
        control.HandleCreated += new EventHandler(handle_created);
        control.CreateControl();

        void handle_created(object s, EventArgs e)
        {
          var c = (Control)s;
          c.HandleCreated -= new EventHandler(handle_created);
          Suspend(c);
          onCreated?.Invoke();
        }
      }
    }
    public static void Suspend(Control control)
    {
      ThrowIfHandleIsNotCreated(control);
      // Redraw stays off until Resume; nothing changed in between appears on screen.
      SendMessage(control.Handle, WM_SETREDRAW, false, 0);
    }
    public static void Resume(Control control, bool invalidate = true)
    {
      ThrowIfHandleIsNotCreated(control);
      SendMessage(control.Handle, WM_SETREDRAW, true, 0);
      // Refresh repaints at once what was changed while drawing was off.
      if (invalidate)
        control.Refresh();
    }

    public static bool BringToForeground(IntPtr hWnd)
    {
      if (hWnd == IntPtr.Zero)
        return false;

      try
      {
        // SW_RESTORE brings back a minimized window, then SW_SHOWNORMAL shows it normally. Both
        // calls return without waiting for the window's thread, and only SetForegroundWindow's
        // result is returned.
        ShowWindowAsync(hWnd, SW_RESTORE);
        ShowWindowAsync(hWnd, SW_SHOWNORMAL);
        return SetForegroundWindow(hWnd);
      }
      catch
      {
        // Any failure, including a missing user32, is reported as false.
        return false;
      }
    }

    public static int GetGuiResourcesGdiCount()
    {
      return GetGuiResourcesCount(0);
    }
    public static int GetGuiResourcesUserCount()
    {
      return GetGuiResourcesCount(1);
    }
    private static int GetGuiResourcesCount(int flags)
    {
      try
      {
        return GetGuiResources(Process.GetCurrentProcess().Handle, flags);
      }
      catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
      {
        // No user32 (Mono): no count.
        return 0;
      }
    }

    public static string GetMessage(int errorCode)
    {
      var sb = new StringBuilder(512);
      // Inserts are ignored, so placeholders in the text stay as written; language 0 lets the
      // system choose the language.
      int result = FormatMessage(NativeConstants.FORMAT_MESSAGE_IGNORE_INSERTS | NativeConstants.FORMAT_MESSAGE_FROM_SYSTEM | NativeConstants.FORMAT_MESSAGE_ARGUMENT_ARRAY, IntPtr.Zero, errorCode, 0, sb, sb.Capacity, IntPtr.Zero);
      return result != 0
        ? sb.ToString()
        : $"Unknown error code: {errorCode}.";
    }

    private static void ThrowIfHandleIsNotCreated(Control control)
    {
      // Required because SendMessage needs a real window, and reading Handle would otherwise
      // create one.
      if (!control.IsHandleCreated)
        throw new ArgumentException("Control handle has not been created.", nameof(control));
    }
  }
}
