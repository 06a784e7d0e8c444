namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>Payload for <c>foundation.shell.mount.state_changed@1</c>.</summary>
public record MountStateChangedEvent(MountState State);
