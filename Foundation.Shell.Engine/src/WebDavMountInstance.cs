/*
 * Runs one WebDAV mount. StartAsync checks the stored credentials and base URL, builds a private
 * service container around the WebDAV drive, starts its hosted services and hooks the write-back
 * queue's upload events. StopAsync stops those services in reverse order and tears the container
 * down through DisposeServicesAsync. While the mount is active, the metadata cache and a set of
 * keys now uploading feed GetCloudStatesAsync and GetQueueSnapshotAsync, and queue lifecycle
 * events are re-raised as StateChanged. StartAsync records failures in LastError and LastErrorUtc
 * instead of throwing them out, and IsActive stays false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Logging;
using Foundation.RemoteDrive.Cache;
using Foundation.RemoteDrive.Internal;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Mounts;
using Foundation.WebDAV.Drive;
using Foundation.WebDAV.Drive.WriteBack;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using WebDavDriveOptions = Foundation.WebDAV.Drive.WebDavDriveOptions;
using ChunkCacheKind = Foundation.WebDAV.Drive.ChunkCacheKind;
using LockManagerKind = Foundation.WebDAV.Drive.LockManagerKind;

namespace Foundation.Shell.Engine;

/// <summary>
/// <see cref="IMountInstance"/> for a WebDAV mount. Hosts the WebDAV drive
/// (wired via <c>AddWebDavDrive</c>) and the <c>WebDavWriteBackQueue</c>
/// hosted service in an internal <see cref="ServiceProvider"/>, plus a shared
/// <see cref="IMetadataCache"/> for cloud/dirty state.
///
/// Credential shape: only <c>webdav-basic</c> credentials are accepted;
/// any other kind is rejected with an error.
/// </summary>
public sealed class WebDavMountInstance : IMountInstance, IAsyncDisposable
{
    private readonly WebDavMountConfig _config;
    private readonly CredentialBlob? _credentials;
    private readonly ILoggerFactory _loggerFactory;
    /// <summary>
    /// Non-null only between a successful start and the next DisposeServicesAsync; _meta and
    /// _writeBackQueue are resolved from it and cleared with it.
    /// </summary>
    private ServiceProvider? _services;
    private IMetadataCache? _meta;
    private WebDavWriteBackQueue? _writeBackQueue;
    /// <summary>
    /// The handlers are kept in fields so that the exact delegate instances can be unsubscribed in
    /// DisposeServicesAsync.
    /// </summary>
    private Action<DirtyWriteRecord>? _wbEnqueued;
    private Action<DirtyWriteRecord>? _wbStarted;
    private Action<DirtyWriteRecord>? _wbCompleted;
    private Action<DirtyWriteRecord, Exception>? _wbFailed;
    private readonly KeyMapper _keyMapper;
    /// <summary>
    /// Used as a concurrent set of remote keys whose upload has started and has not yet completed
    /// or failed; the byte value is ignored and keys compare ordinally.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _inFlightKeys = new(StringComparer.Ordinal);

    public WebDavMountInstance(WebDavMountConfig config, CredentialBlob? credentials, ILoggerFactory loggerFactory)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _credentials = credentials;
        _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _keyMapper = new KeyMapper(_config.BasePath);
        Id = config.Id;
    }

    public MountId Id { get; }
    public bool IsActive { get; private set; }
    public string? LastError { get; private set; }
    public DateTime? MountedSinceUtc { get; private set; }
    public DateTime? LastErrorUtc { get; private set; }
    public string? MountPoint => _config.MountPoint;

    public event Action? StateChanged;

    /// <summary>
    /// Both counts read 0 when the mount is not started, because the queue reference is null then.
    /// </summary>
    public int WriteBackQueueDepth => _writeBackQueue?.GetCountsSnapshot().Pending ?? 0;
    public int InFlightUploads => _writeBackQueue?.GetCountsSnapshot().InFlight ?? 0;
    /// <summary>
    /// Disk-cache bytes currently used by this mount. The WebDAV drive
    /// stack doesn't expose a runtime total, so this always reports 0.
    /// </summary>
    public long CacheBytesUsed => 0;

    private void SetError(string message)
    {
        LastError = message;
        LastErrorUtc = DateTime.UtcNow;
    }

    /// <summary>
    /// Strip trailing directory separators from a user-supplied mount point
    /// ("X:\" becomes "X:"). A path made only of separators ("/") is
    /// returned unchanged.
    /// </summary>
    private static string NormalizeMountPoint(string raw)
    {
        // Null, empty or whitespace input is handed back as is.
        if (string.IsNullOrWhiteSpace(raw)) return raw;
        var trimmed = raw.TrimEnd('\\', '/');
        return trimmed.Length == 0 ? raw : trimmed;
    }

    public async Task StartAsync(CancellationToken ct)
    {
        // A second StartAsync on an active mount does nothing; nothing is rebuilt.
        if (IsActive) return;
        try
        {
            // These early returns happen before any container exists, so there is nothing to
            // dispose; only the message is recorded and IsActive stays false.
            if (_credentials is null)
            {
                SetError("Mount has no WebDAV credentials in vault.");
                return;
            }

            if (_credentials.Kind != "webdav-basic")
            {
                // Only Username/Password can be passed to WebDavDriveOptions;
                // refuse other credential kinds rather than authenticating
                // with the wrong material.
                SetError($"Unsupported WebDAV credential kind '{_credentials.Kind}'. " +
                         "Only Basic auth is supported in this build (Bearer support is planned).");
                return;
            }
            if (string.IsNullOrEmpty(_credentials.Username))
            {
                SetError("WebDAV credentials are missing a username.");
                return;
            }

            Uri baseUri;
            try
            {
                // A relative or malformed URL throws here and is reported as an invalid BaseUrl
                // before it can reach the drive.
                baseUri = new Uri(_config.BaseUrl, UriKind.Absolute);
            }
            catch (Exception ex)
            {
                SetError($"Invalid BaseUrl '{_config.BaseUrl}': {ex.Message}");
                return;
            }

            var normalizedMountPoint = NormalizeMountPoint(_config.MountPoint);

            // A CacheBudgetBytes of zero or less falls back to 10L << 30, which is 10 GiB. A
            // missing BasePath becomes an empty root prefix and a missing FriendlyName becomes the
            // default label.
            var options = new WebDavDriveOptions
            {
                MountId = _config.Id.Value,
                MountPoint = normalizedMountPoint,
                BaseUrl = baseUri,
                RootPrefix = _config.BasePath ?? string.Empty,
                Username = _credentials.Username,
                Password = _credentials.Password,
                ReadOnly = _config.ReadOnly,

                MaxChunkCacheBytes = _config.CacheBudgetBytes > 0 ? _config.CacheBudgetBytes : 10L << 30,
                VolumeLabel = _config.FriendlyName ?? "WebDAV Drive",

                // Disk chunk cache, in-process lock manager.
                ChunkCache = ChunkCacheKind.Disk,
                LockManager = LockManagerKind.Local,
            };

            var services = new ServiceCollection();
            // Registering the host's factory first means AddLogging, which only adds defaults that
            // are missing, keeps it, so drive components log through the host.
            services.AddSingleton(_loggerFactory);
            services.AddLogging();
            services.AddWebDavDrive(options);

            _services = services.BuildServiceProvider();

            // Hosted services start one after another in registration order. If one throws or ct
            // is cancelled, the outer catch records the error and disposes the whole container,
            // including the services that already started.
            foreach (var hosted in _services.GetServices<IHostedService>())
                await hosted.StartAsync(ct).ConfigureAwait(false);

            // Null if the drive registers no IMetadataCache; the cloud-state and queue queries
            // then return empty results.
            _meta = _services.GetService<IMetadataCache>();

            // Capture the write-back queue for its counts and upload
            // lifecycle events.
            _writeBackQueue = ResolveWriteBackQueue(_services);

            // Relay the queue's write-back lifecycle events out as this
            // instance's StateChanged so hosts refresh immediately instead
            // of waiting for their next periodic poll.
            if (_writeBackQueue is not null)
            {
                _wbEnqueued = _ => RaiseStateChanged();
                // The start handler adds the record's key to the in-flight set, and the completion
                // or failure handler removes it. A null record or key is skipped but still raises
                // StateChanged.
                _wbStarted = rec => { if (rec?.Key is { } k) _inFlightKeys[k] = 0; RaiseStateChanged(); };
                _wbCompleted = rec => { if (rec?.Key is { } k) _inFlightKeys.TryRemove(k, out _); RaiseStateChanged(); };
                _wbFailed = (rec, ex) => { if (rec?.Key is { } k) _inFlightKeys.TryRemove(k, out _); RaiseStateChanged(); };
                _writeBackQueue.EntryEnqueued += _wbEnqueued;
                _writeBackQueue.EntryStarted += _wbStarted;
                _writeBackQueue.EntryCompleted += _wbCompleted;
                _writeBackQueue.EntryFailed += _wbFailed;
            }

            // Reached only after every hosted service has started; clearing LastError marks the
            // mount healthy.
            IsActive = true;
            LastError = null;
            MountedSinceUtc = DateTime.UtcNow;
        }
        catch (AccessViolationException ex)
        {
            // An access violation from the native file-system driver gets a message that suggests
            // another drive letter or a driver reinstall, and then the same cleanup as any other
            // failure.
            SetError($"Native crash mounting at {_config.MountPoint} " +
                     $"({"Dokan"} access violation: {ex.Message}). " +
                     $"Try a different drive letter, or reinstall the {"Dokan"} driver.");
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
        // Stopping an inactive mount does nothing, which also covers a StartAsync that failed and
        // already cleaned up.
        if (!IsActive) return;
        try
        {
            if (_services is not null)
            {
                // Services stop in the reverse of their start order. Each stop failure is
                // swallowed so the rest still stop, and the finally block always disposes the
                // container.
                var hosted = new List<IHostedService>(_services.GetServices<IHostedService>());
                hosted.Reverse();
                foreach (var h in hosted)
                {
                    try { await h.StopAsync(ct).ConfigureAwait(false); }
                    catch { /* best-effort */ }
                }
            }
        }
        finally
        {
            await DisposeServicesAsync().ConfigureAwait(false);
            IsActive = false;
            MountedSinceUtc = null;
        }
    }

    private async Task DisposeServicesAsync()
    {
        // Unhook queue event handlers BEFORE the provider disposes the queue
        // so no re-mount on the same instance ever collects a stale
        // subscription.
        var queue = _writeBackQueue;
        _writeBackQueue = null;
        if (queue is not null)
        {
            if (_wbEnqueued is not null) queue.EntryEnqueued -= _wbEnqueued;
            if (_wbStarted is not null) queue.EntryStarted -= _wbStarted;
            if (_wbCompleted is not null) queue.EntryCompleted -= _wbCompleted;
            if (_wbFailed is not null) queue.EntryFailed -= _wbFailed;
        }
        // _wbFailed is cleared separately because its delegate type differs from the other three.
        _wbEnqueued = _wbStarted = _wbCompleted = null;
        _wbFailed = null;

        // Taking the reference and nulling the field first means that a second call finds nothing
        // left to dispose.
        var sp = _services;
        _services = null;
        _meta = null;
        if (sp is not null)
        {
            try { await sp.DisposeAsync().ConfigureAwait(false); }
            catch { /* best-effort */ }
        }
    }

    private static WebDavWriteBackQueue? ResolveWriteBackQueue(IServiceProvider services)
    {
        // Returns the first hosted service that is a WebDavWriteBackQueue, or null if there is
        // none.
        foreach (var hosted in services.GetServices<IHostedService>())
            if (hosted is WebDavWriteBackQueue q) return q;
        return null;
    }

    /// <summary>
    /// Raises <see cref="StateChanged"/>; swallows exceptions so a faulty
    /// subscriber can't fault a write-back queue thread.
    /// </summary>
    private void RaiseStateChanged()
    {
        try { StateChanged?.Invoke(); }
        catch { /* host-side subscribers must not break the engine */ }
    }

    /// <summary>
    /// Reads the persistent metadata cache's dirty keys once per call and
    /// returns a per-path map of cloud state flags.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, CloudFileState>> GetCloudStatesAsync(
        IReadOnlyList<string> fullPaths, CancellationToken ct)
    {
        var result = new Dictionary<string, CloudFileState>();
        // Empty input or an inactive mount gives an empty map, not an exception.
        if (fullPaths is null || fullPaths.Count == 0) return result;
        if (!IsActive || _meta is null) return result;

        HashSet<string> dirtyKeys;
        try
        {
            // One listing of dirty keys serves the whole batch. If the listing fails, every path
            // is reported clean.
            var dirty = await _meta.ListDirtyAsync(ct).ConfigureAwait(false);
            dirtyKeys = new HashSet<string>(dirty.Select(d => d.Key), StringComparer.Ordinal);
        }
        catch
        {
            dirtyKeys = new HashSet<string>(StringComparer.Ordinal);
        }

        var mountPointRoot = (_config.MountPoint ?? "").TrimEnd('\\', '/');
        foreach (var path in fullPaths)
        {
            if (string.IsNullOrEmpty(path)) continue;
            // Paths outside the mount are left out of the result, so the map can have fewer
            // entries than fullPaths.
            if (!path.StartsWith(mountPointRoot, StringComparison.OrdinalIgnoreCase)) continue;
            var relative = path[mountPointRoot.Length..];
            // Example: MountPoint "X:\" gives the root "X:", and "X:\docs\a.txt" yields the
            // relative path "\docs\a.txt". "X:docs" is skipped because its remainder does not
            // start with a separator, and "X:" itself maps to "\". With an empty root, every path
            // passes and is used whole.
            if (relative.Length > 0 && mountPointRoot.Length > 0 && relative[0] != '\\' && relative[0] != '/') continue;
            if (string.IsNullOrEmpty(relative)) relative = "\\";
            // The key must match the keys of the dirty records exactly, because the set compares
            // ordinally.
            var remoteKey = _keyMapper.ToRemoteKey(relative);
            var isPending = dirtyKeys.Contains(remoteKey);
            result[path] = new CloudFileState(
                IsCached: false, // WebDAV has no dehydrated concept
                IsDirty: isPending,
                IsUploading: false,
                Tier: null,
                LastError: null);
        }
        return result;
    }
    /// <summary>
    /// Snapshot of the persistent WebDAV write-back queue as detail entries
    /// (remote key + size + state).
    /// </summary>
    public async Task<IReadOnlyList<MountQueueEntry>> GetQueueSnapshotAsync(CancellationToken ct)
    {
        // An inactive mount or a failed listing yields an empty snapshot.
        if (!IsActive || _meta is null)
            return Array.Empty<MountQueueEntry>();

        IReadOnlyList<DirtyWriteRecord> dirty;
        try { dirty = await _meta.ListDirtyAsync(ct).ConfigureAwait(false); }
        catch { return Array.Empty<MountQueueEntry>(); }

        var entries = new List<MountQueueEntry>(dirty.Count);
        foreach (var rec in dirty)
        {
            if (rec is null || string.IsNullOrEmpty(rec.Key)) continue;

            string state;
            // State priority: a key whose upload has started counts as uploading even if it
            // carries an earlier error. Otherwise a recorded error with at least one attempt means
            // failed, and anything else is pending.
            if (_inFlightKeys.ContainsKey(rec.Key)) state = "uploading";
            else if (!string.IsNullOrEmpty(rec.LastError) && rec.Attempts > 0) state = "failed";
            else state = "pending";

            // The name is the part after the last '/': "docs/a.txt" gives "a.txt", and a key with
            // no slash is used whole.
            var slashIdx = rec.Key.LastIndexOf('/');
            var fileName = slashIdx < 0 ? rec.Key : rec.Key.Substring(slashIdx + 1);

            entries.Add(new MountQueueEntry(
                Key: rec.Key,
                Name: fileName,
                SizeBytes: SafeFileSize(rec.ScratchPath),
                Status: state,
                EnqueuedUtc: rec.EnqueuedUtc,
                Attempts: rec.Attempts,
                LastError: rec.LastError));
        }
        return entries;
    }

    private static long SafeFileSize(string? scratchPath)
    {
        // The size comes from the scratch file that holds the pending content. A missing path, a
        // missing file or any I/O error reports 0.
        if (string.IsNullOrEmpty(scratchPath)) return 0;
        try
        {
            var fi = new FileInfo(scratchPath);
            return fi.Exists ? fi.Length : 0;
        }
        catch
        {
            return 0;
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Disposal is a full stop with no cancellation. For a mount that is not active it does
        // nothing.
        await StopAsync(CancellationToken.None).ConfigureAwait(false);
    }
}
