/*
 * Turns search hits from three sources (vector-store results, full-text index rows, and
 * FileInfo/DirectoryInfo entries) into one display row type. Every factory fills both the raw
 * values (ModifiedUtc, SizeBytes, Score) and their formatted strings through the same shared
 * helpers for the type label, size, relative time and icon glyph, so callers get both forms from
 * one object. The excerpt comes in two forms: ExcerptMarked keeps the matched-term markers for
 * highlighting, and Excerpt has them removed by StripMarkers. WithExcerptFrom merges two results
 * for the same item, keeping one result's identity and score and the other's excerpt.
 */
using System.IO;
using Foundation.AI.VectorStore;
using Foundation.Shell.Ui.Search;

namespace Foundation.Shell.Ui;

public sealed class SearchResult
{
    // Sentinel control-char delimiters for matched-term highlighting in
    // search results. Control characters (\u0001 / \u0002) are chosen
    // because they cannot legitimately appear in filesystem text, so the
    // renderer can split runs without ambiguity.
    public const char MatchStart = '\x01';
    /// <summary>
    /// MatchEnd closes a run opened by MatchStart, but StripMarkers removes each marker on its own,
    /// with no check that they come in pairs.
    /// </summary>
    public const char MatchEnd = '\x02';

    public string Name { get; init; }
    public string Path { get; init; }
    public string Folder { get; init; }
    public bool IsDirectory { get; init; }
    public string Type { get; init; }
    public string Size { get; init; }
    public string Modified { get; init; }
    public string ModifiedRelative { get; init; }
    public string Icon { get; init; }

    /// <summary>
    /// FromSemantic sets ModifiedUtc to DateTime.MinValue when it has no usable timestamp and sets
    /// SizeBytes to 0 when the size is unknown; From(DirectoryInfo) uses -1 for SizeBytes.
    /// </summary>
    public DateTime ModifiedUtc { get; init; }
    public long SizeBytes { get; init; }

    /// <summary>Ranking score; higher is better.</summary>
    public int Score { get; init; }

    /// <summary>FTS5 `snippet()` output with the match markers removed, empty for metadata-only rows.</summary>
    public string Excerpt { get; init; }

    /// <summary>
    /// FTS5 snippet() output preserving the control-char match markers
    /// (U+0001 = match start, U+0002 = match end). The plain
    /// <see cref="Excerpt"/> field has these stripped; this field keeps
    /// them so the renderer can bold the matched term.
    /// </summary>
    public string ExcerptMarked { get; init; }

    /// <summary>
    /// Build a clone that takes <paramref name="donor"/>'s excerpt fields
    /// while preserving the receiver's identity + score. Falls back to the
    /// receiver's own excerpt fields where <paramref name="donor"/> is null
    /// or has none.
    /// </summary>
    public SearchResult WithExcerptFrom(SearchResult donor)
    {
        // Every field except the two excerpts comes from the receiver. Each excerpt field is
        // chosen on its own: a null donor, or a donor whose field is empty, leaves the receiver's
        // value in place.
        return new SearchResult
        {
            Name             = Name,
            Path             = Path,
            Folder           = Folder,
            IsDirectory      = IsDirectory,
            Type             = Type,
            Size             = Size,
            Modified         = Modified,
            ModifiedRelative = ModifiedRelative,
            Icon             = Icon,
            ModifiedUtc      = ModifiedUtc,
            SizeBytes        = SizeBytes,
            Score            = Score,                                   // keep own score for display
            Excerpt          = string.IsNullOrEmpty(donor?.Excerpt) ? Excerpt : donor.Excerpt,                     // marker-stripped
            ExcerptMarked    = string.IsNullOrEmpty(donor?.ExcerptMarked) ? ExcerptMarked : donor.ExcerptMarked,   // marked
        };
    }

    public static SearchResult FromSemantic(VectorSearchResult hit)
    {
        // Null metadata becomes an empty dictionary, so every lookup below falls through to its
        // default.
        var meta = (Dictionary<string, object?>?)hit.Metadata
                   ?? new Dictionary<string, object?>();
        // The path falls back to the "doc_id" key. The name and folder are derived from that path
        // only when their own keys are missing or empty.
        string? path = TryGetString(meta, "path") ?? TryGetString(meta, "doc_id");
        string? name = TryGetString(meta, "name");
        if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(path))
            name = System.IO.Path.GetFileName(path);
        string? folder = TryGetString(meta, "folder");
        if (string.IsNullOrEmpty(folder) && !string.IsNullOrEmpty(path))
            folder = System.IO.Path.GetDirectoryName(path) ?? string.Empty;

