using System.IO;

namespace Foundation.Shell.Ui;

/// <summary>
/// Background pre-fetch of <see cref="WarmDirectoryCache"/> entries. Runs once on
/// shell startup; by the time the user navigates to a frequently-visited folder, the
/// cache is already warm and the listing appears without a full scan.
///
/// Targets, in priority order:
///   1. Drive roots — what Finder's Places row shows at startup.
///   2. Heart favorites — pinned, expected to be navigated to.
///   3. Recent folders — last N most-visited folders from UiSettings.
///
/// Cancellation: the CancellationToken from <see cref="StartAsync"/> is checked between
/// requests so app shutdown doesn't strand the warmup task.
/// </summary>
internal static class WarmupService
{
    /// <summary>
    /// Spawn the warmup background task. The caller doesn't need to track completion,
    /// and the per-path <see cref="WarmDirectoryCache"/> means subsequent FinderWindow
    /// constructions will see warm hits regardless of whether the prewarm pass has finished.
    /// </summary>
    public static Task StartAsync(CancellationToken ct)
    {
        // Task.Run moves the first synchronous stretch of RunAsync, including drive enumeration
        // and settings loading, off the caller's thread; passing ct means a token already
        // cancelled never starts the pass.
        return Task.Run(() => RunAsync(ct), ct);
    }

    private static async Task RunAsync(CancellationToken ct)
    {
        int warmed = 0;
        int failed = 0;

        try
        {
            // Walk drive roots first — they're cheap-to-enumerate and the user sees
            // something in the Places row almost immediately. Then favorites and
            // recent folders in that order.
            foreach (string path in EnumerateSeedPaths())
            {
                // Checked before each path so a shutdown request stops the pass without starting
                // another scan.
                if (ct.IsCancellationRequested) break;

                // 10s per-path cutoff prevents a hung scan from stalling the
                // whole warmup pass.
                using var perPath = CancellationTokenSource.CreateLinkedTokenSource(ct);
                // The linked source cancels on whichever comes first, app shutdown or this path's
                // own 10s limit.
                perPath.CancelAfter(PerPathTimeout);

                try
                {
                    // ConfigureAwait(false) keeps the continuation off the UI thread; nothing
                    // after it touches UI state.
                    await WarmDirectoryCache.Instance.EnsureWarmedAsync(path, perPath.Token).ConfigureAwait(false);
                    warmed++;
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    // Only a cancellation caused by shutdown ends the pass; a per-path timeout
                    // falls to the general catch below, counts as failed and moves on.
                    break;
                }
                catch (Exception ex)
                {
                    failed++;
                    // Skips are logged at debug level because unreachable favourites and recents
                    // are routine, not faults.
                    Logger.GetCommonLogger().LogDebug("[Warmup] Skip " + path + ": " + ex.Message);
                }

                // Tiny inter-request delay so a fast warmup loop doesn't block real user
                // navigations behind a wall of warmup scans. 50ms is invisible to the user.
                try { await Task.Delay(InterPathDelay, ct).ConfigureAwait(false); }
                catch (OperationCanceledException) { break; }
            }

            // Also reached after a cancellation break, so the counts can be partial.
            Logger.GetCommonLogger().LogSystem(
                $"[Warmup] Pass complete: {warmed} warmed, {failed} failed " +
                $"(cache size: {WarmDirectoryCache.Instance.Count})");
        }
        catch (Exception ex)
        {
            // Top-level catch: a warmup-pass exception should never crash the shell.
            Logger.GetCommonLogger().LogWarning("[Warmup] Pass aborted: " + ex.Message);
        }
    }

    /// <summary>
    /// Lazy iterator: each source is read only as the loop reaches it, so cancellation during drive
    /// roots never loads favourites or settings.
    /// </summary>
    private static IEnumerable<string> EnumerateSeedPaths()
    {
        // Dedupe across sources — drive roots, favorites, and recents often
        // overlap, no reason to scan them twice.
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (string d in EnumerateDriveRoots())
        {
            // The first source to yield a path wins, so a drive root also pinned as a favourite
            // keeps drive-root priority and is scanned once.
            if (seen.Add(NormalizeForSeen(d))) yield return d;
        }

        foreach (string f in EnumerateFavorites())
        {
            if (seen.Add(NormalizeForSeen(f))) yield return f;
        }

        foreach (string r in EnumerateRecents())
        {
            if (seen.Add(NormalizeForSeen(r))) yield return r;
        }
    }

    private static IEnumerable<string> EnumerateDriveRoots()
    {
        DriveInfo[] drives;
        // An enumeration failure yields nothing from this source rather than aborting the pass.
        try { drives = DriveInfo.GetDrives(); } catch { yield break; }
        foreach (DriveInfo d in drives)
        {
            bool ready;
            // IsReady can throw or block on removable and network drives; treating failure as not
            // ready skips empty card readers and offline mounts.
            try { ready = d.IsReady; } catch { ready = false; }
            if (!ready) continue;
            yield return d.RootDirectory.FullName;
        }
    }

    private static IEnumerable<string> EnumerateFavorites()
    {
        List<FinderFavorite>? items;
        try { items = FavoritesService.GetAll(); } catch { yield break; }
        if (items == null) yield break;
        foreach (var f in items)
        {
            if (string.IsNullOrEmpty(f?.Path)) continue;
            // Stale favourites pointing at deleted or disconnected folders are dropped before they
            // cost a timed-out scan.
            if (!SafeExists(f.Path)) continue;
            yield return f.Path;
        }
    }

    private static IEnumerable<string> EnumerateRecents()
    {
        UiSettings settings;
        try { settings = SettingsStore.Load(); } catch { yield break; }
        // A null settings object or recent list means no recents, not an error.
        if (settings?.FinderRecentPaths == null) yield break;
        foreach (string p in settings.FinderRecentPaths)
        {
            if (string.IsNullOrEmpty(p)) continue;
            if (!SafeExists(p)) continue;
            yield return p;
        }
    }

    private static bool SafeExists(string path)
    {
        try { return Directory.Exists(path); } catch { return false; }
    }

    /// <summary>Path normalization for the dedupe HashSet — strip trailing separators
    /// and resolve relative segments so favorites C:\Users\Public and
    /// C:\Users\Public\ don't both get warmed.</summary>
    private static string NormalizeForSeen(string p)
    {
        // Example: "C:\Users\Public\" and "C:\Users\Public" both become "C:\Users\Public". A drive
        // root "C:\" becomes "C:", which is fine because only the trimmed key is compared.
        try { return Path.GetFullPath(p).TrimEnd('\\', '/'); }
        catch { return p ?? string.Empty; }
    }

    /// <summary>50ms — keeps the warmup gentle on the scan workers.</summary>
    private static readonly TimeSpan InterPathDelay = TimeSpan.FromMilliseconds(50);

    /// <summary>10s — covers slow paths without stalling the queue
    /// for paths that genuinely won't resolve.</summary>
    private static readonly TimeSpan PerPathTimeout = TimeSpan.FromSeconds(10);
}
