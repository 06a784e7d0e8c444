namespace Foundation.Shell.Ui.Tags;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Process-singleton cache of per-file tag assignments. Sits in front of the
/// configured ITagStore so display paths don't have to hit the store
/// synchronously on every bind.
/// </summary>
/// <remarks>
/// <para>The cache treats each entry as authoritative once it's been
/// hydrated: <see cref="Write"/> updates it on every per-file write, and
/// directory-scan paths can batch-populate it via
/// <see cref="HydrateDirectory"/>. Display paths pull from the cache via
/// <see cref="TryGetCached"/> — never a synchronous disk hit — and, if the
/// entry is missing, can hydrate it off the UI thread via
/// <see cref="EnsureHydrated"/>.</para>
///
/// <para>Lifetime: process-local. Entries are hydrated lazily.</para>
/// </remarks>
public static class TagAssignmentIndex
{
    /// <summary>
    /// Keys are full paths compared case-insensitively; a value of Array.Empty means "hydrated, no
    /// tags", while a missing key means "never looked up".
    /// </summary>
    private static readonly ConcurrentDictionary<string, IList<string>> _byPath =
        new(StringComparer.OrdinalIgnoreCase);

    private static ITagStore? _store;

    /// <summary>
    /// Wire the index to the app's configured ITagStore so every Write here
    /// also persists through it. Pass null to disable persistence — the index
    /// becomes a pure in-memory cache.
    /// </summary>
    public static void Install(ITagStore? store)
    {
        // Not synchronised; install before any background hydration so readers see the store.
        _store = store;
    }

    /// <summary>
    /// Fires after each <see cref="Write"/> / <see cref="WriteBatch"/> /
    /// <see cref="RenameTagInAllAssignments"/> /
    /// <see cref="RemoveTagFromAllAssignments"/> call with the list of file
    /// paths whose <see cref="TryGetCached"/> result has just flipped.
    /// Handlers run synchronously on whatever thread invokes the mutation.
    /// Handler exceptions are swallowed here so a misbehaving subscriber
    /// can't break the mutation that already happened.
    /// </summary>
    public static event System.Action<System.Collections.Generic.IReadOnlyList<string>>? AssignmentsChanged;

    /// <summary>
    /// Notify subscribers of the paths whose cache entry just changed. Skips
    /// empty / null inputs so handlers don't have to defend against
    /// degenerate calls. Swallows handler exceptions so a misbehaving
    /// subscriber can't interrupt the mutation that already happened.
    /// </summary>
    private static void RaiseAssignmentsChanged(IReadOnlyList<string> paths)
    {
        if (paths == null || paths.Count == 0) return;
        try { AssignmentsChanged?.Invoke(paths); }
        catch
        {
            // The mutation already landed; a bad handler shouldn't take the
            // whole cache write down with it.
        }
    }

    /// <summary>
    /// Synchronous cache lookup. Does NOT touch disk — if the path hasn't
    /// been hydrated yet this returns false and the caller is expected to
    /// either accept the missing entry or hydrate via
    /// <see cref="EnsureHydrated"/> from a background task.
    /// </summary>
    public static bool TryGetCached(string path, out IList<string>? tags)
    {
        tags = null;
        if (string.IsNullOrEmpty(path)) return false;
        return _byPath.TryGetValue(path, out tags);
    }

    /// <summary>
    /// Hydrate a single path from the persistent store, synchronously. The
    /// caller is responsible for calling this only from off-UI-thread code,
    /// since a cache miss reads through the store.
    /// </summary>
    public static IList<string> EnsureHydrated(string path)
    {
        if (string.IsNullOrEmpty(path)) return Array.Empty<string>();
        // An existing entry wins even if it is the empty sentinel, so a hydrated-but-untagged path
        // never hits the store again.
        if (_byPath.TryGetValue(path, out var existing)) return existing;

        // Two threads missing at once may both read the store; the first entry added wins, so a
        // concurrent Write's newer cache entry is never replaced by a stale read.
        var fromStore = _store?.Read(path) ?? Array.Empty<string>();
        return _byPath.GetOrAdd(path, fromStore);
    }

