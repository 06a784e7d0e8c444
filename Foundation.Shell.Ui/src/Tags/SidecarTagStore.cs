namespace Foundation.Shell.Ui.Tags;

using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// Cross-platform tag store. Stores tags in a hidden JSON sidecar
/// (.foundation-tags.json) inside each directory, keyed by filename.
/// </summary>
public sealed class SidecarTagStore : ITagStore
{
    /// <summary>
    /// Kept public so callers can recognise and skip the sidecar itself when listing or tagging a
    /// directory's files.
    /// </summary>
    public const string SidecarFileName = ".foundation-tags.json";

    // One sidecar per directory, so we memoize the deserialized sidecar keyed by
    // directory path. Invalidated when the sidecar's file mtime changes.
    private sealed class SidecarCacheEntry
    {
        public Dictionary<string, List<string>> ByBasename = default!;
        public DateTime LastWriteUtc;
    }

    /// <summary>
    /// Keyed by directory path, case-insensitively, so "C:\Foo" and "c:\foo" share one cache entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, SidecarCacheEntry> _cache = new(StringComparer.OrdinalIgnoreCase);

    public IList<string> Read(string path)
    {
        if (string.IsNullOrEmpty(path)) return Array.Empty<string>();
        var dir = Path.GetDirectoryName(path);
        var basename = Path.GetFileName(path);
        if (string.IsNullOrEmpty(dir) || string.IsNullOrEmpty(basename)) return Array.Empty<string>();

        var sidecar = LoadSidecar(dir);
        if (sidecar == null) return Array.Empty<string>();
        if (sidecar.TryGetValue(basename, out var tags) && tags != null)
            return new List<string>(tags);
        return Array.Empty<string>();
    }

    public void Write(string path, IEnumerable<string> tags)
    {
        if (string.IsNullOrEmpty(path)) return;
        var dir = Path.GetDirectoryName(path);
        var basename = Path.GetFileName(path);
        if (string.IsNullOrEmpty(dir) || string.IsNullOrEmpty(basename)) return;

        var cleaned = new List<string>();
        if (tags != null)
            foreach (var t in tags)
                if (!string.IsNullOrWhiteSpace(t)) cleaned.Add(t);

        // Re-read the sidecar fresh before mutating so external edits don't get clobbered.
        var sidecar = LoadSidecarFromDisk(dir);
        // A sidecar that exists but cannot be read (e.g. locked) is left untouched so other files'
        // tags survive; corrupt JSON reads fine and is replaced.
        if (sidecar == null && SidecarUnreadable(dir)) return;
        sidecar ??= new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        // An empty or all-whitespace tag list removes the file's entry rather than storing [],
        // which lets SaveSidecar delete the sidecar once no entries remain.
        if (cleaned.Count == 0)
            sidecar.Remove(basename);
        else
            sidecar[basename] = cleaned;
        // The cache is not touched here; SaveSidecar repopulates it with the pruned dictionary and
        // the new mtime.
        SaveSidecar(dir, sidecar);
    }

    public IReadOnlyDictionary<string, IList<string>> ReadDirectory(string dir)
    {
        if (string.IsNullOrEmpty(dir))
            return new Dictionary<string, IList<string>>();

        var sidecar = LoadSidecar(dir);
        if (sidecar == null)
            return new Dictionary<string, IList<string>>();

        // Copy to a flat dict keyed by basename. Returned lists are defensive copies.
        var result = new Dictionary<string, IList<string>>(sidecar.Count, StringComparer.OrdinalIgnoreCase);
        foreach (var kv in sidecar)
            result[kv.Key] = kv.Value is null ? Array.Empty<string>() : new List<string>(kv.Value);
        return result;
    }

    private Dictionary<string, List<string>>? LoadSidecar(string dir)
    {
        var sidecarPath = Path.Combine(dir, SidecarFileName);
        DateTime mtime;
        try
        {
            if (!File.Exists(sidecarPath))
                return null; // missing sidecar = no tags anywhere in this dir
            mtime = File.GetLastWriteTimeUtc(sidecarPath);
        }
        catch
        {
            return null;
        }

        // An exact mtime match is the only freshness check; a write that lands within the same
        // timestamp tick would be served from the stale entry.
        if (_cache.TryGetValue(dir, out var cached) && cached.LastWriteUtc == mtime)
            return cached.ByBasename;

        // A failed or empty parse is not cached, so the next read retries the disk instead of
        // pinning "no tags".
        var loaded = LoadSidecarFromDisk(dir);
        if (loaded != null)
            _cache[dir] = new SidecarCacheEntry { ByBasename = loaded, LastWriteUtc = mtime };
        return loaded;
    }

