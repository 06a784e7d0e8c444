using System;
using System.Globalization;
using System.Linq;
using Foundation.Shell.Ui.Localization;
using WindowsMedia = System.Windows.Media;
using WMI = System.Windows.Media.Imaging;

namespace Foundation.Shell.Ui;

/// <summary>
/// Extracts a readable, grouped metadata view from a decoded
/// <see cref="WMI.BitmapFrame"/>. Every read goes through <c>Safe*</c>
/// helpers so files with thin or malformed metadata blocks degrade gracefully to
/// just the file-basics section.
///
/// Field sources (WIC/WPF reserved queries):
/// <list type="bullet">
///   <item>Camera/lens: camera make/model, software and date-taken from the
///         metadata properties; lens model/make from
///         <c>/app1/ifd/exif/{ushort=42036/42035}</c>.</item>
///   <item>Exposure: <c>/app1/ifd/exif/{ushort=33434/33437/34855/37386/37385/41987}</c>
///         for shutter, aperture, ISO, focal length, flash, white balance.</item>
///   <item>GPS: <c>/app1/ifd/gps/...</c> with Latitude/Longitude packed as
///         a ulong[3] rational array.</item>
///   <item>Authoring: title, author/artist, copyright, comment.</item>
///   <item>Orientation: root IFD key 274, mapped to the EXIF descriptive
///         string (1..8).</item>
/// </list>
/// </summary>
public static class ImageMetadataExtractor
{
    private const string ExifIfd = "/app1/{ushort=0}/{ushort=34665}";

