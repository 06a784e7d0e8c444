using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Mounts;
using Foundation.Shell.Contracts.V1.Wire;
using Foundation.Shell.Contracts.V1.Volumes;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Ui;

/// <summary>
/// Singleton UI session that owns the named-pipe connection to the engine
/// and exposes the volume list (initial snapshot + change events) to the UI.
/// If the engine isn't already running, the UI spawns it on first init and
/// polls until it answers on the pipe.
/// </summary>
public sealed class EngineSession : INotifyPropertyChanged, IAsyncDisposable
{
    public static EngineSession Instance { get; } = new();

    private const string ClientName = "Foundation.Shell.Ui";
    private const string ClientVersion = "0.1.0";

    private EngineSession() { }

    private string _status = "Starting…";

    public ObservableCollection<VolumeRow> Volumes { get; } = new();

    public string Status
    {
        get => _status;
        private set { if (_status != value) { _status = value; OnPropertyChanged(); } }
    }

    private bool _isInitialized;

    /// <summary>
    /// True only after the engine handshake + initial volume listing + subscription succeed.
    /// </summary>
    public bool IsInitialized
    {
        get => _isInitialized;
        private set { if (_isInitialized != value) { _isInitialized = value; OnPropertyChanged(); } }
    }

    private bool _isFaulted;

    /// <summary>
    /// True if initialization failed and the UI couldn't connect to the engine.
    /// </summary>
    public bool IsFaulted
    {
        get => _isFaulted;
        private set { if (_isFaulted != value) { _isFaulted = value; OnPropertyChanged(); } }
    }

    private readonly object _initLock = new();
    private Task? _initTask;
    private NamedPipeClientTransport? _transport;
    private IClientSubscription? _volumesSubscription;
    private CancellationTokenSource? _eventReaderCts;
    private Task? _eventReaderTask;
    private IClientSubscription? _mountsSubscription;
    private CancellationTokenSource? _mountsReaderCts;
    private Task? _mountsReaderTask;

    // Per-mount queue depth tracking. Updated from mount added/stateChanged
    // events; the visible QueueStatus is aggregated across all mounts.
    private readonly Dictionary<string, (int Queue, int InFlight)> _mountCounts = new();

    private string _queueStatus = string.Empty;
    public string QueueStatus { get => _queueStatus; private set { if (_queueStatus != value) { _queueStatus = value; OnPropertyChanged(); } } }

    /// <summary>
    /// Ensures the engine is running and the initial state has been loaded.
    /// Subsequent calls are no-ops; safe to call from window constructors.
    /// </summary>
    public Task EnsureInitializedAsync()
    {
        // Lock-free fast path: once _initTask is set it is never cleared, so every later call
        // returns the same task, including a faulted one. A failed init is not retried by calling
        // again.
        if (_initTask is { } existing) { return existing; }

        lock (_initLock)
        {
            // Re-check under the lock so two racing first callers start InitializeCoreAsync only
            // once.
            if (_initTask is { } existing2) { return existing2; }
            // InitializeCoreAsync runs synchronously up to its first await while the lock is held.
            // Its first step hops to the dispatcher, so nothing slow runs inside the lock.
            _initTask = InitializeCoreAsync();
            return _initTask;
        }
    }

    /// <summary>
    /// Runs the action inline when there is no WPF application or when already on the UI thread.
    /// Otherwise it queues it on the dispatcher, and the returned task completes when the action
    /// has run.
    /// </summary>
    private static Task OnDispatcherAsync(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is null || dispatcher.CheckAccess())
        {
            action();
            return Task.CompletedTask;
        }