    private static bool SidecarUnreadable(string dir)
    {
        try
        {
            var p = Path.Combine(dir, SidecarFileName);
            if (File.Exists(p)) File.ReadAllText(p, Encoding.UTF8);
            return false;
        }
        catch
        {
            return true;
        }
    }

    private static Dictionary<string, List<string>>? LoadSidecarFromDisk(string dir)
    {
        var sidecarPath = Path.Combine(dir, SidecarFileName);
        try
        {
            if (!File.Exists(sidecarPath)) return null;
            var json = File.ReadAllText(sidecarPath, Encoding.UTF8);
            if (string.IsNullOrWhiteSpace(json)) return null;
            var parsed = JsonSerializer.Deserialize<Dictionary<string, List<string>>>(json);
            if (parsed == null) return null;
            // Case-insensitive comparer so "Foo.txt" and "foo.txt" agree on Windows.
            return new Dictionary<string, List<string>>(parsed, StringComparer.OrdinalIgnoreCase);
        }
        catch
        {
            // Treat any I/O or parse failure as "no tags known" rather than throwing —
            // the file list shouldn't disappear because a sidecar is corrupt.
            return null;
        }
    }

    private void SaveSidecar(string dir, Dictionary<string, List<string>> sidecar)
    {
        var sidecarPath = Path.Combine(dir, SidecarFileName);
        try
        {
            // Deleting instead of writing "{}" keeps directories with no tags free of a sidecar
            // file.
            if (sidecar.Count == 0)
            {
                // No tags left — delete the sidecar entirely so the directory is clean.
                try
                {
                    File.Delete(sidecarPath);
                }
                catch
                {
                }
                // Dropping the entry matters because LoadSidecar returns null before consulting
                // the cache when the file is missing.
                _cache.TryRemove(dir, out _);
                return;
            }

            // Strip empty/null lists before serializing for cleanliness.
            var pruned = new Dictionary<string, List<string>>(sidecar.Count, StringComparer.OrdinalIgnoreCase);
            foreach (var kv in sidecar)
            {
                if (kv.Value is { Count: > 0 })
                    pruned[kv.Key] = kv.Value;
            }

            // Reached when every remaining entry held a null or empty list, e.g. from a sidecar
            // edited outside this class.
            if (pruned.Count == 0)
            {
                try { File.Delete(sidecarPath); } catch { }
                _cache.TryRemove(dir, out _);
                return;
            }

            var json = JsonSerializer.Serialize(pruned, new JsonSerializerOptions { WriteIndented = false });

            // Atomic write: write to temp, then move into place.
            var tmp = sidecarPath + ".tmp";
            File.WriteAllText(tmp, json, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
            // Moving over the existing file replaces it in one step, so a reader sees either the
            // old or the new JSON, never a half-written file.
            File.Move(tmp, sidecarPath, overwrite: true);

            // Mark hidden so it doesn't clutter explorer listings (best-effort).
            try
            {
                var attrs = File.GetAttributes(sidecarPath);
                File.SetAttributes(sidecarPath, attrs | FileAttributes.Hidden);
            }
            catch { }

            // The mtime is read after SetAttributes so the cached stamp matches what LoadSidecar
            // will observe next; falling back to UtcNow only forces a reload later.
            DateTime mtime;
            try { mtime = File.GetLastWriteTimeUtc(sidecarPath); }
            catch { mtime = DateTime.UtcNow; }
            // The cache takes ownership of the pruned dictionary; later writes build a fresh one
            // from disk rather than mutating it.
            _cache[dir] = new SidecarCacheEntry { ByBasename = pruned, LastWriteUtc = mtime };
        }
        catch
        {
            // Suppress write errors — leaves the in-memory cache stale but doesn't
            // break the UI. Subsequent reads will re-hit disk and either recover or
            // continue to see prior state.
        }
    }
}
