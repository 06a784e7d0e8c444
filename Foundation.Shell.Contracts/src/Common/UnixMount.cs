namespace Foundation.Shell.Contracts.V1.Common;

/// <summary>
/// <see cref="PlatformMount"/> variant for mount points on Unix-style systems
/// (Linux, macOS, Android, iOS).
/// </summary>
/// <param name="MountPoint">Absolute host path where the volume is mounted.</param>
/// <param name="FsType">Optional filesystem type string (e.g. "nfs", "smb", "apfs").</param>
/// <param name="Source">Optional source URL or device path from the OS (diagnostic).</param>
public record UnixMount(
    string MountPoint,
    string? FsType,
    string? Source)
    : PlatformMount;
