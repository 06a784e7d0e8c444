using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Foundation.Shell.Ui.Converters;

/// <summary>
/// Classic Finder logic. Two decisions:
///   1. Folder rows (DirEntryRow.IsDirectory == true) ⇒ look up a known
///      well-known folder by leaf name (Documents / Downloads / Pictures /
///      etc.) and return its bundled Finder 3D folder PNG. Falls back to
///      <c>folder.png</c>, then to the OS icon resolver.
///   2. File rows ⇒ raster image extension under size cap ⇒ cached
///      thumbnail of the file itself; otherwise extension / KindBucket
///      shortcut to a bundled Finder 3D filetype PNG; fallback to OS icon
///      resolver.
/// </summary>
public sealed class FinderThumbnailConverter : IValueConverter
{
    public const int DecodeHeight = 256;

    /// <summary>
    /// Shared across all instances and threads, and never evicted. A failed load is cached as null,
    /// so a missing asset is not retried.
    /// </summary>
    private static readonly ConcurrentDictionary<string, BitmapImage> _imageCache = new();

    private const string GenericFolderUri = "/Assets/Finder/folders/folder.png";
    private const string GenericFiletypeUri = "/Assets/Finder/filetypes/generic.png";

    /// <summary>
    /// Well-known folder leaf names (lower-cased) mapped to their Finder 3D
    /// asset URI. Match is case-insensitive against the row's name. Order
    /// doesn't matter — dictionary lookup is O(1) once we have the leaf.
    /// </summary>
    private static readonly Dictionary<string, string> _folderUriByLeaf = new(StringComparer.OrdinalIgnoreCase)
    {
        ["documents"]    = "/Assets/Finder/folders/folder-documents.png",
        ["downloads"]    = "/Assets/Finder/folders/folder-downloads.png",
        ["pictures"]     = "/Assets/Finder/folders/folder-pictures.png",
        ["music"]        = "/Assets/Finder/folders/folder-music.png",
        ["movies"]       = "/Assets/Finder/folders/folder-movies.png",
        ["videos"]       = "/Assets/Finder/folders/folder-movies.png",
        ["desktop"]      = "/Assets/Finder/folders/folder-desktop.png",
        ["applications"] = "/Assets/Finder/folders/folder-applications.png",
        ["library"]      = "/Assets/Finder/folders/folder-library.png",
        ["public"]       = "/Assets/Finder/folders/folder-public.png",
        ["system"]       = "/Assets/Finder/folders/folder-system.png",
        ["volumes"]      = "/Assets/Finder/folders/folder-volumes.png",
    };

    /// <summary>
    /// Lower-cased file extension → bundled Finder 3D PNG URI.
    /// </summary>
    private static readonly Dictionary<string, string> _filetypeUriByExt = new(StringComparer.OrdinalIgnoreCase)
    {
        [".pdf"]    = "/Assets/Finder/filetypes/pdf.png",
        // Shell
        [".sh"]     = "/Assets/Finder/filetypes/shell.png",
        [".ps1"]    = "/Assets/Finder/filetypes/shell.png",
        [".bat"]    = "/Assets/Finder/filetypes/shell.png",
        [".cmd"]    = "/Assets/Finder/filetypes/shell.png",
        [".py"]     = "/Assets/Finder/filetypes/shell.png",
        [".rb"]     = "/Assets/Finder/filetypes/shell.png",
        // Spreadsheet
        [".xlsx"]   = "/Assets/Finder/filetypes/spreadsheet.png",
        [".xls"]    = "/Assets/Finder/filetypes/spreadsheet.png",
        [".xlsm"]   = "/Assets/Finder/filetypes/spreadsheet.png",
        [".csv"]    = "/Assets/Finder/filetypes/spreadsheet.png",
        [".tsv"]    = "/Assets/Finder/filetypes/spreadsheet.png",
        [".ods"]    = "/Assets/Finder/filetypes/spreadsheet.png",
        // Books
        [".epub"]   = "/Assets/Finder/filetypes/book.png",
        [".mobi"]   = "/Assets/Finder/filetypes/book.png",
        // Email
        [".eml"]    = "/Assets/Finder/filetypes/email.png",
        [".msg"]    = "/Assets/Finder/filetypes/email.png",
        // 3D
        [".obj"]    = "/Assets/Finder/filetypes/3d.png",
        [".stl"]    = "/Assets/Finder/filetypes/3d.png",
        [".gltf"]   = "/Assets/Finder/filetypes/3d.png",
        [".glb"]    = "/Assets/Finder/filetypes/3d.png",
        [".fbx"]    = "/Assets/Finder/filetypes/3d.png",
        [".dae"]    = "/Assets/Finder/filetypes/3d.png",
        // Log
        [".log"]    = "/Assets/Finder/filetypes/log.png",
    };