    /// <param name="frame">Decoded frame, typically from BitmapCacheOption.OnLoad.</param>
    /// <param name="fileSizeBytes">For the General section; pass -1 to skip.</param>
    public static ImageMetadata Build(WMI.BitmapFrame frame, long fileSizeBytes)
    {
        // Sections are appended in a fixed order: File, Camera, Exposure, Location, Other. The
        // File section is always present.
        var md = new ImageMetadata();

        // ---------------- General ----------------
        var general = new MetadataSection { Title = LocalizationManager.Instance["ImgMeta_Section_File"] };
        general.Pairs.Add(P("ImgMeta_Label_Format", DescribeFormat(frame)));
        general.Pairs.Add(P("ImgMeta_Label_Dimensions", $"{frame.PixelWidth} × {frame.PixelHeight} pixels"));
        // Integer pixel count over one million, shown with at most one decimal: 4000 × 3000 gives
        // 12,000,000 / 1e6 = "12 MP".
        general.Pairs.Add(P("ImgMeta_Label_Megapixels", $"{frame.PixelWidth * frame.PixelHeight / 1_000_000.0:0.#} MP"));
        general.Pairs.Add(P("ImgMeta_Label_DPI", $"{frame.DpiX:0} × {frame.DpiY:0}"));

        // Physical print size derived from DPI. DPI values of 30 or less
        // don't carry meaningful print intent - skip the row.
        if (frame.DpiX > 30 && frame.DpiY > 30)
        {
            // Inches are pixels divided by dots per inch: 3000 px at 300 DPI is 10 in, and 10 ×
            // 2.54 gives 25.4 cm.
            var w = frame.PixelWidth / frame.DpiX;
            var h = frame.PixelHeight / frame.DpiY;
            var wCm = w * 2.54;
            var hCm = h * 2.54;
            general.Pairs.Add(P(
                "ImgMeta_Label_PrintSize",
                $"{w:0.##} × {h:0.##} in  ({wCm:0.#} × {hCm:0.#} cm)"));
        }
        general.Pairs.Add(P("ImgMeta_Label_BitDepth", $"{frame.Format.BitsPerPixel} bpp ({DescribePixelFormat(frame.Format)})"));
        // A zero size also omits the row, not only the -1 sentinel.
        if (fileSizeBytes > 0)
            general.Pairs.Add(P("ImgMeta_Label_FileSize", FormatSize(fileSizeBytes)));
        md.Sections.Add(general);

        // Bail out gracefully if no file metadata reader is available.
        var bm = SafeMetadata(frame);
        // Without a BitmapMetadata reader the result holds only the File section.
        if (bm is null) return md;

        // ---------------- Camera ----------------
        var camera = new MetadataSection { Title = LocalizationManager.Instance["ImgMeta_Section_Camera"] };
        var maker = SafeProp(() => bm.CameraManufacturer);
        var model = SafeProp(() => bm.CameraModel);
        // ?? falls back to the make only when the model query yields null. An empty model string
        // stops the fallback, and the Lens row is then skipped.
        var lens  = SafeQueryString(bm, "/app1/ifd/exif/{ushort=42036}")   // LensModel
                 ?? SafeQueryString(bm, "/app1/ifd/exif/{ushort=42035}");  // LensMake
        var app   = SafeProp(() => bm.ApplicationName);
        var date  = SafeProp(() => bm.DateTaken);

        if (!string.IsNullOrEmpty(maker) || !string.IsNullOrEmpty(model))
        {
            // Empty parts are dropped before joining, so a file with only a model shows just the
            // model, with no leading space.
            var combined = string.Join(" ", new[] { maker, model }.Where(s => !string.IsNullOrEmpty(s)));
            camera.Pairs.Add(P("ImgMeta_Label_Camera", combined));
        }
        if (!string.IsNullOrEmpty(lens))
            camera.Pairs.Add(P("ImgMeta_Label_Lens", lens));
        if (!string.IsNullOrEmpty(date))
            camera.Pairs.Add(P("ImgMeta_Label_DateTaken", FormatExifDateTime(date)));
        if (!string.IsNullOrEmpty(app))
            camera.Pairs.Add(P("ImgMeta_Label_Software", app));
        if (camera.Pairs.Count > 0)
            md.Sections.Add(camera);

        // ---------------- Exposure ----------------
        var exposure = new MetadataSection { Title = LocalizationManager.Instance["ImgMeta_Section_Exposure"] };

        var fNumber = SafeQueryRational(bm, "/app1/ifd/exif/{ushort=33437}"); // aperture f/N
        if (fNumber.HasValue)    exposure.Pairs.Add(P("ImgMeta_Label_Aperture", $"f/{fNumber.Value:0.0}"));

        // Kept as numerator and denominator rather than a double so FormatShutter can print exact
        // fractions like 1/250. The Denom > 0 check keeps zero denominators out.
        var exposureTimeRational = SafeQueryRationalParts(bm, "/app1/ifd/exif/{ushort=33434}");
        if (exposureTimeRational.Num.HasValue && exposureTimeRational.Denom.HasValue && exposureTimeRational.Denom.Value > 0)
            exposure.Pairs.Add(P("ImgMeta_Label_Shutter", FormatShutter(exposureTimeRational.Num.Value, exposureTimeRational.Denom.Value)));

        var iso = SafeQueryInt(bm, "/app1/ifd/exif/{ushort=34855}"); // ISO
        if (iso.HasValue) exposure.Pairs.Add(P("ImgMeta_Label_ISO", iso.Value.ToString()));

        var focalLength = SafeQueryRational(bm, "/app1/ifd/exif/{ushort=37386}");
        if (focalLength.HasValue) exposure.Pairs.Add(P("ImgMeta_Label_FocalLength", $"{focalLength.Value:0.#} mm"));

        var flash = SafeQueryInt(bm, "/app1/ifd/exif/{ushort=37385}");
        if (flash.HasValue) exposure.Pairs.Add(P("ImgMeta_Label_Flash", DescribeFlash(flash.Value)));

        var wb = SafeQueryInt(bm, "/app1/ifd/exif/{ushort=41987}");
        // Only 0 maps to Auto; every other stored value is shown as Manual.
        if (wb.HasValue) exposure.Pairs.Add(P("ImgMeta_Label_WhiteBalance", wb.Value == 0 ? "Auto" : "Manual"));

        if (exposure.Pairs.Count > 0)
            md.Sections.Add(exposure);

        // ---------------- Location ----------------
        var gps = SafeQueryGps(bm);
        if (gps is { } g)
        {
            var coordText = $"{g.Lat:0.######}, {g.Lon:0.######}";
            // The "0.######" format of the text is not culture-forced; a culture with a comma
            // decimal separator would alter the text, while the URL uses the invariant culture.
            var gpsUrl = FormattableString.Invariant($"https://www.google.com/maps?q={g.Lat:0.######},{g.Lon:0.######}");
            // Location is the only section given a CopyValue and MapsUrl, so it is the only one
            // that can be activated to copy coordinates.
            var loc = new MetadataSection
            {
                Title = LocalizationManager.Instance["ImgMeta_Section_Location"],
                CopyValue = coordText,
                MapsUrl = gpsUrl
            };
            loc.Pairs.Add(P("ImgMeta_Label_Coordinates", coordText));
            md.Sections.Add(loc);
        }

        // ---------------- Other ----------------
        var other = new MetadataSection { Title = LocalizationManager.Instance["ImgMeta_Section_Other"] };
        var title  = SafeProp(() => bm.Title);
        var author = SafeAuthor(bm);
        var copyright = SafeProp(() => bm.Copyright);
        var comment = SafeProp(() => bm.Comment);
        var orientation = SafeQueryInt(bm, "/app1/ifd/{ushort=274}");

        if (!string.IsNullOrEmpty(title))     other.Pairs.Add(P("ImgMeta_Label_Title", title));
        if (!string.IsNullOrEmpty(author))    other.Pairs.Add(P("ImgMeta_Label_Author", author));
        if (!string.IsNullOrEmpty(copyright)) other.Pairs.Add(P("ImgMeta_Label_Copyright", copyright));
        if (!string.IsNullOrEmpty(comment))   other.Pairs.Add(P("ImgMeta_Label_Comment", comment));
        if (orientation.HasValue) other.Pairs.Add(P("ImgMeta_Label_Orientation", DescribeOrientation(orientation.Value)));
        if (other.Pairs.Count > 0) md.Sections.Add(other);

        return md;
    }