    /// <summary>
    /// Install an assignment in both the cache and the underlying store.
    /// </summary>
    public static void Write(string path, IEnumerable<string> tags)
    {
        if (string.IsNullOrEmpty(path)) return;
        var cleaned = new List<string>();
        if (tags != null)
            foreach (var t in tags)
                if (!string.IsNullOrWhiteSpace(t)) cleaned.Add(t);

        // The shared empty array is stored so SnapshotAssignments and the rename and remove walks
        // skip the path cheaply.
        if (cleaned.Count == 0)
            _byPath[path] = Array.Empty<string>();
        else
            _byPath[path] = cleaned;

        // The store is written after the cache, so the UI sees the change even if persistence
        // throws.
        try { _store?.Write(path, cleaned); }
        catch
        {
            // A write failure doesn't propagate up. The cache still reflects
            // the user's intent; the on-disk state catches up on the next attempt.
        }

        // Notify subscribers that this path's tags just changed. Always
        // fires (even if persistence failed) — the cache, not the disk, is
        // the source of truth for the UI.
        RaiseAssignmentsChanged(new[] { path });
    }

    /// <summary>
    /// Snapshot the entire tag index. Returns a copy — callers can iterate
    /// or filter without racing concurrent inserts. Empty-assignment
    /// entries (the <see cref="Array.Empty{T}"/> sentinel preloaded by
    /// <see cref="HydrateDirectory"/>) are filtered out so callers don't
    /// need to defend against the "path exists but has no tags" state.
    /// </summary>
    public static IReadOnlyList<KeyValuePair<string, IList<string>>> SnapshotAssignments()
    {
        var list = new List<KeyValuePair<string, IList<string>>>();
        foreach (var kv in _byPath)
        {
            if (kv.Value is null || kv.Value.Count == 0) continue;
            list.Add(new KeyValuePair<string, IList<string>>(kv.Key, kv.Value));
        }
        return list;
    }

    /// <summary>
    /// Walk the cache, swap every assignment that contains
    /// <paramref name="oldName"/> for <paramref name="newName"/>, and persist
    /// through the configured store. Returns the paths that changed.
    /// </summary>
    public static IReadOnlyList<string> RenameTagInAllAssignments(string oldName, string newName)
    {
        if (string.IsNullOrWhiteSpace(oldName) || string.IsNullOrWhiteSpace(newName)) return Array.Empty<string>();
        // The ordinal check lets a case-only rename such as "work" to "Work" proceed, since
        // matching below ignores case.
        if (string.Equals(oldName, newName, StringComparison.Ordinal)) return Array.Empty<string>();

        // Snapshot the entries first so we can mutate outside the dictionary iteration.
        var matches = new List<string>();
        // ToArray takes a point-in-time copy; entries added during the walk are not renamed.
        foreach (var kv in _byPath.ToArray())
        {
            if (kv.Value is not { Count: > 0 }) continue;
            bool touched = false;
            var updated = new List<string>(kv.Value.Count);
            foreach (var tag in kv.Value)
            {
                if (string.Equals(tag, oldName, StringComparison.OrdinalIgnoreCase))
                {
                    // Renaming onto a tag the file already has leaves two entries with the same
                    // name; duplicates are not merged.
                    updated.Add(newName);
                    touched = true;
                }
                else
                {
                    updated.Add(tag);
                }
            }
            if (!touched) continue;
            _byPath[kv.Key] = updated;
            try { _store?.Write(kv.Key, updated); } catch { }
            matches.Add(kv.Key);
        }

        // Fire once per renamed batch (only if anything actually changed —
        // an empty list doesn't raise the event).
        RaiseAssignmentsChanged(matches);
        return matches;
    }

    /// <summary>
    /// Walk the cache, drop <paramref name="tagName"/> from every assignment
    /// that contains it, and persist through the configured store.
    /// </summary>
    public static IReadOnlyList<string> RemoveTagFromAllAssignments(string tagName)
    {
        if (string.IsNullOrWhiteSpace(tagName)) return Array.Empty<string>();

        var matches = new List<string>();
        foreach (var kv in _byPath.ToArray())
        {
            if (kv.Value is not { Count: > 0 }) continue;
            bool touched = false;
            var updated = new List<string>(kv.Value.Count);
            foreach (var tag in kv.Value)
            {
                if (string.Equals(tag, tagName, StringComparison.OrdinalIgnoreCase))
                {
                    touched = true;
                    continue;
                }
                updated.Add(tag);
            }
            if (!touched) continue;
            // Removing a file's last tag stores an empty List rather than the shared sentinel;
            // both count as "no tags".
            _byPath[kv.Key] = updated;
            try { _store?.Write(kv.Key, updated); } catch { }
            matches.Add(kv.Key);
        }

        // Same fire-once contract as RenameTagInAllAssignments — only
        // fires when something actually changed.
        RaiseAssignmentsChanged(matches);
        return matches;
    }

