/*
 * Decides whether one search hit survives the kind, date and size filters chosen in the UI. Kind
 * is checked against fixed extension sets, date against a cutoff derived from NowUtc, and size
 * against half-open byte bands. Each check can only reject, so a hit passes when none of them
 * fails. MatchesResult adapts a SearchResult by taking the extension from its name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Foundation.Shell.Ui.Search;

public sealed class SearchFilter
{
    public static readonly SearchFilter None = new SearchFilter(); // every filter at "Any" — pure passthrough
    public const long SmallMaxBytes = 1024 * 1024;          // 1 MB
    public const long MediumMaxBytes = 100 * 1024 * 1024;      // 100 MB

    // Each filterable kind maps to a set of dotted extensions, compared
    // case-insensitively.
    public static readonly IReadOnlyDictionary<SearchKind, HashSet<string>> KindExtensions =
        new Dictionary<SearchKind, HashSet<string>>
        {
            [SearchKind.Documents] = new(StringComparer.OrdinalIgnoreCase)
            {
                ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx",
                ".odt", ".ods", ".odp", ".txt", ".md", ".rtf", ".csv", ".epub"
            },
            [SearchKind.Images] = new(StringComparer.OrdinalIgnoreCase)
            {
                ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp",
                ".tif", ".tiff", ".ico", ".svg", ".heic", ".psd"
            },
            [SearchKind.AudioVideo] = new(StringComparer.OrdinalIgnoreCase)
            {
                ".mp3", ".wav", ".flac", ".m4a", ".aac", ".ogg", ".wma",
                ".mp4", ".mkv", ".avi", ".mov", ".wmv", ".webm", ".m4v"
            },
            [SearchKind.Code] = new(StringComparer.OrdinalIgnoreCase)
            {
                ".cs", ".js", ".ts", ".tsx", ".jsx", ".py", ".rb", ".go", ".rs",
                ".java", ".kt", ".c", ".cc", ".cpp", ".h", ".hpp", ".css", ".scss",
                ".html", ".htm", ".xml", ".json", ".yaml", ".yml", ".sql",
                ".sh", ".ps1", ".bat", ".cmd", ".toml", ".ini", ".xaml"
            },
            [SearchKind.Archives] = new(StringComparer.OrdinalIgnoreCase)
            {
                ".zip", ".rar", ".7z", ".tar", ".gz", ".bz2", ".xz", ".iso"
            },
        };

    // The union of every kind list, built once after KindExtensions — used to
    // recognise SearchKind.Other (anything not covered by a kind list).
    public static readonly HashSet<string> AllKnownExtensions = BuildAllKnown();

    /// <summary>
    /// Runs during static field initialisation, so it depends on KindExtensions being declared
    /// above AllKnownExtensions; in the reverse order KindExtensions would still be null here and
    /// this would throw.
    /// </summary>
    private static HashSet<string> BuildAllKnown()
    {
        var all = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var set in KindExtensions.Values)
            all.UnionWith(set);
        return all;
    }

    public SearchKind Kind { get; init; } = SearchKind.All;
    public SearchDateRange Date { get; init; } = SearchDateRange.Any;
    public SearchSizeBand Size { get; init; } = SearchSizeBand.Any;

    public bool IsPassthrough =>
        Kind == SearchKind.All && Date == SearchDateRange.Any && Size == SearchSizeBand.Any;

    /// <summary>
    /// Months and years are fixed at 30 and 365 days. NowUtc is captured once when the filter is
    /// created, so a filter kept alive for hours keeps its original cutoff.
    /// </summary>
    public long? MinModifiedTicks => Date switch
    {
        SearchDateRange.PastDay => NowUtc.AddDays(-1).Ticks,
        SearchDateRange.PastWeek => NowUtc.AddDays(-7).Ticks,
        SearchDateRange.PastMonth => NowUtc.AddDays(-30).Ticks,
        SearchDateRange.PastYear => NowUtc.AddDays(-365).Ticks,
        _ => null
    };

    /// <summary>
    /// Medium starts at SmallMaxBytes and Large at MediumMaxBytes, which are exactly the exclusive
    /// upper bounds of the band below, so the bands never overlap or leave gaps.
    /// </summary>
    public long? MinSizeBytes => Size switch
    {
        SearchSizeBand.Medium => SmallMaxBytes,
        SearchSizeBand.Large => MediumMaxBytes,
        _ => null
    };

    public long? MaxSizeBytes => Size switch
    {
        SearchSizeBand.Small => SmallMaxBytes,
        SearchSizeBand.Medium => MediumMaxBytes,
        _ => null
    };

    public DateTime NowUtc { get; init; } = DateTime.UtcNow; // overridable for deterministic tests

    /// <summary>
    /// Folders pass only the Date filter; a kind or size filter excludes them.
    /// </summary>
    public bool Matches(string extension, long sizeBytes, DateTime modifiedUtc, bool isDirectory = false)
    {
        if (Kind != SearchKind.All)
        {
            if (isDirectory)
                return false;

            // A null extension is treated like a missing one, which no kind set contains, so such
            // files can only match Other.
            var ext = extension ?? string.Empty;
            if (Kind == SearchKind.Other)
            {
                // Other is defined by exclusion: any extension absent from every kind set,
                // including none at all, qualifies.
                if (AllKnownExtensions.Contains(ext))
                    return false;
            }
            else if (!KindExtensions[Kind].Contains(ext))
            {
                return false;
            }
        }

        var minTicks = MinModifiedTicks;
        // The cutoff is inclusive: a file modified exactly at the cutoff tick still passes.
        if (minTicks is { } t && modifiedUtc.Ticks < t)
            return false;

        if (Size != SearchSizeBand.Any)
        {
            if (isDirectory)
                return false;

            long? min = MinSizeBytes;
            long? max = MaxSizeBytes;
            if (min is { } lo && sizeBytes < lo)
                return false;
            // The upper bound is exclusive: with Small, 1048575 bytes passes, while 1048576 bytes
            // fails here and instead passes Medium's lower bound.
            if (max is { } hi && sizeBytes >= hi)
                return false;
        }

        return true;
    }

    public bool MatchesResult(SearchResult r)
    {
        // Path.GetExtension yields the dotted form, for example ".txt", which is the form the kind
        // sets store.
        return Matches(Path.GetExtension(r.Name ?? string.Empty), r.SizeBytes, r.ModifiedUtc, r.IsDirectory);
    }
}