    // ===================== Helpers =====================

    private static MetadataPair P(string labelKey, string value) => new MetadataPair { Label = LocalizationManager.Instance[labelKey], Value = value };

    /// <summary>
    /// Uses the first entry of the codec's comma-separated MIME list, so "image/jpeg,image/jpe"
    /// gives "image/jpeg". Any exception, a missing decoder or an empty list leaves "Unknown".
    /// </summary>
    private static string DescribeFormat(WMI.BitmapFrame frame)
    {
        var codec = "Unknown";
        try
        {
            if (frame.Decoder is not null)
            {
                var mime = frame.Decoder.CodecInfo?.MimeTypes ?? string.Empty;
                if (!string.IsNullOrEmpty(mime)) codec = mime.Split(',')[0].Trim();
            }
        }
        catch { }

        // Known MIME types get short names; any other MIME string is shown as it is.
        return codec switch
        {
            "image/jpeg" => "JPEG",
            "image/png"  => "PNG",
            "image/gif"  => "GIF",
            "image/bmp"  => "BMP",
            "image/tiff" => "TIFF",
            "image/x-icon" or "image/vnd.microsoft.icon" => "ICO",
            _ => codec
        };
    }

    /// <summary>
    /// Order matters: "Bgra" must be replaced before "Bgr", or "Bgra32" would become "BGRa32"
    /// instead of "BGRA32".
    /// </summary>
    private static string DescribePixelFormat(WindowsMedia.PixelFormat pf) => pf.ToString()
        .Replace("Bgra", "BGRA")
        .Replace("Bgr",  "BGR")
        .Replace("Rgba", "RGBA")
        .Replace("Rgb",  "RGB");