    /// <summary>
    /// KindBucket → bundled filetype PNG. Coarse fallback when the extension
    /// didn't map to a specific Finder asset.
    /// </summary>
    private static readonly Dictionary<string, string> _filetypeUriByBucket = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Image"]      = "/Assets/Finder/filetypes/image.png",
        ["Document"]   = "/Assets/Finder/filetypes/text.png",
        ["Audio"]      = "/Assets/Finder/filetypes/audio.png",
        ["Video"]      = "/Assets/Finder/filetypes/video.png",
        ["Archive"]    = "/Assets/Finder/filetypes/archive.png",
        ["Code"]       = "/Assets/Finder/filetypes/code.png",
        ["Executable"] = "/Assets/Finder/filetypes/generic.png",
    };

    /// <summary>
    /// Loads a bundled Finder PNG via the pack:// URI scheme. Returns null if
    /// the asset is missing — caller falls back to a less-curated source.
    /// Cache is keyed by the pack-relative path (e.g.
    /// "/Assets/Finder/folders/folder.png") so different refs of the same URI
    /// share one BitmapImage.
    /// </summary>
    private static BitmapImage? LoadBundled(string packRelative)
    {
        if (string.IsNullOrEmpty(packRelative)) return null;
        return _imageCache.GetOrAdd(packRelative, static p =>
        {
            try
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri("pack://application:,,," + p, UriKind.Absolute);
                // OnLoad decoding together with Freeze lets the cached bitmap be used from any
                // thread.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();
                if (bmp.CanFreeze) bmp.Freeze();
                return bmp;
            }
            catch
            {
                // GetOrAdd stores this null; callers treat null as a missing asset and fall back.
                return null!;
            }
        });
    }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not DirEntryRow row) return null;
        if (string.IsNullOrEmpty(row.Path)) return null;

        if (row.IsDirectory)
        {
            return PickFolderImage(row);
        }

        return PickFileImage(row);
    }

    private static ImageSource? PickFolderImage(DirEntryRow row)
    {
        var leaf = row.Name;
        // ".." is excluded so the parent-directory row never takes a special folder glyph.
        if (!string.IsNullOrEmpty(leaf) && leaf != ".." &&
            _folderUriByLeaf.TryGetValue(leaf, out var bucketUri))
        {
            var bundled = LoadBundled(bucketUri);
            if (bundled is not null) return bundled;
        }

        var generic = LoadBundled(GenericFolderUri);
        if (generic is not null) return generic;

        // Passes isDirectory true so the OS resolver returns a folder icon.
        return ShellIcon.Resolve(row.Path, isDirectory: true);
    }

    private static ImageSource? PickFileImage(DirEntryRow row)
    {
        var ext = string.Empty;
        // If extension parsing throws, ext stays empty, so only the bucket and generic fallbacks
        // apply.
        try { ext = Path.GetExtension(row.Path).ToLowerInvariant(); } catch { /* IO */ }

        // 1. Raster image under 25 MB — show the cached decode of the file
        //    itself, otherwise kick off loading it and fall through.
        if (IsRasterImage(ext) && row.SizeBytes <= DirEntryRow.MaxInlineDecodeBytes)
        {
            // On a cache miss the load is started and a curated icon is shown meanwhile; the
            // thumbnail appears once the row updates.
            if (ThumbnailCache.TryGet(row.Path, DecodeHeight, row.ModifiedUtc, out var bmp) && bmp is not null)
                return bmp;
            row.EnsureThumbnailLoaded(DecodeHeight);
        }

        // 2. Curated Finder 3D filetype by extension.
        if (_filetypeUriByExt.TryGetValue(ext, out var exactUri))
        {
            var bundled = LoadBundled(exactUri);
            if (bundled is not null) return bundled;
        }

        // 3. Curated Finder 3D filetype by KindBucket.
        var bucket = row.KindBucket;
        if (!string.IsNullOrEmpty(bucket) && _filetypeUriByBucket.TryGetValue(bucket, out var bucketUri))
        {
            var bundled = LoadBundled(bucketUri);
            if (bundled is not null) return bundled;
        }

        // 4. Generic Finder document glyph.
        var generic = LoadBundled(GenericFiletypeUri);
        if (generic is not null) return generic;

        // 5. OS icon resolver fallback.
        return ShellIcon.Resolve(row.Path, isDirectory: false);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();

    private static bool IsRasterImage(string ext) => ext switch
    {
        ".png" or ".jpg" or ".gif" or ".bmp" or ".tif" or ".ico" or ".jpeg" or ".tiff" => true,
        _ => false,
    };

    /// <summary>
    /// Eager-decode every bundled Finder PNG into the _imageCache. Call
    /// once from a background thread at app startup to avoid a stall on
    /// the first rows that need them.
    /// </summary>
    public static void WarmBundled()
    {
        foreach (var uri in _folderUriByLeaf.Values) LoadBundled(uri);
        LoadBundled(GenericFolderUri);
        foreach (var uri in _filetypeUriByExt.Values) LoadBundled(uri);
        foreach (var uri in _filetypeUriByBucket.Values) LoadBundled(uri);
        LoadBundled(GenericFiletypeUri);
    }
}
