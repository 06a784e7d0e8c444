using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Foundation.Shell.Ui;

/// <summary>Outcome of <see cref="LinkCreationService.Create"/>.</summary>
public sealed record LinkCreationResult(bool Success, string? ErrorMessage);

/// <summary>Creates symbolic links, directory junctions and hard links.</summary>
public static class LinkCreationService
{
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool CreateHardLink(string lpFileName, string lpExistingFileName, IntPtr lpSecurityAttributes);

    /// <summary>Creates <paramref name="linkPath"/> pointing at <paramref name="target"/>.</summary>
    public static LinkCreationResult Create(string linkPath, string target, LinkKind kind)
    {
        try
        {
            if (File.Exists(linkPath) || Directory.Exists(linkPath))
                return new LinkCreationResult(false, $"\"{linkPath}\" already exists.");

            switch (kind)
            {
                case LinkKind.Symbolic:
                    if (Directory.Exists(target)) Directory.CreateSymbolicLink(linkPath, target);
                    else File.CreateSymbolicLink(linkPath, target);
                    break;

                case LinkKind.Junction:
                    if (!Directory.Exists(target))
                        return new LinkCreationResult(false, "A junction needs an existing folder as its target.");
                    // Junctions have no managed API; mklink /J creates them without elevation.
                    var psi = new ProcessStartInfo("cmd.exe", $"/c mklink /J \"{linkPath}\" \"{target}\"")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true,
                    };
                    using (var process = Process.Start(psi)!)
                    {
                        string error = process.StandardError.ReadToEnd();
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                            return new LinkCreationResult(false, string.IsNullOrWhiteSpace(error) ? "mklink /J failed." : error.Trim());
                    }
                    break;

                case LinkKind.Hard:
                    if (!File.Exists(target))
                        return new LinkCreationResult(false, "A hard link needs an existing file as its target.");
                    if (!CreateHardLink(linkPath, target, IntPtr.Zero))
                        return new LinkCreationResult(false, new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message);
                    break;
            }
            return new LinkCreationResult(true, null);
        }
        catch (Exception ex)
        {
            return new LinkCreationResult(false, ex.Message);
        }
    }
}
