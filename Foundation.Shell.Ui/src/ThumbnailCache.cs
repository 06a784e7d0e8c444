using System.Collections.Concurrent;
using System.Windows.Media.Imaging;

namespace Foundation.Shell.Ui;

/// <summary>
/// Process-wide cache of decoded image thumbnails keyed by path, decode height and modification
/// time (so an edited file decodes again). Decoding runs on the thread pool; bitmaps are frozen
/// so any thread may use them.
/// </summary>
public static class ThumbnailCache
{
    private const int MaxEntries = 2000;

    private static readonly ConcurrentDictionary<(string Path, int Height, DateTime Modified), BitmapSource> Cache = new();

    public static bool TryGet(string path, int decodeHeight, DateTime modifiedUtc, out BitmapSource? bitmap)
    {
        var found = Cache.TryGetValue((path, decodeHeight, modifiedUtc), out var bmp);
        bitmap = bmp;
        return found;
    }

    /// <summary>
    /// Decodes <paramref name="path"/> at <paramref name="decodeHeight"/> pixels high in the
    /// background and calls <paramref name="onDecoded"/> with the bitmap, or null when the file
    /// cannot be decoded.
    /// </summary>
    public static void BeginDecode(string path, int decodeHeight, DateTime modifiedUtc, Action<BitmapSource?> onDecoded)
    {
        var key = (path, decodeHeight, modifiedUtc);
        if (Cache.TryGetValue(key, out var cached))
        {
            onDecoded(cached);
            return;
        }

        _ = Task.Run(() =>
        {
            BitmapSource? result = null;
            try
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bmp.DecodePixelHeight = decodeHeight;
                bmp.UriSource = new Uri(path);
                bmp.EndInit();
                bmp.Freeze();
                if (Cache.Count >= MaxEntries) Cache.Clear();
                Cache[key] = bmp;
                result = bmp;
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger()?.LogDebug($"[ThumbnailCache] decode failed for '{path}': {ex.Message}");
            }
            onDecoded(result);
        });
    }
}
