namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>Payload for <c>foundation.shell.mount.renamed@1</c>.</summary>
public record MountRenamedEvent(MountId Id, string NewFriendlyName);
