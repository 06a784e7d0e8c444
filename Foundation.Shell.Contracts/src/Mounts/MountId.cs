namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// ID of a configured mount.
/// </summary>
public record MountId(string Value);
