using System.Collections.Concurrent;
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Directories;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Ui;

/// <summary>
/// Last-known listings of folders the user visits (or WarmupService pre-lists), so a pane can
/// paint a folder at once while its live subscription catches up. A warm-up reads every
/// snapshot page of directories.open and closes the subscription again.
/// </summary>
public sealed class WarmDirectoryCache : IAsyncDisposable
{
    private const int MaxFolders = 256;

    public static WarmDirectoryCache Instance { get; } = new();

    private readonly ConcurrentDictionary<string, FileEntry[]> _snapshots = new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, Task> _inFlight = new(StringComparer.OrdinalIgnoreCase);

    private WarmDirectoryCache() { }

    public bool TryGetSnapshot(string path, out FileEntry[] entries)
    {
        if (!string.IsNullOrEmpty(path) && _snapshots.TryGetValue(Key(path), out var found))
        {
            entries = found;
            return true;
        }
        entries = Array.Empty<FileEntry>();
        return false;
    }

    /// <summary>Lists <paramref name="path"/> through the engine and stores the result; one warm-up per path at a time.</summary>
    public Task EnsureWarmedAsync(string path, CancellationToken ct = default)
    {
        if (string.IsNullOrEmpty(path)) return Task.CompletedTask;
        var key = Key(path);
        return _inFlight.GetOrAdd(key, k => WarmAsync(path, k, ct));
    }

    private async Task WarmAsync(string path, string key, CancellationToken ct)
    {
        try
        {
            var transport = EngineSession.Instance.Transport;
            if (transport is null) return;

            var sub = await transport.SubscribeAsync<OpenDirectoryRequest, OpenDirectoryResponse>(
                "directories.open", new OpenDirectoryRequest(path), ct).ConfigureAwait(false);
            await using var subscription = sub.Subscription;
            var entries = new List<FileEntry>(sub.Response.InitialPage.Entries);
            bool hasMore = sub.Response.InitialPage.HasMore;
            if (hasMore)
            {
                await foreach (var ev in subscription.Events.WithCancellation(ct).ConfigureAwait(false))
                {
                    if (ev.EventType != "directories.snapshotPage") continue;
                    var page = ev.DeserializePayload<DirectorySnapshotPageEvent>().Page;
                    entries.AddRange(page.Entries);
                    if (!page.HasMore) break;
                }
            }

            if (_snapshots.Count >= MaxFolders && !_snapshots.ContainsKey(key))
                _snapshots.Clear();
            _snapshots[key] = entries.ToArray();
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Logger.GetCommonLogger()?.LogDebug($"[WarmDirectoryCache] warm-up of '{path}' failed: {ex.Message}");
        }
        finally
        {
            _inFlight.TryRemove(key, out _);
        }
    }

    public int Count => _snapshots.Count;

    private static string Key(string path) => path.Length > 3 ? path.TrimEnd('\\', '/') : path;

    public async ValueTask DisposeAsync()
    {
        foreach (var task in _inFlight.Values.ToArray())
        {
            try { await task.ConfigureAwait(false); } catch { }
        }
        _snapshots.Clear();
    }
}
