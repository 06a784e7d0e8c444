namespace Foundation.Shell.Contracts.V1.Common;

/// <summary>
/// <see cref="PlatformMount"/> variant for a UNC/network share on Windows.
/// </summary>
/// <param name="Server">Network host name or IP (e.g. "DESKTOP-HOME").</param>
/// <param name="Share">Share name (e.g. "Photos").</param>
/// <param name="VolumeLabel">Optional human-readable label.</param>
public record WindowsUnc(
    string Server,
    string Share,
    string? VolumeLabel)
    : PlatformMount;
