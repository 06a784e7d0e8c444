using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Mounts;

namespace Foundation.Shell.Engine;

/// <summary>
/// No-op mount instance — does nothing but track lifecycle so
/// <see cref="MountManagerService"/> can be exercised end-to-end without
/// real provider / filesystem stacks.
/// </summary>
public sealed class NoOpMountInstance : IMountInstance
{
    /// <summary>Construct a no-op instance for the given mount id.</summary>
    public NoOpMountInstance(MountId id, string? mountPoint = null)
    {
        Id = id;
        // A null mount point is stored as an empty string, so MountPoint is never null.
        MountPoint = mountPoint ?? string.Empty;
    }

    /// <inheritdoc />
    public MountId Id { get; }

    /// <inheritdoc />
    public bool IsActive { get; private set; }

    /// <inheritdoc />
    public string? LastError { get; private set; }

    /// <inheritdoc />
    // The no-op instance has no queue, uploads or cache; it always reports zero.
    public int WriteBackQueueDepth => 0;
    /// <inheritdoc />
    public int InFlightUploads => 0;
    /// <inheritdoc />
    public long CacheBytesUsed => 0L;

    /// <inheritdoc />
    public string MountPoint { get; }

    /// <inheritdoc />
    public DateTime? MountedSinceUtc { get; private set; }

    /// <inheritdoc />
    public DateTime? LastErrorUtc { get; private set; }

    /// <inheritdoc />
    // The no-op instance never emits.
    public event Action? StateChanged
    {
        // Subscriptions are dropped, so callers can attach and detach freely and nothing is ever
        // raised.
        add { }
        remove { }
    }

    /// <inheritdoc />
    public Task StartAsync(CancellationToken ct)
    {
        // Starting clears any earlier error and stamps a new mount time, so repeated starts move
        // the timestamp.
        IsActive = true;
        LastError = null;
        MountedSinceUtc = DateTime.UtcNow;
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task StopAsync(CancellationToken ct)
    {
        // LastError is left as it was when stopping; only the active flag and mount time reset.
        IsActive = false;
        MountedSinceUtc = null;
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public ValueTask DisposeAsync()
    {
        // Disposing leaves the same state as stopping, so a disposed instance reads as inactive.
        IsActive = false;
        MountedSinceUtc = null;
        return ValueTask.CompletedTask;
    }

    /// <inheritdoc />
    // No-op instance: always report every path as "not tracked".
    public Task<IReadOnlyDictionary<string, CloudFileState>> GetCloudStatesAsync(
        IReadOnlyList<string> fullPaths, CancellationToken ct)
        => Task.FromResult<IReadOnlyDictionary<string, CloudFileState>>(
            new Dictionary<string, CloudFileState>());

    /// <inheritdoc />
    // No-op instance: there is no real queue to surface. Return an empty
    // snapshot rather than null.
    public Task<IReadOnlyList<MountQueueEntry>> GetQueueSnapshotAsync(CancellationToken ct)
        => Task.FromResult<IReadOnlyList<MountQueueEntry>>(Array.Empty<MountQueueEntry>());
}

/// <summary>
/// Factory that hands out <see cref="NoOpMountInstance"/>s regardless
/// of config.
/// </summary>
public sealed class NoOpMountInstanceFactory : IMountInstanceFactory
{
    /// <inheritdoc />
    public IMountInstance Create(MountConfig config, CredentialBlob? credentials)
        => new NoOpMountInstance(config.Id, config.MountPoint);
}
