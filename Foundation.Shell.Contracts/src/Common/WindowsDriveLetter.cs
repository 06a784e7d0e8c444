namespace Foundation.Shell.Contracts.V1.Common;

/// <summary>
/// <see cref="PlatformMount"/> variant for a local drive on Windows (e.g. C:\).
/// Presentation can render this as "Local Disk (C:)" or "(D:)".
/// </summary>
/// <param name="Letter">Drive letter uppercase, without trailing colon (e.g. "C", "D").</param>
/// <param name="VolumeGuid">Optional Windows volume GUID for change notifications.</param>
/// <param name="VolumeLabel">Optional human-readable label.</param>
public record WindowsDriveLetter(
    string Letter,
    string? VolumeGuid,
    string? VolumeLabel)
    : PlatformMount;
