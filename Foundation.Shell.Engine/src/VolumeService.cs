/*
 * Tracks the machine's drives by polling DriveInfo.GetDrives. Start takes a silent first snapshot,
 * then runs a background loop that re-reads the drives every interval, five seconds by default.
 * Each refresh maps drives to descriptors keyed by a derived id, diffs them against the previous
 * snapshot under a lock, and raises Added, Removed and Changed after releasing it. List returns a
 * copy of the latest snapshot, and DisposeAsync cancels and awaits the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Shell.Contracts.V1.Common;
using Microsoft.Extensions.Logging;

namespace Foundation.Shell.Engine;

public sealed class VolumeService : IAsyncDisposable
{
    private readonly TimeSpan _pollInterval;
    private readonly ILogger _log;
    private CancellationTokenSource? _cts;
    private Task? _pollLoop;
    private readonly object _lock = new();
    /// <summary>
    /// Replaced wholesale on each refresh rather than mutated, and read or swapped only under
    /// _lock.
    /// </summary>
    private Dictionary<string, VolumeDescriptor> _current = new();

    public VolumeService(TimeSpan? pollInterval = null, ILogger<VolumeService>? logger = null)
    {
        _pollInterval = pollInterval ?? TimeSpan.FromSeconds(5);
        _log = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<VolumeService>.Instance;
    }

    public event Action<VolumeDescriptor>? Added;
    public event Action<VolumeId>? Removed;
    public event Action<VolumeDescriptor>? Changed;

    /// <summary>
    /// Begin polling. Performs an initial snapshot synchronously so consumers
    /// can immediately call <see cref="List"/>.
    /// </summary>
    public void Start(CancellationToken parentCt = default)
    {
        // A second Start is ignored. The parent token is linked, so cancelling it also ends the
        // loop.
        if (_cts is not null) return;
        _cts = CancellationTokenSource.CreateLinkedTokenSource(parentCt);
        // A failure here propagates out of Start before the loop is launched, whereas failures
        // inside the loop are logged and retried.
        Refresh(suppressEvents: true);
        _pollLoop = Task.Run(() => PollLoopAsync(_cts.Token));
    }

    public IReadOnlyList<VolumeDescriptor> List()
    {
        lock (_lock) return _current.Values.ToArray();
    }

    private async Task PollLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            // Waiting first means the snapshot from Start is not repeated straight away;
            // cancellation during the wait ends the loop.
            try { await Task.Delay(_pollInterval, ct).ConfigureAwait(false); }
            catch (OperationCanceledException) { break; }

            try { Refresh(suppressEvents: false); }
            catch (Exception ex) { _log.LogDebug(ex, "Volume polling refresh failed (will retry)."); }
        }
    }

    private void Refresh(bool suppressEvents)
    {
        // Drives are read and mapped outside the lock; if two drives map to the same id, the later
        // one wins.
        var next = new Dictionary<string, VolumeDescriptor>();
        foreach (var di in DriveInfo.GetDrives())
        {
            var v = MapDrive(di);
            next[v.Id.Value] = v;
        }

        var added = new List<VolumeDescriptor>();
        var removed = new List<VolumeId>();
        var changed = new List<VolumeDescriptor>();

        lock (_lock)
        {
            // The first snapshot fires no events, so subscribers only see later differences.
            if (suppressEvents) { _current = next; return; }

            foreach (var (id, v) in next)
            {
                // A drive counts as changed when Equals reports that its old and new descriptors
                // differ.
                if (!_current.TryGetValue(id, out var prev)) added.Add(v);
                else if (!Equals(prev, v)) changed.Add(v);
            }
            foreach (var id in _current.Keys)
            {
                if (!next.ContainsKey(id)) removed.Add(new VolumeId(id));
            }
            _current = next;
        }

        // Events fire outside the lock, in the order added, removed, changed, so handlers can call
        // List without deadlocking.
        foreach (var v in added) Added?.Invoke(v);
        foreach (var id in removed) Removed?.Invoke(id);
        foreach (var v in changed) Changed?.Invoke(v);
    }

    private static VolumeDescriptor MapDrive(DriveInfo d)
    {
        var name = d.Name;
        // "C:\" gives "local-C_" and "/mnt/data" gives "local-_mnt_data". "/" trims to nothing and
        // falls back to "local-root".
        var stableId = name.TrimEnd('\\').TrimEnd('/').Replace('\\', '_').Replace('/', '_').Replace(':', '_');
        var id = new VolumeId("local-" + stableId);
        if (string.IsNullOrEmpty(id.Value) || id.Value == "local-") id = new VolumeId("local-root");

        var kind = MapKind(d.DriveType);

        string? label = null;
        long? total = null, free = null;
        bool isOptical = false;
        try
        {
            // Label, sizes and the optical flag are read only for ready drives, and any exception
            // leaves them null or false. A not-ready optical drive therefore still has kind
            // LocalOptical but an isOptical of false.
            if (d.IsReady)
            {
                label = d.VolumeLabel;
                total = d.TotalSize;
                free = d.AvailableFreeSpace;
                isOptical = d.DriveType == DriveType.CDRom;
            }
        }
        catch { /* ignore disk-not-ready */ }

        var mount = MapMount(d, label);

        var display = BuildDisplayName(d, label);

        return new VolumeDescriptor(id, kind, display, name, mount, total, free, isOptical, FoundationMountId: null);
    }

    private static VolumeKind MapKind(DriveType t) => t switch
    {
        DriveType.Fixed      => VolumeKind.LocalFixed,
        DriveType.Removable  => VolumeKind.LocalRemovable,
        DriveType.CDRom      => VolumeKind.LocalOptical,
        DriveType.Network    => VolumeKind.NetworkShare,
        DriveType.Ram        => VolumeKind.Ramdisk,
        _                    => VolumeKind.Unknown,
    };

    private static PlatformMount MapMount(DriveInfo d, string? label)
    {
        var name = d.Name;
        // "D:\" becomes drive letter "D". "\\srv\share\" splits into server "srv" and share
        // "share", with an empty share when there is no second part. Anything else is a Unix mount
        // with trailing '/' trimmed, except for "/" itself.
        if (name.Length >= 2 && name[1] == ':')
            return new WindowsDriveLetter(name.Substring(0, 1).ToUpperInvariant(), null, label);

        if (name.StartsWith("\\\\"))
        {
            var stripped = name.Trim('\\');
            var firstSlash = stripped.IndexOf('\\');
            var server = firstSlash > 0 ? stripped.Substring(0, firstSlash) : stripped;
            var share  = firstSlash > 0 ? stripped.Substring(firstSlash + 1) : "";
            return new WindowsUnc(server, share, label);
        }

        string? fmt = null;
        // Reading the file-system format can throw, in which case the format stays null.
        try { fmt = d.DriveFormat; } catch { }
        return new UnixMount(name.Length > 1 ? name.TrimEnd('/') : name, fmt, null);
    }

    private static string BuildDisplayName(DriveInfo d, string? label)
    {
        var name = d.Name;

        // An unlabelled removable "E:\" gives "Removable Disk (E:)". Other names show as "label
        // (name)", or as the bare name when there is no label.
        if (name.Length >= 2 && name[1] == ':')
        {
            var letter = name.Substring(0, 1).ToUpperInvariant();
            return string.IsNullOrEmpty(label)
                ? TypeFallbackLabel(d.DriveType) + " (" + letter + ":)"
                : label + " (" + letter + ":)";
        }

        return string.IsNullOrEmpty(label) ? name : label + " (" + name + ")";
    }

    private static string TypeFallbackLabel(DriveType t) => t switch
    {
        DriveType.Fixed => "Local Disk",
        DriveType.Removable => "Removable Disk",
        DriveType.CDRom => "Optical Disk",
        DriveType.Network => "Network Drive",
        DriveType.Ram => "RAM Disk",
        _ => "Drive",
    };

    public async ValueTask DisposeAsync()
    {
        // Errors from Cancel and from the awaited loop are swallowed so disposal always completes.
        try { _cts?.Cancel(); } catch { }
        try { if (_pollLoop is not null) await _pollLoop.ConfigureAwait(false); } catch { }
        _cts?.Dispose();
    }
}
