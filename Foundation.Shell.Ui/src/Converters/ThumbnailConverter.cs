using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Foundation.Shell.Ui.Converters;

/// <summary>
/// Picks a thumbnail when one is available, else falls back to the shell
/// icon pipeline. Decision order:
///   1. Folders ⇒ jumbo shell icon, else the small shell icon.
///   2. Raster images under the size cap ⇒ cached thumbnail of the file;
///      on a cache miss the load is kicked off and the icon is returned.
///   3. Otherwise ⇒ jumbo shell icon, else the small shell icon.
/// </summary>
public sealed class ThumbnailConverter : IValueConverter
{
    public const int DecodeHeight = 256;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not DirEntryRow row) return null;
        if (string.IsNullOrEmpty(row.Path)) return null;

        if (row.IsDirectory)
        {
            // Shell-jumbo icon; falls back to small icon if jumbo is unavailable.
            return ShellIcon.ResolveJumbo(row.Path) ?? ShellIcon.Resolve(row.Path, isDirectory: true);
        }

        // Unlike FinderThumbnailConverter, an exception from extension parsing is not caught here.
        var ext = Path.GetExtension(row.Path).ToLowerInvariant();
        // Same 25 MB cap and cache key as FinderThumbnailConverter; a cache miss returns the shell
        // icon while the load runs.
        if (IsRasterImage(ext) && row.SizeBytes <= DirEntryRow.MaxInlineDecodeBytes)
        {
            // Cache is keyed by path, height and modification time.
            if (ThumbnailCache.TryGet(row.Path, DecodeHeight, row.ModifiedUtc, out var bmp) && bmp is not null)
                return bmp;
            row.EnsureThumbnailLoaded(DecodeHeight);
        }

        return ShellIcon.ResolveJumbo(row.Path) ?? ShellIcon.Resolve(row.Path, isDirectory: false);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    private static bool IsRasterImage(string ext) => ext switch
    {
        ".png" or ".jpg" or ".gif" or ".bmp" or ".tif" or ".ico" or ".jpeg" or ".tiff" => true,
        _ => false,
    };
}