    /// <summary>
    /// Only bit 0 is read, so 0x19 shows "Fired" and 0x10 shows "No flash"; the other flash bits
    /// are ignored.
    /// </summary>
    private static string DescribeFlash(int flag)
    {
        // Bit 0: flash fired
        return (flag & 0x1) == 0 ? "No flash" : "Fired";
    }

    /// <summary>
    /// Values outside 1..8 show their number, for example "Unknown (9)".
    /// </summary>
    private static string DescribeOrientation(int value) => value switch
    {
        1 => "Normal",
        2 => "Mirrored",
        3 => "Rotated 180°",
        4 => "Mirrored, rotated 180°",
        5 => "Mirrored, rotated 90° CCW",
        6 => "Rotated 90° CW",
        7 => "Mirrored, rotated 90° CW",
        8 => "Rotated 90° CCW",
        _ => $"Unknown ({value})",
    };

    /// <summary>
    /// 1/250 gives 0.004 s, and rounding 1/0.004 gives "1/250 s". 13/10 is at least one second and
    /// gives "1.3 s".
    /// </summary>
    private static string FormatShutter(uint num, uint denom)
    {
        if (denom == 0) return "—";
        var sec = (double)num / denom;
        if (sec >= 1) return $"{sec:0.#} s";
        // sub-second: express as 1/N
        var inv = (int)Math.Round(1.0 / sec);
        // When the reciprocal rounds to 1, a fraction would read "1/1". For 0.8 s, 1/0.8 = 1.25
        // rounds to 1, so the decimal "0.8 s" is shown instead.
        if (inv <= 1) return $"{sec:0.###} s";
        return $"1/{inv} s";
    }

