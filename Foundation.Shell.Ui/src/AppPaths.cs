using System.IO;

namespace Foundation.Shell.Ui;

/// <summary>
/// Centralised disk paths used by the shell UI process. Logs live under the shared
/// <c>%LOCALAPPDATA%\Foundation.Shell\Log\</c> tree.
/// </summary>
internal static class AppPaths
{
    /// <summary>
    /// The single shared root for shell-side runtime state.
    /// </summary>
    public static string LocalAppDataRoot
    {
        // Recomputed on every access; nothing is cached.
        get
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Foundation.Shell");
        }
    }

    /// <summary>
    /// Directory where the UI process writes its log file.
    /// </summary>
    public static string LogDirectory => Path.Combine(LocalAppDataRoot, "Log");

    /// <summary>
    /// Ensures <see cref="LogDirectory"/> exists. Safe to call repeatedly; a no-op when the
    /// directory already exists.
    /// </summary>
    public static string EnsureLogDirectory()
    {
        // Failures are swallowed, so the returned path may not exist.
        try { Directory.CreateDirectory(LogDirectory); }
        catch { }
        return LogDirectory;
    }
}
