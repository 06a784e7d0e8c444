/*
 * Manages a catalog of remote-storage mounts of the S3 and WebDAV kinds. The configs are persisted
 * in a document-store database under the data directory, and secrets are kept in a separate
 * credential vault keyed by an id stored on each config. InitializeAsync must run before anything
 * else: it opens the store, records each persisted mount's creation time and first audit entry,
 * then starts the instances on a background task. Add, update, remove and rename write the config,
 * adjust the vault, stop or start the live instance through StartInstanceAsync/StopInstanceAsync,
 * and raise events. The request handlers wrap these methods for the transport layer and map bad
 * input and unknown ids to error codes, while SubscribeHandler forwards the four events to a
 * subscriber until its connection closes.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Foundation.DocStore;
using Foundation.Shell.Contracts.V1.Mounts;
using Foundation.Shell.Transport;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Foundation.Shell.Engine
{
    /// <summary>
    /// Owns mount lifecycle. Persists mount configs to IDBStore at &lt;dataDir&gt;.
    /// Credentials live in <see cref="ICredentialVault"/>; the persisted config carries
    /// only a <em>CredentialId</em> reference. Concrete mount instances are created
    /// through <see cref="IMountInstanceFactory"/>; <see cref="NoOpMountInstanceFactory"/>
    /// is used when none is supplied.
    /// </summary>
    public sealed class MountManagerService : IAsyncDisposable
    {
        /// <summary>
        /// Root directory of the store. InitializeAsync creates it if it does not exist yet.
        /// </summary>
        private readonly string _dataDir;
        private readonly ILogger _log;
        /// <summary>
        /// Holds serialized CredentialBlob bytes keyed by a CredentialId. For mounts created by
        /// AddAsync, that id is the mount id itself.
        /// </summary>
        private readonly ICredentialVault _vault;
        /// <summary>
        /// Turns a config plus optional decoded credentials into an IMountInstance.
        /// StartInstanceAsync treats any exception from Create as a rejected config.
        /// </summary>
        private readonly IMountInstanceFactory _instanceFactory;
        /// <summary>
        /// Null until InitializeAsync has run. Methods reach it only after EnsureInitialized
        /// passes, which is why they use the null-forgiving operator.
        /// </summary>
        private MountStorage? _storage;
        /// <summary>
        /// Set only after the store has opened and initialized. If opening throws, the flag stays
        /// false, so a later InitializeAsync call runs the whole sequence again.
        /// </summary>
        private bool _initialized;

        /// <summary>Raised when a mount is added, removed, renamed or changes state.</summary>
        public event Action<MountConfig, MountState>? MountAdded;
        /// <summary>
        /// Raised by RemoveAsync after the stored config, the vault entry and the in-memory caches
        /// for the mount are gone.
        /// </summary>
        public event Action<MountId>? MountRemoved;
        /// <summary>
        /// Raised by RenameAsync, and by UpdateAsync when the friendly name differs under an
        /// ordinal comparison.
        /// </summary>
        public event Action<MountId, string>? MountRenamed;
        /// <summary>
        /// Raised from StartInstanceAsync, from each instance's own StateChanged, and on
        /// resurrection failures. Handlers can therefore run on the background resurrection task or
        /// on whatever thread the instance raises its event.
        /// </summary>
        public event Action<MountState>? MountStateChanged;

        /// <summary>
        /// Live instances keyed by MountId.Value, with case-sensitive keys. An entry exists from
        /// just before StartAsync until StopInstanceAsync or DisposeAsync removes it, whether or
        /// not the instance came up active.
        /// </summary>
        private readonly ConcurrentDictionary<string, IMountInstance> _activeInstances = new(StringComparer.Ordinal);
        /// <summary>
        /// Per-mount audit trails, created lazily by Audit and held only in memory. After a
        /// restart, a mount's trail therefore begins with the "loaded from persisted catalog"
        /// entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, MountAuditLog> _auditLogs = new(StringComparer.Ordinal);

        // Created timestamps per mount are persisted on StoredMount; this in-memory
        // map is purely a fast cache for SnapshotState.
        private readonly ConcurrentDictionary<string, DateTime> _createdAt = new(StringComparer.Ordinal);

        /// <summary>
        /// Background task started by <see cref="InitializeAsync"/> that resurrects
        /// every persisted mount. Tests can <c>await svc.ResurrectionTask</c> to
        /// avoid race conditions; production code ignores it.
        /// </summary>
        public Task ResurrectionTask { get; private set; } = Task.CompletedTask;

        /// <summary>
        /// Only dataDir is required. Null logger, vault and factory fall back to NullLogger,
        /// CredentialVaults.Default() and NoOpMountInstanceFactory. Nothing touches disk until
        /// InitializeAsync runs.
        /// </summary>
        public MountManagerService(
            string dataDir,
            ILogger<MountManagerService>? logger = null,
            ICredentialVault? vault = null,
            IMountInstanceFactory? instanceFactory = null)
        {
            _dataDir = dataDir ?? throw new ArgumentNullException(nameof(dataDir));
            // The cast gives the null-coalescing expression a common ILogger type, because
            // NullLogger is not an ILogger<MountManagerService>.
            _log = (ILogger?)logger ?? NullLogger.Instance;
            _vault = vault ?? CredentialVaults.Default();
            _instanceFactory = instanceFactory ?? new NoOpMountInstanceFactory();
        }

        /// <summary>
        /// Returns immediately once a previous call has succeeded. It returns as soon as the
        /// catalog has been read and resurrection scheduled; the instances start later on
        /// ResurrectionTask.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (_initialized) return;
            // CreateDirectory does nothing when the directory already exists.
            Directory.CreateDirectory(_dataDir);
            var factory = new IDBFactory(_dataDir);
            // Opens database "Mounts" at version 1. The upgrade callback does no work;
            // MountStorage.InitializeAsync runs next on the opened database.
            var openReq = await factory.OpenAsync("Mounts", 1, async (db, oldV, newV) =>
            {
                await Task.CompletedTask;
            }).ConfigureAwait(false);
            // The open request's Result is taken as non-null once OpenAsync has completed.
            _storage = new MountStorage(openReq.Result!);
            await _storage.InitializeAsync().ConfigureAwait(false);
            _initialized = true;
            _log.LogInformation("Mount storage opened at {Path}", _dataDir);

            // Resurrection: load every persisted mount as a config-only entry first,
            // then walk the list and start each instance. Starting can fail without
            // bringing the engine down — the audit log captures the failure and the
            // ResurrectionTask still completes.
            var persisted = await _storage.Mounts.ToListAsync().ConfigureAwait(false);
            // This first pass runs before InitializeAsync returns. CreatedUtc and the first audit
            // entry are therefore available to callers before any instance starts.
            foreach (var sm in persisted)
            {
                _createdAt[sm.Config.Id.Value] = sm.CreatedAtUtc;
                Audit(sm.Config.Id, "info", $"Mount loaded from persisted catalog (created {sm.CreatedAtUtc:O}).");
            }

            // Launched with Task.Run and not awaited here. Callers that need every persisted mount
            // to have been attempted must await ResurrectionTask.
            ResurrectionTask = Task.Run(async () =>
            {
                foreach (var sm in persisted)
                {
                    // Skips a mount that is already registered, for example one that an
                    // UpdateAsync call restarted before this loop reached it.
                    if (_activeInstances.ContainsKey(sm.Config.Id.Value)) continue;
                    try
                    {
                        // StartInstanceAsync handles factory rejections itself and returns null.
                        // This catch therefore sees exceptions from the vault lookup, from
                        // stopping an earlier instance, or from the instance's StartAsync.
                        await StartInstanceAsync(sm.Config).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        _log.LogWarning(ex, "Failed to start mount {Id} from persisted catalog; continuing.", sm.Config.Id.Value);
                        Audit(sm.Config.Id, "error", "Resurrection threw: " + ex.Message);
                        // Publishes an inactive state carrying the exception message, so
                        // subscribers see the failure without polling.
                        MountStateChanged?.Invoke(SnapshotFromAudit(sm.Config.Id, ex.Message));
                    }
                }
                // The count is of persisted mounts, including any that failed or were skipped.
                _log.LogInformation("Resurrected {Count} persisted mount(s).", persisted.Count);
            });
        }

        /// <summary>
        /// Starts the underlying drive instance for <paramref name="config"/>,
        /// resolving credentials from the vault. Failures are captured into the
        /// audit log; the caller decides whether to keep the persisted config.
        /// </summary>
        private async Task<IMountInstance?> StartInstanceAsync(MountConfig config)
        {
            // The blob stays null in three cases: no CredentialId, no vault entry, or bytes that
            // fail to deserialize. Each case writes a warning audit entry, and the factory then
            // receives a null blob.
            CredentialBlob? blob = null;
            if (!string.IsNullOrEmpty(config.CredentialId))
            {
                var bytes = _vault.Retrieve(config.CredentialId);
                if (bytes is not null)
                {
                    try
                    {
                        // Uses the same WireJson options that AddAsync and UpdateAsync serialize
                        // with, so the stored shape reads back as written.
                        blob = JsonSerializer.Deserialize<CredentialBlob>(bytes, global::Foundation.Shell.Transport.WireJson.Default);
                    }
                    catch (Exception ex)
                    {
                        _log.LogWarning(ex, "Mount {Id}: vault blob deserialise failed; mount will start without credentials.", config.Id.Value);
                        Audit(config.Id, "warning", "Vault credential blob could not be deserialised: " + ex.Message + ". Starting without credentials.");
                    }
                }
                else
                {
                    Audit(config.Id, "warning", "No vault entry found for this mount's CredentialId. Starting without credentials.");
                }
            }
            else
            {
                Audit(config.Id, "warning", "Mount has no CredentialId. Starting without credentials.");
            }

            IMountInstance instance;
            try
            {
                // A throw here returns before anything is registered and before StopInstanceAsync
                // runs. Any instance already registered under this id is left in place.
                instance = _instanceFactory.Create(config, blob);
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "Mount {Id}: factory rejected config; not starting.", config.Id.Value);
                Audit(config.Id, "error", "Mount factory rejected config: " + ex.Message);
                var failState = SnapshotFromAudit(config.Id, ex.Message);
                // Subscribers receive an inactive snapshot with the exception message and a
                // LastErrorUtc of now.
                MountStateChanged?.Invoke(failState);
                return null;
            }

            // Registered before StartAsync, so path lookups and queue requests can see the
            // instance while it is still starting. Any instance already registered under this id
            // is stopped and disposed first.
            await StopInstanceAsync(config.Id).ConfigureAwait(false);
            _activeInstances[config.Id.Value] = instance;
            Audit(config.Id, "info", $"Starting mount (kind={config.GetType().Name}, mountPoint={config.MountPoint}).");
            // Each state change on this instance is re-snapshotted and published through
            // MountStateChanged. Subscriber exceptions are swallowed so they cannot propagate into
            // the instance that raised the event.
            instance.StateChanged += () =>
            {
                var localInstance = instance;
                if (localInstance is null) return;
                try { MountStateChanged?.Invoke(SnapshotState(config.Id, localInstance)); } catch { /* swallow */ }
            };
            // Exceptions from StartAsync propagate to the caller. The instance stays in
            // _activeInstances, so a later stop or dispose still reaches it.
            await instance.StartAsync(CancellationToken.None).ConfigureAwait(false);

            // StartAsync returning is not treated as success. IsActive decides whether the audit
            // records the mount point or the instance's LastError.
            if (instance.IsActive)
            {
                _log.LogInformation("Mount {Id} started (kind={Kind})", config.Id.Value, config.GetType().Name);
                Audit(config.Id, "info", "Mount active at " + config.MountPoint + ".");
            }
            else
            {
                var err = instance.LastError ?? "(no error reported)";
                _log.LogWarning("Mount {Id} started but not active: {Error}", config.Id.Value, err);
                Audit(config.Id, "error", "Mount failed to come up: " + err);
            }
            // Published on both outcomes. The returned instance is non-null even when inactive, so
            // callers snapshot it rather than falling back to DefaultState.
            MountStateChanged?.Invoke(SnapshotState(config.Id, instance));
            return instance;
        }

        /// <summary>
        /// State for a mount that has no live instance after a failure: not active, all counters
        /// zero, the error text, and LastErrorUtc set to now. CreatedUtc is filled only when the
        /// cache holds the id.
        /// </summary>
        private MountState SnapshotFromAudit(MountId id, string error) => new(
            Id: id,
            IsActive: false,
            WriteBackQueueDepth: 0,
            InFlightUploads: 0,
            CacheBytesUsed: 0,
            LastError: error)
        {
            CreatedUtc = _createdAt.TryGetValue(id.Value, out var c) ? c : null,
            MountedSinceUtc = null,
            LastErrorUtc = DateTime.UtcNow,
        };

        /// <summary>
        /// Level is a free-form string; this class uses "info", "warning" and "error". GetOrAdd
        /// creates a trail on first use for any id, whether or not it is stored.
        /// </summary>
        private void Audit(MountId id, string level, string message)
        {
            var log = _auditLogs.GetOrAdd(id.Value, _ => new MountAuditLog());
            log.Append(new MountAuditEntry(DateTime.UtcNow, level, message));
        }

        /// <summary>
        /// Returns the live mount instance whose MountPoint is a prefix of
        /// <paramref name="fullPath"/>, or null. The path-prefix match is case-insensitive
        /// to match Windows filesystem semantics.
        /// </summary>
        public IMountInstance? FindActiveMountForPath(string fullPath)
        {
            // A null or empty path matches no mount.
            if (string.IsNullOrEmpty(fullPath)) return null;
            // Longest mount-point wins (nested mounts).
            IMountInstance? best = null;
            int bestLen = -1;
            // ToArray copies the dictionary, so instances starting or stopping concurrently do not
            // disturb the loop.
            foreach (var kv in _activeInstances.ToArray())
            {
                var inst = kv.Value;
                var mp = inst.MountPoint;
                if (string.IsNullOrEmpty(mp)) continue;
                // Trailing separators are stripped so "X:\" and "X:" compare the same. The match
                // must end at a directory boundary, so a mount point "X:\data" does not match
                // "X:\database\f".
                var mpTrimmed = mp.TrimEnd('\\', '/');
                // Take mounts "X:\" (trimmed "X:", length 2) and "X:\data\" (trimmed "X:\data",
                // length 7). For "x:\data\f.txt", both match case-insensitively with a separator
                // next, and length 7 wins. For "X:\database\f", index 7 holds 'b', so only "X:"
                // matches. On equal lengths the instance enumerated first is kept, because the
                // comparison is strict.
                if (fullPath.StartsWith(mpTrimmed, StringComparison.OrdinalIgnoreCase)
                    && (fullPath.Length == mpTrimmed.Length || fullPath[mpTrimmed.Length] == '\\' || fullPath[mpTrimmed.Length] == '/')
                    && mpTrimmed.Length > bestLen)
                {
                    best = inst;
                    bestLen = mpTrimmed.Length;
                }
            }
            return best;
        }

        /// <summary>
        /// Returns the trail's Snapshot() result, or an empty array when no trail exists. It does
        /// not check whether the mount is stored.
        /// </summary>
        public Task<MountAuditEntry[]> GetAuditAsync(MountId id)
        {
            EnsureInitialized();
            if (_auditLogs.TryGetValue(id.Value, out var log))
                return Task.FromResult(log.Snapshot());
            return Task.FromResult(Array.Empty<MountAuditEntry>());
        }

        private async Task StopInstanceAsync(MountId id)
        {
            // TryRemove happens first, so when two calls race for the same id only one of them
            // stops and disposes the instance.
            if (!_activeInstances.TryRemove(id.Value, out var instance)) return;

            // Stop runs before dispose, and failures in either are swallowed so callers such as
            // UpdateAsync and RemoveAsync carry on.
            try { await instance.StopAsync(CancellationToken.None).ConfigureAwait(false); } catch { /* swallow */ }
            try { await instance.DisposeAsync().ConfigureAwait(false); } catch { /* swallow */ }
            _log.LogInformation("Mount {Id} stopped.", id.Value);
        }

        /// <summary>
        /// Counters, error and timestamps come from the live instance. Only CreatedUtc comes from
        /// this service's cache.
        /// </summary>
        private MountState SnapshotState(MountId id, IMountInstance instance)
        {
            DateTime? created = _createdAt.TryGetValue(id.Value, out var c) ? c : (DateTime?)null;
            return new MountState(
                Id: id,
                IsActive: instance.IsActive,
                WriteBackQueueDepth: instance.WriteBackQueueDepth,
                InFlightUploads: instance.InFlightUploads,
                CacheBytesUsed: instance.CacheBytesUsed,
                LastError: instance.LastError)
            {
                CreatedUtc = created,
                MountedSinceUtc = instance.MountedSinceUtc,
                LastErrorUtc = instance.LastErrorUtc,
            };
        }

        /// <summary>
        /// Mounts without a registered instance report DefaultState. This covers mounts never
        /// started, rejected by the factory, or stopped.
        /// </summary>
        private MountState ResolveState(MountId id)
        {
            if (_activeInstances.TryGetValue(id.Value, out var instance))
                return SnapshotState(id, instance);
            return DefaultState(id);
        }

        /// <summary>
        /// Reads the store on every call. The states array lines up with the configs array index by
        /// index.
        /// </summary>
        public async Task<(MountConfig[] Configs, MountState[] States)> ListAsync()
        {
            EnsureInitialized();
            var configs = (await _storage!.Mounts.ToListAsync().ConfigureAwait(false))
                              .Select(s => s.Config).ToArray();
            var states = configs.Select(c => ResolveState(c.Id)).ToArray();
            return (configs, states);
        }

        /// <summary>
        /// Returns (null, null) when the id is not stored; otherwise the config with its state from
        /// ResolveState.
        /// </summary>
        public async Task<(MountConfig? Config, MountState? State)> GetAsync(MountId id)
        {
            EnsureInitialized();
            var sm = await _storage!.Mounts.GetAsync(id.Value).ConfigureAwait(false);
            if (sm is null) return (null, null);
            return (sm.Config, ResolveState(sm.Config.Id));
        }

        public async Task<MountId> AddAsync(AddMountRequest req)
        {
            EnsureInitialized();
            if (req is null) throw new ArgumentNullException(nameof(req));
            // The "N" format gives 32 hex digits with no hyphens. The same string becomes the
            // vault key, so each mount has at most one vault entry.
            var id = new MountId(Guid.NewGuid().ToString("N"));
            var credId = id.Value;

            // Build the persisted config (vault-first: mount stores CredentialId only,
            // never raw AccessKey / SecretKey).
            CredentialBlob? credBlob = null;
            MountConfig config;
            // Only the S3 and WebDAV request subtypes are handled. Any other subtype throws
            // InvalidOperationException before anything is written, and AddHandler maps that to
            // invalidArgument.
            switch (req)
            {
                case AddS3MountRequest s3:
                    config = new S3MountConfig(
                        Id: id,
                        FriendlyName: s3.FriendlyName ?? "(unnamed)",
                        MountPoint: s3.MountPoint,
                        CacheBudgetBytes: s3.CacheBudgetBytes,
                        ReadOnly: s3.ReadOnly,
                        CredentialId: credId,
                        Provider: s3.Provider,
                        Endpoint: s3.Endpoint,
                        Region: s3.Region,
                        Bucket: s3.Bucket,
                        RootPrefix: s3.RootPrefix ?? string.Empty);
                    // A blob is built when either key is non-empty, and both keys are copied as
                    // given.
                    if (!string.IsNullOrEmpty(s3.AccessKey) || !string.IsNullOrEmpty(s3.SecretKey))
                    {
                        credBlob = new CredentialBlob { Kind = "s3", AccessKey = s3.AccessKey, SecretKey = s3.SecretKey };
                    }
                    break;
                case AddWebDavMountRequest dav:
                    config = new WebDavMountConfig(
                        Id: id,
                        FriendlyName: dav.FriendlyName ?? "(unnamed)",
                        MountPoint: dav.MountPoint,
                        CacheBudgetBytes: dav.CacheBudgetBytes,
                        ReadOnly: dav.ReadOnly,
                        CredentialId: credId,
                        BaseUrl: dav.BaseUrl,
                        BasePath: dav.BasePath ?? string.Empty);
                    // Basic and bearer credentials map to distinct Kind tags, null credentials
                    // give no blob, and any other credential subtype throws before anything is
                    // persisted.
                    credBlob = dav.Credentials switch
                    {
                        WebDavBasicCredentials b => new CredentialBlob { Kind = "webdav-basic", Username = b.Username, Password = b.Password },
                        WebDavBearerCredentials t => new CredentialBlob { Kind = "webdav-bearer", Token = t.Token },
                        null => null,
                        _ => throw new InvalidOperationException("Unsupported WebDavCredentials kind: " + dav.Credentials!.GetType().Name),
                    };
                    break;
                default:
                    throw new InvalidOperationException("Unsupported AddMountRequest type: " + req.GetType().Name);
            }

            // If the caller didn't supply credentials, don't create an orphan vault entry.
            // Reset the CredentialId to null so the mount starts without credentials
            // instead of pointing at a vault entry that doesn't exist.
            if (credBlob is not null)
            {
                try
                {
                    // A serialization or vault failure is logged and rethrown before the config is
                    // written. A failed Add therefore leaves no stored mount.
                    var blobBytes = JsonSerializer.SerializeToUtf8Bytes(credBlob, global::Foundation.Shell.Transport.WireJson.Default);
                    _vault.Store(credId, blobBytes);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Mount {Id}: failed to vault credentials; aborting Add.", id.Value);
                    throw;
                }
            }
            else
            {
                _log.LogWarning("Mount {Id}: AddMountRequest carried no credentials; vault entry not created. The mount will not be able to authenticate.", id.Value);
                // The null-forgiving null clears CredentialId. StartInstanceAsync then records the
                // "no CredentialId" warning instead of looking up a missing vault entry.
                config = config with { CredentialId = null! };
            }

            var now = DateTime.UtcNow;
            // Id repeats Config.Id.Value and is the store key that GetAsync and DeleteAsync use.
            var stored = new StoredMount
            {
                Id = id.Value,
                Config = config,
                CreatedAtUtc = now,
                ModifiedAtUtc = now,
            };
            await _storage!.Mounts.PutAsync(stored).ConfigureAwait(false);
            // The cache is filled before the instance starts, so snapshots taken during startup
            // carry CreatedUtc.
            _createdAt[id.Value] = now;
            Audit(id, "info", $"Mount added (kind={config.GetType().Name}, name={config.FriendlyName}, mountPoint={config.MountPoint}).");

            _log.LogInformation("Mount {Id} added (kind={Kind}, name={Name})",
                id.Value, config.GetType().Name, config.FriendlyName);

            // A factory rejection does not undo the Add: the mount stays stored and the id is
            // returned with DefaultState. An exception from StartAsync propagates with the config
            // already stored.
            var instance = await StartInstanceAsync(config).ConfigureAwait(false);
            var state = instance is not null
                ? SnapshotState(id, instance)
                : DefaultState(id);
            // MountAdded fires after the MountStateChanged that StartInstanceAsync already raised
            // for this mount.
            MountAdded?.Invoke(config, state);
            return id;
        }

        /// <summary>
        /// Returns false when the id is not stored, without touching any instance or vault entry.
        /// </summary>
        public async Task<bool> RemoveAsync(MountId id, bool purgeCache)
        {
            EnsureInitialized();
            var sm = await _storage!.Mounts.GetAsync(id.Value).ConfigureAwait(false);
            if (sm is null) return false;

            // Stop the live drive first so the mount point unhooks cleanly.
            await StopInstanceAsync(id).ConfigureAwait(false);

            // Delete the persisted config before the vault entry so any crash mid-way
            // leaves us with an orphan vault entry (worst case) but not an orphan mount.
            await _storage.Mounts.DeleteAsync(id.Value).ConfigureAwait(false);

            // Then drop the vault credential. Wrapped in try/catch so a vault failure
            // doesn't roll back the (already-deleted) config.
            if (!string.IsNullOrEmpty(sm.Config.CredentialId))
            {
                try
                {
                    // A false result means no entry existed, which is logged only at debug level.
                    if (!_vault.Delete(sm.Config.CredentialId))
                        _log.LogDebug("Mount {Id}: no vault entry to delete (already gone).", id.Value);
                }
                catch (Exception ex)
                {
                    _log.LogWarning(ex, "Mount {Id}: vault delete failed; entry may be orphaned in Credential Manager.", id.Value);
                }
            }

            _log.LogInformation("Mount {Id} removed (purgeCache={Purge})", id.Value, purgeCache);
            // The trail and creation time are dropped last, so GetAuditAsync returns an empty
            // array for this id afterwards.
            _auditLogs.TryRemove(id.Value, out _);
            _createdAt.TryRemove(id.Value, out _);
            MountRemoved?.Invoke(id);
            return true;
        }

        /// <summary>
        /// Replaces a mount's configuration. S3 → S3 and WebDav → WebDav
        /// transitions are supported; other request types fail with
        /// InvalidOperationException. CreatedAtUtc is preserved across the update.
        /// </summary>
        public async Task<bool> UpdateAsync(UpdateMountRequest req)
        {
            EnsureInitialized();
            if (req is null) throw new ArgumentNullException(nameof(req));
            // This check duplicates UpdateHandler's, so direct callers get the same argument
            // validation.
            if (req.Id is null || string.IsNullOrEmpty(req.Id.Value))
                throw new ArgumentException("Mount id is required.", nameof(req));

            var sm = await _storage!.Mounts.GetAsync(req.Id.Value).ConfigureAwait(false);
            if (sm is null) return false;

            // Build the replacement credential blob (if any). Credentials are optional on
            // Update — a null value means keep the existing vault entry.
            CredentialBlob? credBlob = null;
            MountConfig newConfig;
            switch (req)
            {
                case UpdateS3MountRequest s3:
                    // The new config reuses the stored CredentialId; a mount added without
                    // credentials (null id) is given its mount id as vault id below when a blob
                    // is supplied.
                    newConfig = new S3MountConfig(
                        Id: req.Id,
                        FriendlyName: s3.FriendlyName ?? sm.Config.FriendlyName,
                        MountPoint: s3.MountPoint,
                        CacheBudgetBytes: s3.CacheBudgetBytes,
                        ReadOnly: s3.ReadOnly,
                        CredentialId: sm.Config.CredentialId, // keep the same vault entry ref
                        Provider: s3.Provider,
                        Endpoint: s3.Endpoint,
                        Region: s3.Region,
                        Bucket: s3.Bucket,
                        RootPrefix: s3.RootPrefix ?? string.Empty);
                    if (!string.IsNullOrEmpty(s3.AccessKey) || !string.IsNullOrEmpty(s3.SecretKey))
                    {
                        // When only an access key is supplied, this throws
                        // InvalidOperationException before the instance is stopped or anything is
                        // written.
                        if (string.IsNullOrEmpty(s3.AccessKey) != string.IsNullOrEmpty(s3.SecretKey))
                        throw new InvalidOperationException("Both AccessKey and SecretKey must be supplied to change credentials, or both omitted to keep the existing vault entry.");
                        credBlob = new CredentialBlob { Kind = "s3", AccessKey = s3.AccessKey, SecretKey = s3.SecretKey };
                    }
                    break;
                case UpdateWebDavMountRequest dav:
                    newConfig = new WebDavMountConfig(
                        Id: req.Id,
                        FriendlyName: dav.FriendlyName ?? sm.Config.FriendlyName,
                        MountPoint: dav.MountPoint,
                        CacheBudgetBytes: dav.CacheBudgetBytes,
                        ReadOnly: dav.ReadOnly,
                        CredentialId: sm.Config.CredentialId,
                        BaseUrl: dav.BaseUrl,
                        BasePath: dav.BasePath ?? string.Empty);
                    // Null credentials keep the existing vault entry. A supplied credential
                    // replaces the stored blob whole, including its Kind.
                    credBlob = dav.Credentials switch
                    {
                        WebDavBasicCredentials b => new CredentialBlob { Kind = "webdav-basic", Username = b.Username, Password = b.Password },
                        WebDavBearerCredentials t => new CredentialBlob { Kind = "webdav-bearer", Token = t.Token },
                        null => null,
                        _ => throw new InvalidOperationException("Unsupported WebDavCredentials kind: " + dav.Credentials!.GetType().Name),
                    };
                    break;
                default:
                    throw new InvalidOperationException("Unsupported UpdateMountRequest type: " + req.GetType().Name);
            }

            // Stop the live instance before touching credentials so the mount doesn't
            // race the credential replace.
            await StopInstanceAsync(req.Id).ConfigureAwait(false);

            // Credentials are replaced only when a blob was supplied; a mount without a vault id
            // gets its mount id as vault id. Otherwise the existing vault entry is left untouched.
            if (credBlob is not null && string.IsNullOrEmpty(newConfig.CredentialId))
                newConfig = newConfig with { CredentialId = req.Id.Value };
            // If this step fails, the instance has already been stopped and the config has not
            // been saved. The mount then stays stopped under its old config while the exception
            // propagates.
            if (credBlob is not null)
            {
                try
                {
                    var blobBytes = JsonSerializer.SerializeToUtf8Bytes(credBlob, global::Foundation.Shell.Transport.WireJson.Default);
                    // CredentialId is non-empty here because of the assignment just above.
                    _vault.Store(newConfig.CredentialId, blobBytes);
                    Audit(req.Id, "info", "Credentials replaced via update.");
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Mount {Id}: failed to replace vault credentials during update.", req.Id.Value);
                    Audit(req.Id, "error", "Vault credential replace failed: " + ex.Message);
                    throw;
                }
            }

            var oldFriendlyName = sm.Config.FriendlyName;
            // The stored record is changed in place, so CreatedAtUtc carries over untouched.
            sm.Config = newConfig;
            sm.ModifiedAtUtc = DateTime.UtcNow;
            await _storage!.Mounts.PutAsync(sm).ConfigureAwait(false);
            _log.LogInformation("Mount {Id} updated (kind={Kind})", req.Id.Value, newConfig.GetType().Name);
            Audit(req.Id, "info", "Configuration updated (mountPoint=" + newConfig.MountPoint + ").");
            // The comparison is ordinal, so a change only in letter case still raises
            // MountRenamed.
            if (!string.Equals(oldFriendlyName, newConfig.FriendlyName, StringComparison.Ordinal))
            {
                MountRenamed?.Invoke(req.Id, newConfig.FriendlyName);
            }

            // The returned instance is ignored. True means the config was saved, not that the
            // mount came up; the outcome reaches subscribers through MountStateChanged and the
            // audit log.
            await StartInstanceAsync(newConfig).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Updates just the friendly (display) name for a mount, without needing
        /// to re-supply credentials or mount point.
        /// </summary>
        public async Task<bool> RenameAsync(MountId id, string newFriendlyName)
        {
            EnsureInitialized();
            // Whitespace-only names are rejected along with null and empty ones.
            if (string.IsNullOrWhiteSpace(newFriendlyName))
                throw new ArgumentException("New friendly name is required.", nameof(newFriendlyName));

            var sm = await _storage!.Mounts.GetAsync(id.Value).ConfigureAwait(false);
            if (sm is null) return false;

            // Copy with the new friendly name on whichever shape is persisted.
            sm.Config = sm.Config switch
            {
                S3MountConfig s3 => s3 with { FriendlyName = newFriendlyName },
                WebDavMountConfig dav => dav with { FriendlyName = newFriendlyName },
                _ => sm.Config,
            };
            // The fallback arm leaves other config types unchanged, yet the method still saves,
            // audits, raises MountRenamed and returns true.
            sm.ModifiedAtUtc = DateTime.UtcNow;
            // A rename neither stops nor restarts the running instance.
            await _storage.Mounts.PutAsync(sm).ConfigureAwait(false);

            _log.LogInformation("Mount {Id} renamed to {Name}", id.Value, newFriendlyName);
            Audit(id, "info", $"Renamed to '{newFriendlyName}'.");
            MountRenamed?.Invoke(id, newFriendlyName);
            return true;
        }

        /// <summary>
        /// Each call builds a new handler. ListAsync's exceptions, including the one from an
        /// uninitialized service, are not caught here.
        /// </summary>
        public RequestHandler ListHandler() =>
            new RequestHandler(async (ctx, ct) =>
            {
                var (configs, states) = await ListAsync().ConfigureAwait(false);
                return RequestResult.Ok(new ListMountsResponse(configs, states));
            });

        public RequestHandler GetHandler() =>
            new RequestHandler(async (ctx, ct) =>
            {
                GetMountRequest req;
                // Deserialization failures keep the transport's own error code and message.
                try { req = ctx.DeserializePayload<GetMountRequest>(); }
                catch (TransportException ex) { return RequestResult.Fail(ex.Code, ex.Message); }

                // The null-conditional check rejects both a null payload and a payload without an
                // id.
                if (req?.Id is null || string.IsNullOrEmpty(req.Id.Value))
                    return RequestResult.Fail("invalidArgument", "MountId is required.");

                var (config, state) = await GetAsync(req.Id).ConfigureAwait(false);
                if (config is null)
                    return RequestResult.Fail("notFound", $"Mount '{req.Id.Value}' not found.");
                // State is non-null whenever config is, because GetAsync resolves a state for
                // every stored mount.
                return RequestResult.Ok(new GetMountResponse(config, state!));
            });

        public RequestHandler AddHandler() =>
            new RequestHandler(async (ctx, ct) =>
            {
                AddMountRequest req;
                try { req = ctx.DeserializePayload<AddMountRequest>(); }
                catch (TransportException ex) { return RequestResult.Fail(ex.Code, ex.Message); }

                if (req is null)
                    return RequestResult.Fail("invalidArgument", "AddMountRequest is required.");
                // MountPoint is checked on the base request type before dispatch, so AddAsync only
                // sees non-empty mount points from this path.
                if (string.IsNullOrEmpty(req.MountPoint))
                    return RequestResult.Fail("invalidArgument", "MountPoint is required.");
                // InvalidOperationException maps to invalidArgument; this includes unsupported
                // request or credential types and the uninitialized-service error. Other failures,
                // such as vault or store errors, map to internal.
                try
                {
                    var id = await AddAsync(req).ConfigureAwait(false);
                    return RequestResult.Ok(new AddMountResponse(id));
                }
                catch (InvalidOperationException ex)
                {
                    return RequestResult.Fail("invalidArgument", ex.Message);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "mounts.add failed");
                    return RequestResult.Fail("internal", ex.Message);
                }
            });

        public RequestHandler RemoveHandler() =>
            new RequestHandler(async (ctx, ct) =>
            {
                RemoveMountRequest req;
                try { req = ctx.DeserializePayload<RemoveMountRequest>(); }
                catch (TransportException ex) { return RequestResult.Fail(ex.Code, ex.Message); }

                if (req?.Id is null || string.IsNullOrEmpty(req.Id.Value))
                    return RequestResult.Fail("invalidArgument", "MountId is required.");
                // Exceptions from RemoveAsync are not caught here.
                var existed = await RemoveAsync(req.Id, req.PurgeCache).ConfigureAwait(false);
                if (!existed)
                    return RequestResult.Fail("notFound", $"Mount '{req.Id.Value}' not found.");
                return RequestResult.Ok(new RemoveMountResponse());
            });

        public RequestHandler UpdateHandler() =>
            new RequestHandler(async (ctx, ct) =>
            {
                UpdateMountRequest req;
                try { req = ctx.DeserializePayload<UpdateMountRequest>(); }
                catch (TransportException ex) { return RequestResult.Fail(ex.Code, ex.Message); }

                if (req is null)
                    return RequestResult.Fail("invalidArgument", "UpdateMountRequest is required.");
                if (req.Id is null || string.IsNullOrEmpty(req.Id.Value))
                    return RequestResult.Fail("invalidArgument", "MountId is required.");
                if (string.IsNullOrEmpty(req.MountPoint))
                    return RequestResult.Fail("invalidArgument", "MountPoint is required.");

                try
                {
                    // Mismatched S3 keys and unsupported types surface as
                    // InvalidOperationException and become invalidArgument. A missing mount
                    // becomes notFound.
                    var ok = await UpdateAsync(req).ConfigureAwait(false);
                    if (!ok)
                        return RequestResult.Fail("notFound", $"Mount '{req.Id.Value}' not found.");
                    return RequestResult.Ok(new UpdateMountResponse());
                }
                catch (InvalidOperationException ex)
                {
                    return RequestResult.Fail("invalidArgument", ex.Message);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "mounts.update failed for {Id}", req.Id.Value);
                    return RequestResult.Fail("internal", ex.Message);
                }
            });

        public RequestHandler GetQueueHandler() =>
            new RequestHandler(async (ctx, ct) =>
            {
                GetMountQueueRequest req;
                try { req = ctx.DeserializePayload<GetMountQueueRequest>(); }
                catch (TransportException ex) { return RequestResult.Fail(ex.Code, ex.Message); }

                if (req?.Id is null || string.IsNullOrEmpty(req.Id.Value))
                    return RequestResult.Fail("invalidArgument", "MountId is required.");

                EnsureInitialized();
                // Stored mounts are checked before the live map, so unknown ids get notFound
                // rather than an empty queue.
                var sm = await _storage!.Mounts.GetAsync(req.Id.Value).ConfigureAwait(false);
                if (sm is null)
                    return RequestResult.Fail("notFound", $"Mount '{req.Id.Value}' not found.");

                // A stored mount with no live instance returns an empty queue instead of an error.
                if (!_activeInstances.TryGetValue(req.Id.Value, out var instance))
                    return RequestResult.Ok(new GetMountQueueResponse(Array.Empty<MountQueueEntry>()));

                try
                {
                    // The request's cancellation token flows into the instance. The snapshot is
                    // then copied element by element into the array the response takes.
                    var snapshot = await instance.GetQueueSnapshotAsync(ct).ConfigureAwait(false);
                    var arr = new MountQueueEntry[snapshot.Count];
                    for (int i = 0; i < snapshot.Count; i++) arr[i] = snapshot[i];
                    return RequestResult.Ok(new GetMountQueueResponse(arr));
                }
                catch (Exception ex)
                {
                    return RequestResult.Fail("internal", ex.Message);
                }
            });

        public RequestHandler GetAuditHandler() =>
            new RequestHandler(async (ctx, ct) =>
            {
                GetMountAuditRequest req;
                try { req = ctx.DeserializePayload<GetMountAuditRequest>(); }
                catch (TransportException ex) { return RequestResult.Fail(ex.Code, ex.Message); }

                if (req?.Id is null || string.IsNullOrEmpty(req.Id.Value))
                    return RequestResult.Fail("invalidArgument", "MountId is required.");

                EnsureInitialized();
                var sm = await _storage!.Mounts.GetAsync(req.Id.Value).ConfigureAwait(false);
                if (sm is null)
                    return RequestResult.Fail("notFound", $"Mount '{req.Id.Value}' not found.");

                // The store check above gives notFound for unknown ids, which GetAuditAsync alone
                // would answer with an empty array.
                var entries = await GetAuditAsync(req.Id).ConfigureAwait(false);
                return RequestResult.Ok(new GetMountAuditResponse(entries));
            });

        public RequestHandler RenameHandler() =>
            new RequestHandler(async (ctx, ct) =>
            {
                RenameMountRequest req;
                try { req = ctx.DeserializePayload<RenameMountRequest>(); }
                catch (TransportException ex) { return RequestResult.Fail(ex.Code, ex.Message); }

                if (req?.Id is null || string.IsNullOrEmpty(req.Id.Value))
                    return RequestResult.Fail("invalidArgument", "MountId is required.");
                if (string.IsNullOrWhiteSpace(req.NewFriendlyName))
                    return RequestResult.Fail("invalidArgument", "NewFriendlyName is required.");

                var ok = await RenameAsync(req.Id, req.NewFriendlyName).ConfigureAwait(false);
                if (!ok)
                    return RequestResult.Fail("notFound", $"Mount '{req.Id.Value}' not found.");
                return RequestResult.Ok(new RenameMountResponse());
            });

        public SubscriptionHandler SubscribeHandler() =>
            new SubscriptionHandler((ctx, ct) =>
            {
                // Each subscription gets its own four delegates. Pushes are fire-and-forget with
                // CancellationToken.None, so the code raising an event never waits on the
                // subscriber, and push faults are not observed here.
                Action<MountConfig, MountState> onAdded = (c, s) =>
                    _ = ctx.PushEventAsync("mounts.added", new MountAddedEvent(c, s), CancellationToken.None);
                Action<MountId> onRemoved = id =>
                    _ = ctx.PushEventAsync("mounts.removed", new MountRemovedEvent(id), CancellationToken.None);
                Action<MountId, string> onRenamed = (id, name) =>
                    _ = ctx.PushEventAsync("mounts.renamed", new MountRenamedEvent(id, name), CancellationToken.None);
                Action<MountState> onStateChanged = state =>
                    _ = ctx.PushEventAsync("mounts.stateChanged", new MountStateChangedEvent(state), CancellationToken.None);

                MountAdded += onAdded;
                MountRemoved += onRemoved;
                MountRenamed += onRenamed;
                MountStateChanged += onStateChanged;

                // The handlers are detached only when the connection's ClosedToken fires. Until
                // then every event is forwarded to this subscriber.
                ctx.ClosedToken.Register(() =>
                {
                    MountAdded -= onAdded;
                    MountRemoved -= onRemoved;
                    MountRenamed -= onRenamed;
                    MountStateChanged -= onStateChanged;
                });

                // Completes synchronously with the subscription id; events flow afterwards through
                // the delegates registered above.
                return Task.FromResult(SubscriptionResult.Ok(
                    new SubscribeMountsResponse(ctx.SubscriptionId)));
            });

        private void EnsureInitialized()
        {
            // Public methods and handlers that touch the store call this first;
            // InvalidOperationException is the signal that InitializeAsync has not succeeded.
            if (!_initialized) throw new InvalidOperationException("MountManagerService.InitializeAsync must be called before use.");
        }

        /// <summary>
        /// Inactive state with zero counters, no error and no timestamps except CreatedUtc from the
        /// cache.
        /// </summary>
        private MountState DefaultState(MountId id) => new(
            Id: id,
            IsActive: false,
            WriteBackQueueDepth: 0,
            InFlightUploads: 0,
            CacheBytesUsed: 0,
            LastError: null)
        {
            CreatedUtc = _createdAt.TryGetValue(id.Value, out var c) ? c : null,
        };

        /// <summary>
        /// Stops and disposes each registered instance directly, then clears the map and disposes
        /// the storage. Every failure is swallowed so teardown runs to the end.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // Stop every running instance before tearing the storage down so
            // unmount/cleanup runs cleanly.
            var instances = _activeInstances.ToArray();
            foreach (var kv in instances)
            {
                try { await kv.Value.StopAsync(CancellationToken.None).ConfigureAwait(false); } catch { /* swallow */ }
                try { await kv.Value.DisposeAsync().ConfigureAwait(false); } catch { /* swallow */ }
            }
            _activeInstances.Clear();
            // The storage is disposed last, after every instance has been stopped.
            try { _storage?.Dispose(); } catch { /* swallow */ }
        }
    }
}