    /// <summary>
    /// Write many assignments to the cache and the store, raising a single
    /// change notification for the whole batch.
    /// </summary>
    public static void WriteBatch(IEnumerable<KeyValuePair<string, IList<string>>>? updates)
    {
        if (updates == null) return;
        var touched = new List<string>();
        foreach (var kv in updates)
        {
            if (string.IsNullOrEmpty(kv.Key)) continue;
            var cleaned = new List<string>();
            if (kv.Value != null)
                foreach (var t in kv.Value)
                    if (!string.IsNullOrWhiteSpace(t)) cleaned.Add(t);

            if (cleaned.Count == 0)
                _byPath[kv.Key] = Array.Empty<string>();
            else
                _byPath[kv.Key] = cleaned;

            try { _store?.Write(kv.Key, cleaned); } catch { }
            // Every key is reported, even when the tags were unchanged, so subscribers may receive
            // no-op paths.
            touched.Add(kv.Key);
        }

        // One event for the whole batch, even if some paths were no-op
        // rewrites of identical values.
        RaiseAssignmentsChanged(touched);
    }

    /// <summary>
    /// Bulk hydrate every file in a directory, using the sidecar's
    /// directory-wide read when the configured store exposes one.
    ///
    /// Existing cache entries are overwritten with the store's value. If
    /// the basenames are known, paths with no on-disk tags also get an
    /// explicit empty cache entry so a future lookup hits cache instead of
    /// triggering a one-off store read.
    /// </summary>
    public static void HydrateDirectory(string dir, IEnumerable<string>? basenamesInDir)
    {
        if (string.IsNullOrEmpty(dir)) return;

        // Prefer the sidecar's bulk read when the configured store exposes one —
        // single file I/O hydrates every tagged file in the directory regardless
        // of how many basenames the caller knows about.
        if (_store is CompositeTagStore composite &&
            composite.TryGetSidecarFor(dir) is { } sidecar)
        {
            foreach (var kv in sidecar.ReadDirectory(dir))
            {
                var path = Path.Combine(dir, kv.Key);
                // Sidecar values overwrite existing entries here, unlike the per-basename fallback
                // below, which keeps cached ones.
                _byPath[path] = kv.Value ?? (IList<string>)Array.Empty<string>();
            }

            // Mark every basename we know about so future EnsureHydrated calls
            // hit the cache instead of going back to disk for files that have
            // no sidecar entry.
            if (basenamesInDir != null)
            {
                foreach (var basename in basenamesInDir)
                {
                    if (string.IsNullOrEmpty(basename)) continue;
                    var path = Path.Combine(dir, basename);
                    // TryAdd leaves the tagged entries just loaded untouched, only filling gaps
                    // with the empty sentinel.
                    _byPath.TryAdd(path, Array.Empty<string>());
                }
            }
            return;
        }

        // Fallback — store does not expose a sidecar (or no store wired).
        // Walk basenames individually and hydrate via the per-file Read.
        if (basenamesInDir == null) return;
        foreach (var basename in basenamesInDir)
        {
            if (string.IsNullOrEmpty(basename)) continue;
            var path = Path.Combine(dir, basename);
            // Already-cached paths are skipped, so a stale entry is not refreshed by this path.
            if (_byPath.ContainsKey(path)) continue;
            var tags = _store?.Read(path) ?? Array.Empty<string>();
            // TryAdd, so a concurrent Write's newer entry is not replaced by this read.
            _byPath.TryAdd(path, tags);
        }
    }

    /// <summary>
    /// Drop a single cached entry. Used when a file is deleted or moved so the
    /// stale assignment doesn't haunt the cache after the path is reused.
    /// </summary>
    public static void Forget(string path)
    {
        if (string.IsNullOrEmpty(path)) return;
        _byPath.TryRemove(path, out _);
    }

    /// <summary>
    /// Drop cached entries for every path beginning with <paramref name="dir"/>
    /// (case-insensitive). Used when a directory is renamed/moved.
    /// </summary>
    public static void ForgetUnder(string dir)
    {
        if (string.IsNullOrEmpty(dir)) return;
        // The trailing separator stops "C:\a" from also clearing "C:\ab\file"; only the Windows
        // separator is handled.
        var prefix = dir.EndsWith("\\") ? dir : dir + "\\";
        foreach (var key in _byPath.Keys.ToArray())
        {
            if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                _byPath.TryRemove(key, out _);
        }
    }
}
