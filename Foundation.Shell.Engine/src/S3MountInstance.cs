/*
 * Runs one S3-backed drive mount. StartAsync checks credentials, builds a private service provider
 * from the mount config, starts its hosted services and hooks the write-back queue's events.
 * StopAsync stops those services in reverse order, and DisposeServicesAsync tears everything down.
 * Queue events keep a set of keys that are currently uploading and raise StateChanged. The
 * metadata cache's dirty-record list feeds both the per-path dirty flags and the per-entry queue
 * statuses. Start and stop are guarded by IsActive, and failures during start are recorded in
 * LastError instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.Internal;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Mounts;
using Foundation.S3;
using Foundation.S3.Drive;
using Foundation.S3.Drive.WriteBack;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Foundation.Shell.Engine;

public sealed class S3MountInstance : IMountInstance, IAsyncDisposable
{
    private readonly S3MountConfig _config;
    /// <summary>
    /// May be null; StartAsync then refuses to mount and records an error rather than throwing.
    /// </summary>
    private readonly CredentialBlob? _credentials;
    private readonly ILoggerFactory _loggerFactory;
    /// <summary>
    /// Built fresh by each StartAsync and set back to null by DisposeServicesAsync, so a non-null
    /// value means a provider still needs disposing.
    /// </summary>
    private ServiceProvider? _services;

    private IMetadataCache? _meta;
    private WriteBackQueue? _writeBackQueue;
    /// <summary>
    /// The four handlers are kept in fields so DisposeServicesAsync can unsubscribe the exact
    /// delegate instances that were subscribed.
    /// </summary>
    private Action<DirtyWriteRecord>? _wbEnqueued;
    private Action<DirtyWriteRecord>? _wbStarted;
    private Action<DirtyWriteRecord>? _wbCompleted;
    private Action<DirtyWriteRecord, Exception>? _wbFailed;

    private readonly KeyMapper _keyMapper;
    /// <summary>
    /// Used as a concurrent set of remote keys whose upload has started but not yet completed or
    /// failed; the byte value is ignored.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _inFlightKeys = new(StringComparer.Ordinal);

    public S3MountInstance(S3MountConfig config, CredentialBlob? credentials, ILoggerFactory loggerFactory)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _credentials = credentials;
        _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _keyMapper = new KeyMapper(_config.RootPrefix);
        Id = config.Id;
    }

    public MountId   Id               { get; }
    public bool      IsActive         { get; private set; }
    public string?   LastError        { get; private set; }
    public DateTime? MountedSinceUtc  { get; private set; }
    public DateTime? LastErrorUtc     { get; private set; }
    public string    MountPoint       => _config.MountPoint;

    public event Action? StateChanged;

    /// <summary>
    /// Both counts read the queue's snapshot and fall back to 0 when no queue was resolved or the
    /// mount is stopped.
    /// </summary>
    public int WriteBackQueueDepth => _writeBackQueue?.GetCountsSnapshot().pending ?? 0;
    public int InFlightUploads => _writeBackQueue?.GetCountsSnapshot().inFlight ?? 0;
    public long CacheBytesUsed => 0;

    private void SetError(string message)
    {
        LastError = message;
        LastErrorUtc = DateTime.UtcNow;
    }

    /// <summary>
    /// Strips trailing slashes and backslashes, so "X:\" becomes "X:". Blank input, or input made
    /// only of separators such as "\", is returned unchanged, so the result is never emptied.
    /// </summary>
    private static string NormalizeMountPoint(string raw)
    {
        if (string.IsNullOrWhiteSpace(raw)) return raw;
        var trimmed = raw.TrimEnd('\\', '/');
        return trimmed.Length > 0 ? trimmed : raw;
    }

    public async Task StartAsync(CancellationToken ct)
    {
        if (IsActive) return;
        try
        {
            // Missing credentials leave the mount inactive with LastError set; nothing has been
            // built yet, so no cleanup is needed.
            if (_credentials is null || string.IsNullOrEmpty(_credentials.AccessKey) || string.IsNullOrEmpty(_credentials.SecretKey))
            {
                SetError("Mount has no S3 credentials in vault.");
                return;
            }

            var normalizedMountPoint = NormalizeMountPoint(_config.MountPoint);

            // A non-positive cache budget falls back to 10 * 1024^3 = 10,737,418,240 bytes, and an
            // empty region falls back to us-east-1.
            var options = new S3DriveOptions
            {
                MountId = _config.Id.Value,
                MountPoint = normalizedMountPoint,
                Bucket = _config.Bucket,
                RootPrefix = _config.RootPrefix ?? string.Empty,
                ReadOnly = _config.ReadOnly,
                MaxChunkCacheBytes = _config.CacheBudgetBytes > 0 ? _config.CacheBudgetBytes : 10L * 1024 * 1024 * 1024,
                VolumeLabel = _config.FriendlyName ?? "S3 Drive",
                ChunkCache = ChunkCacheKind.Disk,
                LockManager = LockManagerKind.Local,
                S3 = new S3ClientOptions
                {
                    Endpoint = _config.Endpoint,
                    Region = string.IsNullOrEmpty(_config.Region) ? "us-east-1" : _config.Region,
                    AccessKeyId = _credentials.AccessKey,
                    SecretAccessKey = _credentials.SecretKey,
                },
            };

            var services = new ServiceCollection();
            // The shell's logger factory is registered before AddLogging so the drive's services
            // log through it.
            services.AddSingleton(_loggerFactory);
            services.AddLogging();
            services.AddS3Drive(options);
            _services = services.BuildServiceProvider();

            // Hosted services start in registration order and each is awaited. An exception from
            // any of them lands in the catch blocks, which dispose the provider.
            var hosted = _services.GetServices<IHostedService>();
            foreach (var svc in hosted)
                await svc.StartAsync(ct).ConfigureAwait(false);

            _meta = _services.GetService<IMetadataCache>();

            // Resolve the WriteBackQueue from the hosted services so we can
            // surface queue depth + in-flight uploads to the shell.
            _writeBackQueue = ResolveWriteBackQueue(_services);
            if (_writeBackQueue is not null)
            {
                // Started adds the record's key to the in-flight set, and Completed or Failed
                // removes it. Every event, Enqueued included, raises StateChanged so the shell can
                // re-read the counts, and records with a null key are ignored.
                _wbEnqueued = _ => RaiseStateChanged();
                _wbStarted = rec => { if (rec?.Key is not null) _inFlightKeys[rec.Key] = 0; RaiseStateChanged(); };
                _wbCompleted = rec => { if (rec?.Key is not null) _inFlightKeys.TryRemove(rec.Key, out _); RaiseStateChanged(); };
                _wbFailed = (rec, ex) => { if (rec?.Key is not null) _inFlightKeys.TryRemove(rec.Key, out _); RaiseStateChanged(); };
                _writeBackQueue.EntryEnqueued += _wbEnqueued;
                _writeBackQueue.EntryStarted += _wbStarted;
                _writeBackQueue.EntryCompleted += _wbCompleted;
                _writeBackQueue.EntryFailed += _wbFailed;
            }

            // Reached only when every hosted service started; clears any earlier error and stamps
            // the mount time.
            IsActive = true;
            LastError = null;
            MountedSinceUtc = DateTime.UtcNow;
        }
        catch (AccessViolationException av)
        {
            // An access violation from the native file-system layer gets a message naming the
            // mount point with hints, then the partly built provider is disposed.
            SetError($"Native crash mounting at {_config.MountPoint} " +
                     $"(Dokan access violation: {av.Message}). " +
                     $"Try a different drive letter, or reinstall the Dokan driver.");
            await DisposeServicesAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            SetError(ex.Message);
            await DisposeServicesAsync().ConfigureAwait(false);
        }
    }

    public async Task StopAsync(CancellationToken ct)
    {
        // Stopping an inactive mount does nothing, including after a failed start.
        if (!IsActive) return;
        try
        {
            if (_services is not null)
            {
                // Services are stopped in reverse of start order, and each StopAsync failure is
                // swallowed so the rest still get stopped.
                var hosted = _services.GetServices<IHostedService>().ToList();
                hosted.Reverse();
                foreach (var svc in hosted)
                {
                    try { await svc.StopAsync(ct).ConfigureAwait(false); } catch { /* swallow shutdown errors */ }
                }
            }
        }
        finally
        {
            // Runs even if enumerating the services throws, so the provider is disposed and the
            // mount marked inactive either way.
            await DisposeServicesAsync().ConfigureAwait(false);
            IsActive = false;
            MountedSinceUtc = null;
        }
    }

    private async Task DisposeServicesAsync()
    {
        // Each field is copied to a local and nulled first, so a repeated call finds nothing left
        // to release. Handlers are unsubscribed before the provider is disposed, and a disposal
        // exception is swallowed.
        var queue = _writeBackQueue;
        _writeBackQueue = null;
        if (queue is not null)
        {
            if (_wbEnqueued is not null) queue.EntryEnqueued -= _wbEnqueued;
            if (_wbStarted is not null) queue.EntryStarted -= _wbStarted;
            if (_wbCompleted is not null) queue.EntryCompleted -= _wbCompleted;
            if (_wbFailed is not null) queue.EntryFailed -= _wbFailed;
        }
        _wbEnqueued = null;
        _wbStarted = null;
        _wbCompleted = null;
        _wbFailed = null;

        var services = _services;
        _services = null;
        _meta = null;
        if (services is not null) { try { await services.DisposeAsync().ConfigureAwait(false); } catch { } }
    }

    private static WriteBackQueue? ResolveWriteBackQueue(IServiceProvider services)
    {
        // Returns the first hosted service that is a WriteBackQueue, or null when the provider
        // registered none.
        foreach (var s in services.GetServices<IHostedService>())
        {
            if (s is WriteBackQueue wbq) return wbq;
        }
        return null;
    }

    private void RaiseStateChanged()
    {
        // Subscriber exceptions are swallowed so they cannot escape into the write-back queue's
        // event callbacks.
        try { StateChanged?.Invoke(); } catch { /* swallow */ }
    }

    public async Task<IReadOnlyDictionary<string, CloudFileState>> GetCloudStatesAsync(IReadOnlyList<string> fullPaths, CancellationToken ct)
    {
        var result = new Dictionary<string, CloudFileState>();
        // Each state differs only in IsDirty, which is true when the path's remote key is among
        // the dirty records. The result is empty for null or empty input, or when the mount is
        // inactive.
        if (fullPaths is null || fullPaths.Count == 0) return result;
        if (!IsActive || _meta is null) return result;

        HashSet<string> dirty;
        try
        {
            // If listing dirty records fails, every path is reported clean instead of failing the
            // call.
            var records = await _meta.ListDirtyAsync(ct).ConfigureAwait(false);
            dirty = new HashSet<string>(records.Select(d => d.Key), StringComparer.Ordinal);
        }
        catch
        {
            dirty = new HashSet<string>(StringComparer.Ordinal);
        }

        // Trimmed like NormalizeMountPoint, except that a blank or separator-only value becomes
        // empty.
        var mountRoot = (_config.MountPoint ?? "").TrimEnd('\\', '/');
        foreach (var fp in fullPaths)
        {
            if (string.IsNullOrEmpty(fp)) continue;
            // Paths outside the mount are left out of the result, and the prefix match ignores
            // case.
            if (!fp.StartsWith(mountRoot, StringComparison.OrdinalIgnoreCase)) continue;
            var relWin = fp.Substring(mountRoot.Length);
            // Rejects a prefix that only matches part of a name. With root "X:", the path
            // "X:\docs\a.txt" gives "\docs\a.txt", but "X:2\a.txt" gives "2\a.txt" and is skipped.
            // With an empty root every path passes and is used whole.
            if (relWin.Length > 0 && mountRoot.Length > 0 && relWin[0] != '\\' && relWin[0] != '/') continue;
            // The mount root itself, such as "X:", maps to the relative path "\".
            if (string.IsNullOrEmpty(relWin)) relWin = "\\";
            var key = _keyMapper.ToRemoteKey(relWin);
            var isDirty = dirty.Contains(key);
            // Cloud/pin state isn't surfaced for S3 mounts.
            result[fp] = new CloudFileState(IsCached: false, IsDirty: isDirty, IsUploading: false, Tier: null, LastError: null);
        }
        return result;
    }

    public async Task<IReadOnlyList<MountQueueEntry>> GetQueueSnapshotAsync(CancellationToken ct)
    {
        if (!IsActive || _meta is null) return Array.Empty<MountQueueEntry>();

        IReadOnlyList<DirtyWriteRecord> records;
        try
        {
            records = await _meta.ListDirtyAsync(ct).ConfigureAwait(false);
        }
        catch
        {
            return Array.Empty<MountQueueEntry>();
        }

        var list = new List<MountQueueEntry>(records.Count);
        foreach (var r in records)
        {
            // Records that are null or have no key are skipped.
            if (r is null || string.IsNullOrEmpty(r.Key)) continue;

            string kind;
            // A key in the in-flight set is "uploading" even if it carries an earlier error.
            // Otherwise an error with at least one attempt means "failed", and anything else is
            // "pending".
            if (_inFlightKeys.ContainsKey(r.Key)) kind = "uploading";
            else if (!string.IsNullOrEmpty(r.LastError) && r.Attempts > 0) kind = "failed";
            else kind = "pending";

            // The name is the part after the last '/', so "a/b/c.txt" gives "c.txt"; a key without
            // '/' is used whole.
            var slash = r.Key.LastIndexOf('/');
            var fileName = slash >= 0 ? r.Key.Substring(slash + 1) : r.Key;

            list.Add(new MountQueueEntry(
                Key: r.Key,
                Name: fileName,
                SizeBytes: SafeFileSize(r.ScratchPath),
                Status: kind,
                EnqueuedUtc: r.EnqueuedUtc,
                Attempts: r.Attempts,
                LastError: r.LastError));
        }
        return list;
    }

    private static long SafeFileSize(string? scratchPath)
    {
        // Reports 0 when the path is empty, the file is missing, or reading it throws.
        if (string.IsNullOrEmpty(scratchPath)) return 0;
        try
        {
            var fi = new FileInfo(scratchPath);
            return fi.Exists ? fi.Length : 0;
        }
        catch { return 0; }
    }

    public async ValueTask DisposeAsync()
    {
        // Disposal is just a stop with no cancellation, so it does nothing for a mount that is not
        // active.
        await StopAsync(CancellationToken.None).ConfigureAwait(false);
    }
}