    /// <summary>
    /// Reformats an EXIF "YYYY:MM:DD HH:mm:ss" string into ISO 8601
    /// "YYYY-MM-DD HH:mm:ss". Falls back to the raw string when the value
    /// doesn't match the canonical pattern.
    /// </summary>
    private static string FormatExifDateTime(string raw)
    {
        // Null or empty input is returned unchanged.
        if (string.IsNullOrEmpty(raw)) return raw;
        if (DateTime.TryParseExact(raw, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
            return parsed.ToString("yyyy-MM-dd HH:mm:ss");
        return raw;
    }

    /// <summary>
    /// Divides by 1024 per step, stopping at TB. 1536 gives "1.5 KB", and anything under 1024 stays
    /// in bytes.
    /// </summary>
    private static string FormatSize(long bytes)
    {
        string[] units = { "B", "KB", "MB", "GB", "TB" };
        double v = bytes;
        int i = 0;
        while (v >= 1024 && i < units.Length - 1) { v /= 1024; i++; }
        return $"{v:0.#} {units[i]}";
    }

    // ----------- Safe metadata readers (never throws) -----------

    private static WMI.BitmapMetadata? SafeMetadata(WMI.BitmapFrame frame)
    {
        // The as-cast yields null when the frame's metadata is not a BitmapMetadata, and Build
        // treats that the same as a read failure.
        try { return frame.Metadata as WMI.BitmapMetadata; }
        catch { return null; }
    }

    /// <summary>
    /// A getter that throws is reported as null, the same as an absent value, so callers only test
    /// for null or empty.
    /// </summary>
    private static T? SafeProp<T>(Func<T?> getter) where T : class
    {
        try { return getter(); }
        catch { return default; }
    }

    private static string? SafeQueryString(WMI.BitmapMetadata m, string query)
    {
        // Non-string results are rendered with their own ToString.
        try { return m.GetQuery(query)?.ToString(); }
        catch { return null; }
    }

    private static int? SafeQueryInt(WMI.BitmapMetadata m, string query)
    {
        try
        {
            var raw = m.GetQuery(query);
            // Accepts the integer shapes a tag may arrive in. For a ushort array only the first
            // element is used, and any other type yields null.
            return raw switch
            {
                ushort u16 => u16,
                short  s16 => s16,
                uint   u32 => (int)u32,
                int    s32 => s32,
                ushort[] arr when arr.Length > 0 => arr[0],
                _ => null
            };
        }
        catch { return null; }
    }

    private static double? SafeQueryRational(WMI.BitmapMetadata m, string query)
    {
        var parts = SafeQueryRationalParts(m, query);
        // A zero denominator yields null rather than infinity: 28/10 gives 2.8, while 28/0 gives
        // null.
        if (parts.Num is { } n && parts.Denom is { } d && d != 0)
            return (double)n / d;
        return null;
    }

    private static (uint? Num, uint? Denom) SafeQueryRationalParts(WMI.BitmapMetadata m, string query)
    {
        try
        {
            var raw = m.GetQuery(query);
            switch (raw)
            {
                // 64-bit packed: low 32 bits = numerator, high 32 bits = denominator
                case ulong u64:
                    // For example, f/2.8 stored as 28/10 arrives as (10 << 32) | 28 and splits
                    // into 28 and 10.
                    return ((uint)(u64 & 0xFFFFFFFFUL), (uint)(u64 >> 32));
                case long s64:
                    // The same split for a signed value, masking after the shift so sign bits do
                    // not leak into the denominator.
                    return ((uint)(s64 & 0xFFFFFFFFL), (uint)((s64 >> 32) & 0xFFFFFFFFL));
                case double d:
                    // A plain double is rescaled to a fixed denominator of 1000: 2.8 becomes
                    // 2800/1000.
                    return ((uint?)Math.Round(d * 1000), 1000);
                default:
                    return (null, null);
            }
        }
        catch { return (null, null); }
    }

    private static string? SafeAuthor(WMI.BitmapMetadata m)
    {
        try
        {
            // Multiple authors are joined with ", ". An empty or missing list yields null, so the
            // Author row is skipped.
            var list = m.Author;
            if (list is null || list.Count == 0) return null;
            return string.Join(", ", list);
        }
        catch { return null; }
    }

    private static (double Lat, double Lon)? SafeQueryGps(WMI.BitmapMetadata m)
    {
        try
        {
            // Degrees, minutes and seconds arrive as three packed rationals. Reading them with as
            // means a different stored type counts as absent.
            var latDms = m.GetQuery("/app1/ifd/gps/{ushort=2}") as ulong[];
            var lonDms = m.GetQuery("/app1/ifd/gps/{ushort=4}") as ulong[];
            var latRef = m.GetQuery("/app1/ifd/gps/{ushort=1}") as string;
            var lonRef = m.GetQuery("/app1/ifd/gps/{ushort=3}") as string;

            // Both coordinates need at least three parts, otherwise no Location section is built.
            if (latDms is null || lonDms is null || latDms.Length < 3 || lonDms.Length < 3)
                return null;

            var lat = ToDegrees(latDms);
            var lon = ToDegrees(lonDms);

            // A missing or unrecognised reference letter leaves the value positive, which means
            // north or east.
            if (string.Equals(latRef, "S", StringComparison.OrdinalIgnoreCase)) lat = -lat;
            if (string.Equals(lonRef, "W", StringComparison.OrdinalIgnoreCase)) lon = -lon;
            return (lat, lon);
        }
        catch { return null; }
    }

    /// <summary>
    /// Sums degrees + minutes/60 + seconds/3600. For 40/1, 26/1 and 4632/100 this gives 40 +
    /// 0.43333 + 0.01287 ≈ 40.4462.
    /// </summary>
    private static double ToDegrees(ulong[] dms)
    {
        // Same low-numerator, high-denominator layout as SafeQueryRationalParts. A zero
        // denominator counts that part as 0 instead of throwing.
        double Unpack(ulong v)
        {
            uint num = (uint)(v & 0xFFFFFFFFUL);
            uint den = (uint)(v >> 32);
            return den == 0 ? 0.0 : (double)num / den;
        }

        var d = Unpack(dms[0]);
        var m = Unpack(dms[1]);
        var s = Unpack(dms[2]);
        return d + m / 60.0 + s / 3600.0;
    }
}
