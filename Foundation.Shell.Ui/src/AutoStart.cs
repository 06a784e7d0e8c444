using System.Diagnostics;
using Microsoft.Win32;

namespace Foundation.Shell.Ui;

/// <summary>
/// Toggles the Windows logon launch entry for the shell via the
/// <c>HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run</c> key.
/// </summary>
/// <remarks>
/// Writing to HKCU does NOT require administrative privileges — the Run key is
/// the canonical per-user autostart location on Windows. The launch arg is always
/// <c>--background</c> so the autostart re-invocation pops to the system tray without
/// opening a window.
/// </remarks>
public static class AutoStart
{
    private const string ValueName = "Foundation.Shell";
    private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

    /// <summary>True when the Run key carries our value name with a non-empty path.</summary>
    public static bool IsEnabled()
    {
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(RunKeyPath, writable: false);
            if (key == null) return false;
            var value = key.GetValue(ValueName) as string;
            // A value of a type other than string, or an empty string, counts as disabled.
            return value != null && !string.IsNullOrEmpty(value);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Writes or removes the Run-key entry. Returns <c>true</c> when the registry was
    /// updated; <c>false</c> if HKCU is unavailable, the executable path cannot be
    /// resolved, or the write fails.
    /// </summary>
    public static bool SetEnabled(bool enabled)
    {
        try
        {
            // CreateSubKey covers a profile where the Run key does not exist yet.
            using var key = Registry.CurrentUser.OpenSubKey(RunKeyPath, writable: true)
                          ?? Registry.CurrentUser.CreateSubKey(RunKeyPath);
            if (key == null) return false;

            if (enabled)
            {
                var exe = ResolveExePath();
                if (string.IsNullOrEmpty(exe)) return false;
                // The executable path is quoted, so paths containing spaces still parse when
                // Windows runs the entry at logon.
                key.SetValue(ValueName, "\"" + exe + "\" --background", RegistryValueKind.String);
            }
            else
            {
                // Disabling an entry that is already absent still returns true.
                if (key.GetValue(ValueName) != null)
                    key.DeleteValue(ValueName, throwOnMissingValue: false);
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    private static string? ResolveExePath()
    {
        // Prefer the main module's file name, falling back to Environment.ProcessPath.
        try
        {
            // MainModule can throw when access is denied; the catch falls back to ProcessPath.
            return Process.GetCurrentProcess().MainModule?.FileName
                   ?? Environment.ProcessPath;
        }
        catch
        {
            return Environment.ProcessPath;
        }
    }
}
