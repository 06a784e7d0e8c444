/*
 * Holds one row of a file listing, built from a contract FileEntry (From), from a path read off
 * disk (FromFileSystem) or as a ".." placeholder (ParentEntry). At build time, static helpers turn
 * raw sizes, timestamps, extensions and cloud state into display strings, icon glyphs and kind
 * buckets. Most members are init-only. The mutable ones (kind bucket, git status, link info,
 * expansion, renaming, thumbnail) raise PropertyChanged only when the stored value really changes,
 * so a bound view can be updated after the row exists. Thumbnails load lazily:
 * EnsureThumbnailLoaded hands the path to ThumbnailCache, and its callback assigns Thumbnail.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Media;
using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Ui;

public sealed class DirEntryRow : INotifyPropertyChanged
{
    /// <summary>
    /// 25L * 1024 * 1024 = 26,214,400 bytes; the L suffix makes the product a long.
    /// </summary>
    public const long MaxInlineDecodeBytes = 25L * 1024 * 1024;

    public string Path { get; init; }
    public string Name { get; init; }
    public bool IsDirectory { get; init; }
    public string Type { get; init; }
    /// <summary>
    /// Unlike the other derived strings, this has a setter. Object initializers in the factories go
    /// through it, but no handler can be attached yet, so no event fires then.
    /// </summary>
    private string _kindBucket;
    public string KindBucket
    {
        get => _kindBucket;
        set
        {
            if (_kindBucket == value) return;
            _kindBucket = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KindBucket)));
        }
    }
    public string Size { get; init; }
    public string Modified { get; init; }
    public string ModifiedRelative { get; init; }
    /// <summary>
    /// Set to -1 for directories and the parent entry, which keeps them apart from a real zero-byte
    /// file.
    /// </summary>
    public long SizeBytes { get; init; }
    /// <summary>
    /// DateTime.MinValue stands for an unknown time; FormatRelative and the factories then render
    /// it as an empty string.
    /// </summary>
    public DateTime ModifiedUtc { get; init; }
    public string Cloud { get; init; }
    public string? CloudTooltip { get; init; }

    private string _gitStatus = "";
    public string GitStatus
    {
        get => _gitStatus;
        set
        {
            // Null is stored as "", so the getter never returns null, and assigning null after ""
            // raises no event.
            var s = value ?? "";
            if (_gitStatus == s) return;
            _gitStatus = s;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GitStatus)));
        }
    }

    private string? _gitStatusTooltip;
    public string? GitStatusTooltip
    {
        get => _gitStatusTooltip;
        set
        {
            if (_gitStatusTooltip == value) return;
            _gitStatusTooltip = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GitStatusTooltip)));
        }
    }

    private bool _isSymlink;
    public bool IsSymlink
    {
        get => _isSymlink;
        set
        {
            if (_isSymlink == value) return;
            _isSymlink = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSymlink)));
        }
    }

    private string? _linkTarget;
    public string? LinkTarget
    {
        get => _linkTarget;
        set
        {
            if (_linkTarget == value) return;
            _linkTarget = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LinkTarget)));
        }
    }

    public bool IsLocked { get; init; }
    public bool IsHidden { get; init; }

    public int Depth { get; init; }

    private bool _isExpanded;
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded == value) return;
            _isExpanded = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
        }
    }

    public bool HasChildren { get; init; }
    public string Icon { get; init; }

    private bool _isRenaming;
    public bool IsRenaming
    {
        get => _isRenaming;
        set
        {
            if (_isRenaming == value) return;
            _isRenaming = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRenaming)));
        }
    }

    private ImageSource? _thumbnail;
    /// <summary>
    /// This is an int rather than a bool so Interlocked.Exchange can flip it atomically: 0 means
    /// not started, 1 means started.
    /// </summary>
    private int _thumbnailLoadStarted;

    public ImageSource? Thumbnail
    {
        get => _thumbnail;
        set
        {
            // Comparison is by identity, so assigning the same image instance again raises no
            // event.
            if (ReferenceEquals(_thumbnail, value)) return;
            _thumbnail = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Thumbnail)));
        }
    }

    public void EnsureThumbnailLoaded(int decodeHeight)
    {
        // The flag is claimed before any other check, so only the first call proceeds, even across
        // threads. Directories and empty paths also set it, so later calls return at once, and a
        // decode that fails is never retried.
        if (Interlocked.Exchange(ref _thumbnailLoadStarted, 1) != 0) return;
        if (string.IsNullOrEmpty(Path) || IsDirectory) return;
        // Only a non-null result is assigned, so a failed decode leaves Thumbnail null rather than
        // clearing an image.
        ThumbnailCache.BeginDecode(Path, decodeHeight, ModifiedUtc, decoded =>
        {
            if (decoded is not null) Thumbnail = decoded;
        });
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The timestamp is shown in local time. Directories get a blank Size and SizeBytes -1, and
    /// every directory except one named ".." is marked as having children.
    /// </summary>
    public static DirEntryRow From(FileEntry e) => new()
    {
        Path = e.Path,
        Name = e.Name,
        IsDirectory = e.IsDirectory,
        Type = e.IsDirectory ? "Folder" : ExtTypeLabel(e.Name),
        Size = e.IsDirectory ? "" : FormatSize(e.SizeBytes),
        Modified = e.ModifiedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
        ModifiedRelative = FormatRelative(e.ModifiedUtc),
        Cloud = FormatCloud(e.CloudState),
        CloudTooltip = FormatCloudTooltip(e.CloudState),
        SizeBytes = e.IsDirectory ? -1 : e.SizeBytes,
        ModifiedUtc = e.ModifiedUtc,
        Icon = DetermineIcon(e.Name, e.IsDirectory),
        KindBucket = DetermineKind(e.Name, e.IsDirectory),
        IsLocked = (e.Attributes & Foundation.Shell.Contracts.V1.Common.FileAttributes.ReadOnly) != 0,
        IsHidden = (e.Attributes & Foundation.Shell.Contracts.V1.Common.FileAttributes.Hidden) != 0,
        Depth = 0,
        HasChildren = e.IsDirectory && e.Name != ".."
    };

    /// <summary>
    /// Resolve the reparse-point / symlink shape of a disk path.
    /// Returns (false, null) for non-link paths and for empty or
    /// unreadable cases.
    /// </summary>
    internal static (bool IsSymlink, string? Target) ResolveLinkInfo(string path, bool isDirectory)
    {
        // Empty paths and any exception while reading attributes, such as access denied or a path
        // that is gone, give (false, null).
        if (string.IsNullOrEmpty(path)) return (false, null);
        try
        {
            // The caller's flag decides which info type is built; the path is not checked for
            // being a directory here.
            FileSystemInfo info = isDirectory ? new DirectoryInfo(path) : new FileInfo(path);
            if ((info.Attributes & System.IO.FileAttributes.ReparsePoint) == 0) return (false, null);
            // Any reparse point counts as a link. LinkTarget can be null for one that is not a
            // symbolic link or junction, which gives (true, null).
            var target = info.LinkTarget;
            return (true, target);
        }
        catch
        {
            return (false, null);
        }
    }

    public static DirEntryRow? FromFileSystem(string path)
        => FromFileSystem(path, depth: 0);

    public static DirEntryRow? FromFileSystem(string path, int depth)
    {
        if (string.IsNullOrEmpty(path)) return null;
        // The file check runs only when the path is not a directory, and a path that is neither
        // yields no row.
        var isDir = Directory.Exists(path);
        var isFile = !isDir && File.Exists(path);
        if (!isDir && !isFile) return null;

        var name = System.IO.Path.GetFileName(path);
        // GetFileName returns "" for a root or a path ending in a separator, so "C:\" becomes its
        // own name.
        if (string.IsNullOrEmpty(name)) name = path;

        // These defaults survive if reading metadata throws, for example when the file disappears
        // after the existence check: size 0, MinValue time (blank Modified and ModifiedRelative),
        // and no attributes, so the row is neither locked nor hidden.
        long sizeBytes = 0;
        DateTime modifiedUtc = DateTime.MinValue;
        System.IO.FileAttributes attrs = System.IO.FileAttributes.None;
        try
        {
            if (isFile)
            {
                var fi = new FileInfo(path);
                sizeBytes = fi.Length;
                modifiedUtc = fi.LastWriteTimeUtc;
                attrs = fi.Attributes;
            }
            else
            {
                var di = new DirectoryInfo(path);
                modifiedUtc = di.LastWriteTimeUtc;
                attrs = di.Attributes;
            }
        }
        catch
        {
            // ignore; row shows minimal info
        }

        // Disk paths carry no cloud state, so Cloud is blank and CloudTooltip is null. Depth comes
        // from the caller for nested tree rows.
        return new DirEntryRow
        {
            Path = path,
            Name = name,
            IsDirectory = isDir,
            Type = isDir ? "Folder" : ExtTypeLabel(name),
            Size = isDir ? "" : FormatSize(sizeBytes),
            Modified = modifiedUtc == DateTime.MinValue ? "" : modifiedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
            ModifiedRelative = FormatRelative(modifiedUtc),
            SizeBytes = isDir ? -1 : sizeBytes,
            ModifiedUtc = modifiedUtc,
            Icon = DetermineIcon(name, isDir),
            KindBucket = DetermineKind(name, isDir),
            Cloud = "",
            CloudTooltip = null,
            IsLocked = (attrs & System.IO.FileAttributes.ReadOnly) != 0,
            IsHidden = (attrs & System.IO.FileAttributes.Hidden) != 0,
            Depth = depth,
            HasChildren = isDir && name != ".."
        };
    }

    /// <summary>
    /// Members not listed keep their defaults. HasChildren is false, so this row is not expandable,
    /// and ModifiedRelative, IsLocked and IsHidden are left unset.
    /// </summary>
    public static DirEntryRow ParentEntry(string parentPath) => new()
    {
        Path = parentPath,
        Name = "..",
        IsDirectory = true,
        Type = "Folder",
        Size = "",
        Modified = "",
        Cloud = "",
        CloudTooltip = null,
        SizeBytes = -1,
        ModifiedUtc = DateTime.MinValue,
        Icon = "\uE72B", // Up vector
        KindBucket = "Folder"
    };

    /// <summary>
    /// GNOME-style relative timestamp. Returns empty for MinValue, applies
    /// bucketing: just now / x min ago / x hours ago / yesterday / x days ago /
    /// MMM d (this year) / yyyy-MM-dd (older). Apparent future timestamps fall
    /// back to absolute yyyy-MM-dd HH:mm so clock skew doesn't render as "later".
    /// </summary>
    private static string FormatRelative(DateTime utc)
    {
        if (utc == DateTime.MinValue) return "";
        var now = DateTime.UtcNow;
        var delta = now - utc;
        // A negative delta means the time is in the future.
        if (delta.TotalSeconds < 0) return utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        if (delta.TotalSeconds < 60) return "just now";
        // The minute count is truncated: 90 seconds gives "1 min ago" and 59.9 minutes gives "59
        // min ago".
        if (delta.TotalMinutes < 60) return $"{(int)delta.TotalMinutes} min ago";
        if (delta.TotalHours < 24) { var h = (int)delta.TotalHours; return h == 1 ? "1 hour ago" : $"{h} hours ago"; }
        // Days are truncated too, so 36 hours (1.5 days) reads "yesterday" and 6.9 days reads "6
        // days ago".
        if (delta.TotalDays < 7) { var d = (int)delta.TotalDays; return d == 1 ? "yesterday" : $"{d} days ago"; }
        var localDt = utc.ToLocalTime();
        // The year is compared in local time, so 10 days ago during early January falls through to
        // the full yyyy-MM-dd form. "MMM d" uses the current culture's month names.
        if (localDt.Year == DateTime.Now.Year) return localDt.ToString("MMM d");
        return localDt.ToString("yyyy-MM-dd");
    }

    /// <summary>Determine icon based on file extension.</summary>
    private static string DetermineIcon(string? name, bool isDirectory)
    {
        if (isDirectory) return "\uE8B7"; // Folder
        if (string.IsNullOrEmpty(name)) return "\uE7C3"; // unknown

        // GetExtension keeps the dot, and lowercasing makes "PHOTO.JPG" match ".jpg". The photo
        // list is narrower than DetermineKind's image list, so .heic and .avif get the generic
        // glyph while their kind is "Image".
        var ext = System.IO.Path.GetExtension(name).ToLowerInvariant();
        return ext switch
        {
            ".png" or ".jpg" or ".gif" or ".bmp" or ".tif" or ".ico" or ".svg" or ".jpeg" or ".tiff" or ".webp" => "\uE8B9", // Photo
            _ => "\uE7C3" // Generic file
        };
    }

    /// <summary>Determine kind bucket based on file extension (Files-style).</summary>
    public static string DetermineKind(string? name, bool isDirectory)
    {
        if (isDirectory) return "Folder";
        if (string.IsNullOrEmpty(name)) return "Other";

        // A name with no extension gives "" and falls to "Other".
        var ext = System.IO.Path.GetExtension(name).ToLowerInvariant();
        return ext switch
        {
            ".png" or ".jpg" or ".jpeg" or ".gif" or ".bmp" or ".tif" or ".tiff" or ".ico" or ".svg" or ".webp" or ".heic" or ".avif" => "Image",
            ".pdf" or ".doc" or ".docx" or ".rtf" or ".odt" or ".xls" or ".xlsx" or ".ods" or ".csv" or ".ppt" or ".pptx" or ".odp" or ".md" or ".txt" or ".log" => "Document",
            ".mp3" or ".wav" or ".flac" or ".ogg" or ".m4a" or ".aac" or ".wma" or ".opus" => "Audio",
            ".mp4" or ".mov" or ".avi" or ".mkv" or ".webm" or ".wmv" or ".m4v" or ".flv" => "Video",
            ".zip" or ".rar" or ".7z" or ".tar" or ".gz" or ".bz2" or ".xz" or ".zst" or ".iso" => "Archive",
            ".cs" or ".js" or ".ts" or ".tsx" or ".jsx" or ".py" or ".go" or ".rs" or ".java" or ".kt" or ".cpp" or ".cc" or ".c" or ".h" or ".hpp" or ".rb" or ".php" or ".swift" or ".sql" or ".html" or ".htm" or ".css" or ".scss" or ".less" or ".json" or ".xml" or ".yaml" or ".yml" or ".toml" or ".sh" or ".ps1" or ".bat" or ".cmd" => "Code",
            ".exe" or ".msi" or ".dll" or ".appx" or ".msix" => "Executable",
            _ => "Other"
        };
    }

    private static string FormatCloud(CloudFileState? s)
    {
        // States are checked in priority order: error, uploading, dirty, cached, then a tier other
        // than Standard. A file that is both dirty and uploading therefore shows "Uploading".
        if (s is null) return "";
        if (!string.IsNullOrEmpty(s.LastError)) return "Failed";
        if (s.IsUploading) return "Uploading";
        if (s.IsDirty) return "Dirty";
        if (s.IsCached) return "Cached";
        if (!string.IsNullOrEmpty(s.Tier) && !string.Equals(s.Tier, "Standard", StringComparison.OrdinalIgnoreCase))
            return s.Tier;
        return "Cloud";
    }

    private static string? FormatCloudTooltip(CloudFileState? s)
    {
        if (s is null) return null;
        var sb = new StringBuilder();
        // The first line is always either Dirty or Clean, so a non-null state never gives an empty
        // tooltip. TrimEnd removes the newline left by the last AppendLine.
        sb.AppendLine(s.IsDirty ? "Dirty: pending upload" : "Clean");
        if (s.IsUploading) sb.AppendLine("Uploading: in flight");
        if (s.IsCached) sb.AppendLine("Cached: chunks present locally");
        if (!string.IsNullOrEmpty(s.Tier)) sb.AppendLine($"Tier: {s.Tier}");
        if (!string.IsNullOrEmpty(s.LastError)) sb.AppendLine($"Last error: {s.LastError}");
        return sb.ToString().TrimEnd();
    }

    private static string ExtTypeLabel(string name)
    {
        // Only the text after the last dot counts, upper-cased: "a.tar.gz" gives "GZ File",
        // ".gitignore" gives "GITIGNORE File", and "notes." or "README" give "File".
        var dot = name.LastIndexOf('.');
        return dot < 0 || dot == name.Length - 1 ? "File" : name[(dot + 1)..].ToUpperInvariant() + " File";
    }

    private static string FormatSize(long bytes)
    {
        // Negative sizes render as a dash. The factories never call this for directories, whose
        // SizeBytes is -1.
        if (bytes < 0) return "—";
        string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
        double d = bytes; int u = 0;
        // Division stops once the value is below 1024 or the unit reaches PB. For example, 1536
        // gives "1.5 KB" and 1048576 gives "1 MB", because "0.#" drops a zero decimal. 1000 stays
        // "1000 B". The decimal separator follows the current culture.
        while (d >= 1024 && u < units.Length - 1) { d /= 1024; u++; }
        return $"{d:0.#} {units[u]}";
    }
}