        // Semantic hits carry no highlight markers, so both excerpt fields below receive the same
        // text, cut to 240 characters plus an ellipsis when longer.
        string text = TryGetString(meta, "text") ?? string.Empty;
        long sizeBytes = TryGetLong(meta, "size_bytes");
        DateTime modifiedUtc = TryGetTicks(meta, "modified_utc");

        // Score maps the hit score onto 0..1000, where a lower hit score gives a higher result: 0
        // gives 1000, 0.5 gives 750, and 2.0 or more clamps to 0.
        return new SearchResult
        {
            Name = name ?? string.Empty,
            Path = path ?? string.Empty,
            Folder = folder ?? string.Empty,
            IsDirectory = false,
            Type = string.IsNullOrEmpty(name) ? "File" : ExtTypeLabel(name!),
            Size = sizeBytes > 0 ? FormatSize(sizeBytes) : string.Empty,
            Modified = modifiedUtc == DateTime.MinValue
                ? string.Empty
                : modifiedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
            ModifiedRelative = modifiedUtc == DateTime.MinValue
                ? string.Empty
                : FormatRelative(modifiedUtc),
            Icon = DetermineIcon(name ?? string.Empty, false),
            ModifiedUtc = modifiedUtc,
            SizeBytes = sizeBytes,
            Score = (int)Math.Clamp(1000f - hit.Score * 500f, 0f, 1000f),
            Excerpt = text.Length > 240 ? text.Substring(0, 240) + "…" : text,
            ExcerptMarked = text.Length > 240 ? text.Substring(0, 240) + "…" : text,
        };
    }

    /// <summary>
    /// Any non-null value is turned into text with ToString, so numeric metadata also reads as a
    /// string here.
    /// </summary>
    private static string? TryGetString(Dictionary<string, object?> meta, string key)
        => meta.TryGetValue(key, out var v) && v is not null ? v.ToString() : null;

    private static long TryGetLong(Dictionary<string, object?> meta, string key)
    {
        if (!meta.TryGetValue(key, out var v) || v is null) return 0L;
        // Convert.ToInt64 accepts numbers and numeric strings. A value that cannot be converted,
        // or that overflows, yields 0 instead of throwing.
        try { return Convert.ToInt64(v); } catch { return 0L; }
    }

    private static DateTime TryGetTicks(Dictionary<string, object?> meta, string key)
    {
        // The value is read as a UTC tick count. A tick count that is missing, zero, negative or
        // out of range becomes DateTime.MinValue, which FromSemantic treats as having no date.
        long ticks = TryGetLong(meta, key);
        if (ticks <= 0) return DateTime.MinValue;
        try { return new DateTime(ticks, DateTimeKind.Utc); } catch { return DateTime.MinValue; }
    }

    public static SearchResult FromHit(SearchIndex.HitRow h)
    {
        // Score example: a bm25 of -3.2 gives 32, any positive bm25 gives 0, and -150 or below
        // clamps to 1000. The raw snippet stays in ExcerptMarked, and a copy without markers goes
        // to Excerpt.
        return new SearchResult
        {
            Name             = h.Name,
            Path             = h.Path,
            Folder           = h.Folder,
            IsDirectory      = false,
            Type             = ExtTypeLabel(h.Name),
            Size             = FormatSize(h.SizeBytes),
            Modified         = h.ModifiedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
            ModifiedRelative = FormatRelative(h.ModifiedUtc),
            Icon             = DetermineIcon(h.Name, false),
            ModifiedUtc      = h.ModifiedUtc,
            SizeBytes        = h.SizeBytes,
            // bm25 is lower-better, negative. Map into a 0..1000 score for
            // the column subtitle without purposely over-trusting the range.
            Score            = (int)Math.Clamp(-(h.Bm25 * 10.0), 0.0, 1000.0),
            Excerpt          = StripMarkers(h.Excerpt),
            ExcerptMarked    = h.Excerpt,
        };
    }

    /// <summary>Remove the match markers (U+0001 / U+0002) the indexer
    /// drops around hits in the FTS5 `snippet()` output.
    /// </summary>
    public static string StripMarkers(string? excerpt)
    {
        // Null becomes the empty string. Text with no markers is returned as is, without building
        // a new string.
        if (string.IsNullOrEmpty(excerpt)) return excerpt ?? string.Empty;
        if (excerpt.IndexOf(MatchStart) < 0 && excerpt.IndexOf(MatchEnd) < 0)
            return excerpt;

        var sb = new System.Text.StringBuilder(excerpt.Length);
        for (int i = 0; i < excerpt.Length; i++)
        {
            char c = excerpt[i];
            if (c == MatchStart || c == MatchEnd) continue;
            sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Filesystem matches leave both excerpt fields null. fi.Length reads from the file system, so
    /// this expects the file to exist.
    /// </summary>
    public static SearchResult From(FileInfo fi, string query, int score)
    {
        return new SearchResult
        {
            Name = fi.Name,
            Path = fi.FullName,
            Folder = fi.DirectoryName ?? string.Empty,
            IsDirectory = false,
            Type = ExtTypeLabel(fi.Name),
            Size = FormatSize(fi.Length),
            Modified = fi.LastWriteTimeUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
            ModifiedRelative = FormatRelative(fi.LastWriteTimeUtc),
            Icon = DetermineIcon(fi.Name, false),
            ModifiedUtc = fi.LastWriteTimeUtc,
            SizeBytes = fi.Length,
            Score = score,
        };
    }

    /// <summary>
    /// A root directory has no parent, so its Folder is empty. SizeBytes of -1 tells a directory
    /// apart from the 0 that FromSemantic uses for an unknown size.
    /// </summary>
    public static SearchResult From(DirectoryInfo di, string query, int score)
    {
        return new SearchResult
        {
            Name = di.Name,
            Path = di.FullName,
            Folder = di.Parent?.FullName ?? string.Empty,
            IsDirectory = true,
            Type = "Folder",
            Size = string.Empty,
            Modified = di.LastWriteTimeUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
            ModifiedRelative = FormatRelative(di.LastWriteTimeUtc),
            Icon = DetermineIcon(di.Name, true),
            ModifiedUtc = di.LastWriteTimeUtc,
            SizeBytes = -1,
            Score = score,
        };
    }

    /// <summary>
    /// Examples: "report.final.pdf" gives "PDF File", while "Makefile" and "name." give "File".
    /// ".gitignore" gives "GITIGNORE File", because a dot at index 0 still counts.
    /// </summary>
    private static string ExtTypeLabel(string name)
    {
        var dot = name.LastIndexOf('.');
        if (dot < 0 || dot == name.Length - 1) return "File";
        return name.Substring(dot + 1).ToUpperInvariant() + " File";
    }

    /// <summary>
    /// Examples: 1536 gives "1.5 KB" and 1023 gives "1023 B". The "0.#" format keeps at most one
    /// decimal. Negative input skips the loop and stays in B, so -1 gives "-1 B".
    /// </summary>
    private static string FormatSize(long bytes)
    {
        string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
        double v = bytes;
        int u = 0;
        while (v >= 1024 && u < units.Length - 1) { v /= 1024; u++; }
        return $"{v:0.#} {units[u]}";
    }

    /// <summary>Windows-Explorer-style "time ago" label.</summary>
    private static string FormatRelative(DateTime utc)
    {
        // A timestamp in the future gives a negative delta and is shown as an absolute local time.
        // Examples: 90 minutes gives "1 hour ago", 30 hours gives "yesterday", and 10 days within
        // the current year gives the month abbreviation and day.
        var delta = DateTime.UtcNow - utc;
        if (delta.TotalSeconds < 0) return utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        if (delta.TotalSeconds < 60)    return "just now";
        if (delta.TotalMinutes < 60)    { int m = (int)delta.TotalMinutes; return $"{m} min ago"; }
        if (delta.TotalHours < 24)      { int h = (int)delta.TotalHours;   return $"{h} hour" + (h == 1 ? "" : "s") + " ago"; }
        if (delta.TotalDays < 7)        { int d = (int)delta.TotalDays;    return d == 1 ? "yesterday" : $"{d} days ago"; }

        var local = utc.ToLocalTime();
        if (local.Year == DateTime.Now.Year) return local.ToString("MMM d");
        return local.ToString("yyyy-MM-dd");
    }

    private static string DetermineIcon(string name, bool isDirectory)
    {
        // Directories get one glyph. Image extensions, compared in lower case so ".PNG" matches,
        // get another. Every other file, including one with an empty name or an unknown extension,
        // gets the same glyph as text files.
        if (isDirectory) return "\uE8B7";
        if (string.IsNullOrEmpty(name)) return "\uE7C3";
        var ext = System.IO.Path.GetExtension(name).ToLowerInvariant();
        return ext switch
        {
            ".txt" or ".md" or ".log" => "\uE7C3",
            ".png" or ".jpg" or ".gif" or ".bmp" or ".tif" or ".ico" or ".svg" or ".jpeg" or ".tiff" or ".webp" => "\uE8B9",
            _ => "\uE7C3",
        };
    }
}
