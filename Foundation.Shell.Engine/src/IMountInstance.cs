using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Mounts;

namespace Foundation.Shell.Engine;

/// <summary>
/// One live mount hosted by the engine (an S3 or WebDAV drive, or the no-op stand-in).
/// <see cref="MountManagerService"/> creates it through an <see cref="IMountInstanceFactory"/>,
/// starts and stops it, and reads its state for <c>mounts.*</c> replies and directory cloud badges.
/// </summary>
public interface IMountInstance : IAsyncDisposable
{
    MountId Id { get; }
    bool IsActive { get; }
    string? LastError { get; }
    DateTime? LastErrorUtc { get; }
    DateTime? MountedSinceUtc { get; }
    /// <summary>Local path the drive is mounted at; directory paths are matched against it.</summary>
    string? MountPoint { get; }
    int WriteBackQueueDepth { get; }
    int InFlightUploads { get; }
    long CacheBytesUsed { get; }

    /// <summary>Raised when the instance's state or its write-back queue changes.</summary>
    event Action? StateChanged;

    Task StartAsync(CancellationToken ct);
    Task StopAsync(CancellationToken ct);

    /// <summary>Cloud state per full path, for the paths under this mount.</summary>
    Task<IReadOnlyDictionary<string, CloudFileState>> GetCloudStatesAsync(
        IReadOnlyList<string> fullPaths, CancellationToken ct);

    /// <summary>Snapshot of the write-back queue (pending / uploading / failed entries).</summary>
    Task<IReadOnlyList<MountQueueEntry>> GetQueueSnapshotAsync(CancellationToken ct);
}

/// <summary>Builds the mount instance for a persisted mount config and its vault credentials.</summary>
public interface IMountInstanceFactory
{
    IMountInstance Create(MountConfig config, CredentialBlob? credentials);
}
