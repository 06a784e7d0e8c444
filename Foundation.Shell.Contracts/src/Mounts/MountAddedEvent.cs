namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>Payload for <c>foundation.shell.mount.added@1</c>.</summary>
public record MountAddedEvent(MountConfig Config, MountState InitialState);
