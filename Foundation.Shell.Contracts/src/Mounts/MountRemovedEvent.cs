namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>Payload for <c>foundation.shell.mount.removed@1</c>.</summary>
public record MountRemovedEvent(MountId Id);
