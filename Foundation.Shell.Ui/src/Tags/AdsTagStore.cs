using System.IO;
using System.Text.Json;

namespace Foundation.Shell.Ui.Tags;

/// <summary>
/// NTFS Alternate Data Stream "Foundation.Tags" backend. The stream payload is a
/// JSON-encoded string array (e.g. <c>["a","b","c"]</c>).
///
/// Reset semantics: passing an empty/null tag set deletes the stream rather than
/// writing an empty array. A removed file still yields an empty tag list on read
/// because <see cref="File.Exists"/> fails.
/// </summary>
public sealed class AdsTagStore : ITagStore
{
    /// <summary>ADS stream name. Stable — change this and existing tags become unreadable.</summary>
    public const string StreamName = "Foundation.Tags";

    /// <inheritdoc />
    public IList<string> Read(string path)
    {
        if (string.IsNullOrEmpty(path)) return Array.Empty<string>();
        var streamPath = MakeStreamPath(path);
        try
        {
            // A missing stream and a permission failure both mean "no tags" here.
            if (!File.Exists(streamPath)) return Array.Empty<string>();
            // Path plus ":" plus the stream name addresses the ADS directly, so plain file APIs
            // can read and write it.
            var raw = File.ReadAllText(streamPath, System.Text.Encoding.UTF8);
            // An empty or whitespace stream counts as no tags instead of a JSON parse error.
            if (string.IsNullOrWhiteSpace(raw)) return Array.Empty<string>();
            // Malformed JSON throws, and the catch turns it into an empty list, so corrupt tags
            // read as none.
            var parsed = JsonSerializer.Deserialize<string[]>(raw);
            if (parsed == null) return Array.Empty<string>();
            var result = new List<string>(parsed.Length);
            foreach (var t in parsed)
                if (!string.IsNullOrWhiteSpace(t)) result.Add(t);
            return result;
        }
        catch
        {
            return Array.Empty<string>();
        }
    }

    /// <inheritdoc />
    public void Write(string path, IEnumerable<string> tags)
    {
        if (string.IsNullOrEmpty(path)) return;
        // Writing "file:stream" for a missing file would create an empty host file, so absent
        // targets are skipped.
        if (!File.Exists(path)) return; // ADS only attaches to an existing target

        var clean = new List<string>();
        if (tags != null)
        {
            foreach (var t in tags)
                if (!string.IsNullOrWhiteSpace(t)) clean.Add(t);
        }

        var streamPath = MakeStreamPath(path);
        if (clean.Count == 0)
        {
            // Drop the stream when the tag set is empty.
            try { File.Delete(streamPath); } catch { /* already gone is fine */ }
            return;
        }

        try
        {
            var json = JsonSerializer.Serialize(clean);
            // Encode as UTF-8 without BOM so the first tag read back carries no BOM character.
            File.WriteAllText(streamPath, json, new System.Text.UTF8Encoding(false));
        }
        catch
        {
            // ADS unsupported on this volume (FAT32 / exFAT / network share) — a direct
            // AdsTagStore.Write call has to fail soft.
        }
    }

    /// <summary>
    /// The "<c>path:stream</c>" form is the canonical Win32 ADS addressing.
    /// </summary>
    private static string MakeStreamPath(string path) => path + ":" + StreamName;

    /// <summary>
    /// Probe whether the volume hosting <paramref name="anyPathOnVolume"/> supports ADS.
    /// ReFS / NTFS support it; FAT32, exFAT, and most network shares don't. Used by
    /// <see cref="CompositeTagStore"/> to cache its per-volume backend choice instead of
    /// running this probe on every read.
    /// </summary>
    public static bool VolumeSupportsAds(string anyPathOnVolume)
    {
        if (string.IsNullOrEmpty(anyPathOnVolume)) return false;
        try
        {
            var root = Path.GetPathRoot(anyPathOnVolume);
            if (string.IsNullOrEmpty(root)) return false;
            var info = new DriveInfo(root);
            if (!info.IsReady) return false;
            var format = info.DriveFormat ?? string.Empty;
            // Only NTFS and ReFS count as ADS-capable; any other format, including an unreadable
            // one, gets the sidecar store.
            return string.Equals(format, "NTFS", StringComparison.OrdinalIgnoreCase)
                || string.Equals(format, "ReFS", StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return false;
        }
    }
}
