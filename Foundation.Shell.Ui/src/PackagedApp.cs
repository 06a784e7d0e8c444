using System.Runtime.InteropServices;

namespace Foundation.Shell.Ui;

/// <summary>Facts about the installed app that gate features.</summary>
public static class PackagedApp
{
    /// <summary>
    /// Cloud mounts run on the Dokan driver, which ships for x64 and ARM64 Windows only.
    /// </summary>
    public static bool IsCloudMountArchitectureSupported() =>
        OperatingSystem.IsWindows()
        && RuntimeInformation.OSArchitecture is Architecture.X64 or Architecture.Arm64;
}