        return dispatcher.InvokeAsync(action).Task;
    }

    private async Task InitializeCoreAsync()
    {
        try
        {
            await OnDispatcherAsync(() => Status = "Connecting to engine…");
            _transport = await ConnectOrSpawnAsync();

            await OnDispatcherAsync(() => Status = "Listing volumes…");
            var response = await _transport.RequestAsync<ListVolumesRequest, ListVolumesResponse>(
                "volumes.list", new ListVolumesRequest());

            await OnDispatcherAsync(() =>
            {
                Volumes.Clear();
                if (response?.Volumes is not null)
                {
                    foreach (var v in response.Volumes)
                    {
                        Volumes.Add(VolumeRow.From(v));
                    }
                }
            });

            await OnDispatcherAsync(() => Status = "Subscribing…");
            var sub = await _transport.SubscribeAsync<SubscribeVolumesRequest, SubscribeVolumesResponse>(
                "volumes.subscribe", new SubscribeVolumesRequest());
            _volumesSubscription = sub.Subscription;
            _eventReaderCts = new CancellationTokenSource();
            _eventReaderTask = Task.Run(() => ReadVolumeEventsAsync(sub.Subscription, _eventReaderCts.Token));

            // Subscribe to Foundation-mount lifecycle events so the source-group
            // classifier flips mounts between Foundation/User without a full restart.
            // If the call fails, a warning is logged and queue status stays disabled.
            try
            {
                // Seed Foundation mount paths from the current mount list so the
                // volume rows are classified immediately.
                bool seeded = false;
                // A failed mounts.list is logged at debug level only. The subscription below is
                // still attempted, and paths can still arrive later through mounts.added events.
                try
                {
                    var mounts = await _transport.RequestAsync<ListMountsRequest, ListMountsResponse>(
                        "mounts.list", new ListMountsRequest());
                    if (mounts?.Mounts is not null)
                    {
                        // Seed Foundation mount paths too, so the volume list's
                        // Foundation/User classifier has them on first init.
                        lock (_foundationMountPaths)
                        {
                            foreach (var cfg in mounts.Mounts)
                            {
                                if (cfg?.Id is { } id && !string.IsNullOrEmpty(cfg.MountPoint))
                                {
                                    // Keyed by mount id, so a repeated id overwrites the old path
                                    // instead of adding a duplicate.
                                    _foundationMountPaths[id.Value] = cfg.MountPoint;
                                }
                            }
                        }

                        // We don't have the live MountState snapshot here — the
                        // earlier mounts.list seed is for path classification.
                        // The stateful queue counts arrive via stateChanged
                        // events; just trigger the classifier re-run now.
                        seeded = true;
                    }
                }
                catch (Exception seedEx)
                {
                    Foundation.Logger.GetCommonLogger()
                        .LogDebug($"[EngineSession] ListMounts seed failed: {seedEx.Message}");
                }

                // Volume rows were filled before the seed, so labels are recomputed once the paths
                // are known. Listeners are told as well, and their exceptions are swallowed.
                if (seeded)
                {
                    await OnDispatcherAsync(() =>
                    {
                        try
                        {
                            RecomputeGroupLabels();
                            FoundationMountPathsChanged?.Invoke();
                        }
                        catch { /* subscriber-side errors aren't fatal */ }
                    });
                }

                // Subscribe to per-mount events, which carry the queue/inFlight
                // numbers for each mount.
                var perMountSub = await _transport.SubscribeAsync<SubscribeMountsRequest, SubscribeMountsResponse>(
                    "mounts.subscribe", new SubscribeMountsRequest());
                _mountsSubscription = perMountSub.Subscription;
                _mountsReaderCts = new CancellationTokenSource();
                // Starts only after the seed, so a mounts.added event for an already-seeded mount
                // just overwrites the same id.
                _mountsReaderTask = Task.Run(() => ReadMountEventsAsync(perMountSub.Subscription, _mountsReaderCts.Token));
            }
            catch (Exception subEx)
            {
                Foundation.Logger.GetCommonLogger()
                    .LogWarning($"[EngineSession] Mounts subscription failed (queue status disabled): {subEx.Message}");
            }

            // The status text and the initialized flag are set together on the UI thread, after
            // all optional steps have either run or failed.
            await OnDispatcherAsync(() =>
            {
                UpdateConnectedStatus();
                IsInitialized = true;
            });
        }
        catch (Exception ex)
        {
            Foundation.Logger.GetCommonLogger()
                .LogError($"[EngineSession] Initialize failed: {ex.Message}");
            await OnDispatcherAsync(() =>
            {
                Status = $"Error: {ex.Message}";
                IsFaulted = true;
            });
        }
    }

    /// <summary>
    /// Mount IDs that currently have pending or in-flight uploads.
    /// </summary>
    public IReadOnlyCollection<string> ActiveQueueMountIds
    {
        get
        {
            // Returns a snapshot copy, so callers can enumerate it while events keep changing
            // _mountCounts. UpdateMountCount removes mounts whose counts are both zero, so only
            // mounts with pending or in-flight uploads remain.
            var ids = new List<string>(_mountCounts.Count);
            foreach (var key in _mountCounts.Keys)
            {
                ids.Add(key);
            }
            return ids;
        }
    }

    /// <summary>
    /// Fetch the engine's current per-mount pending queue. Returns empty
    /// on transport error rather than throwing.
    /// </summary>
    public async Task<MountQueueEntry[]> GetMountQueueAsync(string mountId)
    {
        // The field is read once into a local, so a concurrent DisposeAsync that nulls _transport
        // can't make this call null mid-flight.
        var transport = _transport;
        if (transport is null || string.IsNullOrEmpty(mountId)) { return Array.Empty<MountQueueEntry>(); }
        try
        {
            var response = await transport.RequestAsync<GetMountQueueRequest, GetMountQueueResponse>(
                "mounts.getQueue", new GetMountQueueRequest(new MountId(mountId)));
            return response?.Entries ?? Array.Empty<MountQueueEntry>();
        }
        catch (Exception ex)
        {
            Foundation.Logger.GetCommonLogger()
                .LogWarning($"[EngineSession] GetMountQueueAsync({mountId}) failed: {ex.Message}");
            return Array.Empty<MountQueueEntry>();
        }
    }

    private async Task ReadVolumeEventsAsync(IClientSubscription sub, CancellationToken ct)
    {
        try
        {
            // Events are read on a pool thread. Each one is applied on the UI thread and awaited
            // before the next is read, which keeps them in order.
            await foreach (var ev in sub.Events.WithCancellation(ct))
            {
                // Dispatcher hop: Volumes is an ObservableCollection bound directly
                // to ListBox.ItemsSource, which requires UI-thread mutation.
                var captured = ev;
                // If there is no Application or Dispatcher, the null-conditional yields null and
                // awaiting it throws. The catch below then ends the reader.
                await Application.Current?.Dispatcher?.InvokeAsync(() => ApplyEvent(captured));
            }
        }
        catch (OperationCanceledException) { /* normal shutdown */ }
        catch (Exception ex)
        {
            Foundation.Logger.GetCommonLogger()
                .LogWarning($"[EngineSession] Volume subscription ended: {ex.Message}");
            try { await Application.Current?.Dispatcher?.InvokeAsync(() => Status = $"Volume subscription ended: {ex.Message}"); }
            catch (Exception dispEx)
            {
                Foundation.Logger.GetCommonLogger()
                    .LogDebug($"[EngineSession] Dispatcher unreachable while reporting subscription end: {dispEx.Message}");
            }
        }
    }

    private void ApplyEvent(SubscriptionEvent ev)
    {
        try
        {
            switch (ev.EventType)
            {
                case "volumes.added":
                {
                    var added = ev.DeserializePayload<VolumeAddedEvent>();
                    // An add is ignored when the id is already present. This covers a volume that
                    // appeared both in the initial list and in an early event.
                    if (Volumes.All(r => r.Id != added!.Volume.Id.Value))
                    {
                        Volumes.Add(VolumeRow.From(added!.Volume));
                    }
                    break;
                }

                case "volumes.removed":
                {
                    var removed = ev.DeserializePayload<VolumeRemovedEvent>();
                    // A removal for an unknown id is a no-op.
                    var existing = Volumes.FirstOrDefault(r => r.Id == removed!.Id.Value);
                    if (existing is not null) { Volumes.Remove(existing); }
                    break;
                }

                case "volumes.changed":
                {
                    var changed = ev.DeserializePayload<VolumeChangedEvent>()!;
                    var idx = -1;
                    for (var i = 0; i < Volumes.Count; i++)
                    {
                        if (Volumes[i].Id == changed.Volume.Id.Value) { idx = i; break; }
                    }
                    // The existing row is updated in place rather than replaced, so bindings and
                    // the selection on that row survive.
                    if (idx >= 0) { Volumes[idx].UpdateFrom(changed.Volume); }
                    break;
                }
            }

            // Runs after every volume event, which also re-runs the Foundation/User
            // classification. A bad payload skips it, and the status shows the error instead.
            UpdateConnectedStatus();
        }
        catch (Exception ex)
        {
            // Deserialize results are dereferenced with '!', so a null payload ends up here as a
            // NullReferenceException instead of crashing the dispatcher.
            Status = $"Bad volume event: {ex.Message}";
        }
    }

    // ---- mount subscription ----

    private async Task ReadMountEventsAsync(IClientSubscription sub, CancellationToken ct)
    {
        try
        {
            await foreach (var ev in sub.Events.WithCancellation(ct))
            {
                var captured = ev;
                await Application.Current.Dispatcher.InvokeAsync(() => ApplyMountEvent(captured));
            }
        }
        catch (OperationCanceledException) { /* normal shutdown */ }
        catch (Exception ex)
        {
            Foundation.Logger.GetCommonLogger()
                .LogWarning($"[EngineSession] Mount subscription ended: {ex.Message}");
        }
    }

    // Track engine-side Foundation mount paths so the volume list can tell
    // Foundation-managed mounts from user volumes. The engine maintains the
    // definitive set; the UI mirrors it here for classification purposes.
    private readonly Dictionary<string, string> _foundationMountPaths = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Raised on the UI thread when the Foundation mount path set changes
    /// (mounts.added / mounts.removed engine events). Subscribers should
    /// re-classify their volume rows via <see cref="IsFoundationMountPath"/>.
    /// </summary>
    public event Action? FoundationMountPathsChanged;

    /// <summary>
    /// Returns true if the given path falls under a Foundation-managed mount.
    /// Case-insensitive prefix match accounting for trailing-slash differences.
    /// </summary>
    public bool IsFoundationMountPath(string path)
    {
        if (string.IsNullOrEmpty(path)) { return false; }
        lock (_foundationMountPaths)
        {
            // Each mount path and the queried path have trailing separators trimmed before
            // comparing. For example, mount "D:\Cloud\" matches "D:\Cloud", "d:\cloud\" and
            // "D:\Cloud\a.txt". "D:\CloudX" does not match, because a separator is required after
            // the prefix.
            foreach (var mountPath in _foundationMountPaths.Values)
            {
                if (string.IsNullOrEmpty(mountPath)) { continue; }
                var mp = mountPath.TrimEnd('\\', '/');
                var p = path.TrimEnd('\\', '/');
                if (string.Equals(mp, p, StringComparison.OrdinalIgnoreCase)) { return true; }
                if (path.StartsWith(mp + "\\", StringComparison.OrdinalIgnoreCase)) { return true; }
                if (path.StartsWith(mp + "/", StringComparison.OrdinalIgnoreCase)) { return true; }
            }
            return false;
        }
    }

    private void ApplyMountEvent(SubscriptionEvent ev)
    {
        // Each mount state event carries the same MountState DTO with
        // the current queue/inFlight counters for that one mount. We
        // update the per-mount count table, recompute the aggregated
        // QueueStatus, AND maintain the Foundation-mount-paths cache used
        // by the volume-list group classifier.
        try
        {
            switch (ev.EventType)
            {
                case "mounts.added":
                {
                    var added = ev.DeserializePayload<MountAddedEvent>()!;
                    // Counts are updated even when the config has no usable mount point, so such a
                    // mount still shows in QueueStatus.
                    UpdateMountCount(added.InitialState);
                    if (added.Config?.Id != null && !string.IsNullOrEmpty(added.Config.MountPoint))
                    {
                        lock (_foundationMountPaths)
                        {
                            _foundationMountPaths[added.Config.Id.Value] = added.Config.MountPoint;
                        }
                        // Re-classify group labels on the UI thread.
                        try
                        {
                            // This handler already runs on the UI thread through the dispatcher,
                            // so rows can be relabelled directly.
                            RecomputeGroupLabels();
                            FoundationMountPathsChanged?.Invoke();
                        }
                        catch { /* best-effort */ }
                    }
                    break;
                }
                case "mounts.removed":
                {
                    var removed = ev.DeserializePayload<MountRemovedEvent>()!;
                    if (removed.Id != null)
                    {
                        // The count is dropped first so the totals shown no longer include a mount
                        // that is gone.
                        _mountCounts.Remove(removed.Id.Value);
                        RecomputeQueueStatus();
                        bool removedPath;
                        lock (_foundationMountPaths)
                        {
                            removedPath = _foundationMountPaths.Remove(removed.Id.Value);
                        }
                        // Listeners are notified only if a path was actually known for this id.
                        // Group labels are not recomputed here; they are refreshed on the next
                        // UpdateConnectedStatus or by listeners.
                        if (removedPath)
                        {
                            try { FoundationMountPathsChanged?.Invoke(); } catch { /* best-effort */ }
                        }
                    }
                    break;
                }
                case "mounts.stateChanged":
                {
                    var stateChanged = ev.DeserializePayload<MountStateChangedEvent>()!;
                    UpdateMountCount(stateChanged.State);
                    break;
                }
            }
        }
        catch
        {
            // Queue count display is best-effort; an un-parseable event
            // shouldn't blow up the UI.
        }
    }

    private void UpdateMountCount(MountState? state)
    {
        if (state?.Id is null) { return; }
        var queue = state.WriteBackQueueDepth;
        var inFlight = state.InFlightUploads;
        // Idle mounts are removed instead of stored as (0, 0). That keeps ActiveQueueMountIds
        // limited to busy mounts and lets the status go blank.
        if (queue == 0 && inFlight == 0)
        {
            _mountCounts.Remove(state.Id.Value);
        }
        else
        {
            _mountCounts[state.Id.Value] = (queue, inFlight);
        }
        RecomputeQueueStatus();
    }

    private void RecomputeQueueStatus()
    {
        var totalQueue = 0;
        var totalInFlight = 0;
        foreach (var (q, f) in _mountCounts.Values)
        {
            totalQueue += q;
            totalInFlight += f;
        }

        if (totalQueue == 0 && totalInFlight == 0)
        {
            QueueStatus = string.Empty;
            return;
        }

        // For example, totals of 3 queued and 1 in flight give "3 pending · 1 uploading". 0 queued
        // and 2 in flight give just "2 uploading".
        var queuePart = totalQueue > 0 ? $"{totalQueue} pending" : null;
        var uploadPart = totalInFlight > 0 ? $"{totalInFlight} uploading" : null;
        QueueStatus = string.Join(" · ", new[] { queuePart, uploadPart }.Where(s => s is not null));
    }

    private void UpdateConnectedStatus()
    {
        var n = Volumes.Count;
        Status = n == 1 ? "1 volume" : $"{n} volumes";

        // Re-classify on every refresh so Foundation mounts that arrive late
        // (engine still enumerating when the UI subscribes) don't stick as User.
        RecomputeGroupLabels();
    }

    private void RecomputeGroupLabels()
    {
        foreach (var row in Volumes)
        {
            if (row is null) { continue; }
            // Each row takes a lock for every path check. The labels depend on the current
            // _foundationMountPaths contents.
            row.GroupLabel = VolumeRow.GroupFor(row.Kind, IsFoundationMountPath(row.Path));
        }
    }

    private async Task<NamedPipeClientTransport> ConnectOrSpawnAsync()
    {
        // Fast path: already running.
        var existing = await TryConnectAsync();
        // An engine that is already running is reused, and no second process is started.
        if (existing is not null) { return existing; }

        // Engine not running → spawn it and retry until it answers.
        var enginePath = FindEngineExe()
            ?? throw new InvalidOperationException(
                "Foundation.Shell.Engine.exe not found alongside the UI or in the dev bin path. Build the solution and try again.");

        await OnDispatcherAsync(() => Status = "Spawning engine…");

        try
        {
            // Inherit the UI's log directory into the engine so a spawned engine
            // writes its diagnostics into the same place as the UI. The engine
            // runs without a console window.
            using var engineProcess = Process.Start(new ProcessStartInfo
            {
                FileName = enginePath,
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                Environment = { ["FOUNDATION_SHELL_LOG_DIR"] = AppPaths.EnsureLogDirectory() },
            });
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException($"Failed to spawn engine: {ex.Message}", ex);
        }

        // Poll the pipe up to 8 seconds (64 × 125ms) for the engine to come up.
        for (var attempt = 0; attempt < 64; attempt++)
        {
            await Task.Delay(125);
            // Until the engine writes its token file, TryConnectAsync returns null, so each
            // attempt just waits and tries again.
            var connected = await TryConnectAsync();
            if (connected is not null) { return connected; }
        }

        throw new TimeoutException("Engine spawned but did not respond on the named pipe within 8 seconds.");
    }

    /// <summary>
    /// Attempt a single pipe handshake against a running engine. Returns null when
    /// nothing is listening on the pipe (the normal signal "engine not running yet").
    /// </summary>
    private async Task<NamedPipeClientTransport?> TryConnectAsync()
    {
        string? token;
        // A missing token file means "not running". Other exceptions from reading it propagate and
        // fail init.
        try { token = EngineDiscovery.ReadStoredToken(); }
        catch (FileNotFoundException)
        {
            // Engine hasn't published a token yet → not running.
            return null;
        }

        var client = new NamedPipeClientTransport("Foundation.Shell.Engine.v1");
        try
        {
            // The client offers only protocol version 1. A TransportException, including a refused
            // handshake, is treated the same as no engine running.
            await client.ConnectAsync(new SessionHandshake(new[] { 1 }, ClientName, ClientVersion, token));
            return client;
        }
        catch (TransportException tex)
        {
            // Engine refused or didn't carry a compatible protocol → not usable.
            Foundation.Logger.GetCommonLogger()
                .LogDebug($"[EngineSession] Engine connect handshake failed: {tex.Message}");
            // A failed client is disposed so it doesn't hold a pipe handle across the retries in
            // the polling loop.
            try { await client.DisposeAsync(); }
            catch (Exception ex)
            {
                Foundation.Logger.GetCommonLogger()
                    .LogDebug($"[EngineSession] Disposing failed-connect client: {ex.Message}");
            }
            return null;
        }
    }

    private static string? FindEngineExe()
    {
        // Locations are searched in order: an Engine subfolder, then beside the UI, then the Debug
        // build outputs of the sibling project.
        var appDir = AppContext.BaseDirectory;

        // Installed layout: the engine may live in an Engine\ subfolder
        // rather than alongside the UI.
        var engineSubdir = Path.Combine(appDir, "Engine", "Foundation.Shell.Engine.exe");
        if (File.Exists(engineSubdir)) { return engineSubdir; }

        var alongside = Path.Combine(appDir, "Foundation.Shell.Engine.exe");
        if (File.Exists(alongside)) { return alongside; }

        // Dev: UI runs from src/Foundation.Shell.Ui/bin/<cfg>/<tfm>/, engine
        // builds into src/Foundation.Shell.Engine/bin/<cfg>/<tfm>/.
        var candidates = new[]
        {
            Path.GetFullPath(Path.Combine(appDir, "..", "..", "..", "..", "Foundation.Shell.Engine", "bin", "Debug", "net10.0-windows", "Foundation.Shell.Engine.exe")),
            Path.GetFullPath(Path.Combine(appDir, "..", "..", "..", "..", "Foundation.Shell.Engine", "bin", "Debug", "net10.0",         "Foundation.Shell.Engine.exe")),
        };
        foreach (var c in candidates) { if (File.Exists(c)) { return c; } }

        return null;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public IClientTransport? Transport => _transport;

    public async ValueTask DisposeAsync()
    {
        var log = Foundation.Logger.GetCommonLogger();
        // Readers are cancelled first. Subscriptions are then disposed, then the readers are
        // awaited, then the transport is disposed. Disposing the transport earlier could fault a
        // reader that is still reading.
        try { _eventReaderCts?.Cancel(); } catch (Exception ex) { log.LogDebug($"[EngineSession] _eventReaderCts.Cancel: {ex.Message}"); }
        try { _mountsReaderCts?.Cancel(); } catch (Exception ex) { log.LogDebug($"[EngineSession] _mountsReaderCts.Cancel: {ex.Message}"); }
        if (_volumesSubscription is not null)
        {
            try { await _volumesSubscription.DisposeAsync(); }
            catch (Exception ex) { log.LogDebug($"[EngineSession] volumes subscription dispose: {ex.Message}"); }
            _volumesSubscription = null;
        }
        if (_mountsSubscription is not null)
        {
            try { await _mountsSubscription.DisposeAsync(); }
            catch (Exception ex) { log.LogDebug($"[EngineSession] mounts subscription dispose: {ex.Message}"); }
            _mountsSubscription = null;
        }
        if (_eventReaderTask is not null)
        {
            // Reader tasks swallow cancellation themselves, so this await normally completes
            // quietly.
            try { await _eventReaderTask; }
            catch (Exception ex) { log.LogDebug($"[EngineSession] _eventReaderTask: {ex.Message}"); }
            _eventReaderTask = null;
        }
        if (_mountsReaderTask is not null)
        {
            try { await _mountsReaderTask; }
            catch (Exception ex) { log.LogDebug($"[EngineSession] _mountsReaderTask: {ex.Message}"); }
            _mountsReaderTask = null;
        }
        if (_transport is not null)
        {
            try { await _transport.DisposeAsync(); }
            catch (Exception ex) { log.LogDebug($"[EngineSession] transport dispose: {ex.Message}"); }
            _transport = null;
        }
        // The token sources are disposed only after their reader tasks have finished, so no reader
        // observes a disposed token.
        _eventReaderCts?.Dispose();
        _mountsReaderCts?.Dispose();
    }
}
