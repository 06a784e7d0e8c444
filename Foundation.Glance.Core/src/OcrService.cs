using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Graphics.Imaging;
using Windows.Media.Ocr;

namespace Foundation.Glance.Core;

/// <summary>
/// Text recognition over a BGRA pixel buffer with Windows.Media.Ocr, in the languages of the
/// user's profile; it is available when one of them has an OCR language pack installed.
/// </summary>
public static class OcrService
{
    public static bool IsAvailable() => OcrEngine.TryCreateFromUserProfileLanguages() != null;

    public static async Task<string?> RecognizeTextAsync(byte[] bgraPixels, int width, int height)
    {
        var engine = OcrEngine.TryCreateFromUserProfileLanguages()
            ?? throw new PlatformNotSupportedException("No OCR language pack is installed for the user's languages.");
        using var bitmap = SoftwareBitmap.CreateCopyFromBuffer(bgraPixels.AsBuffer(), BitmapPixelFormat.Bgra8, width, height, BitmapAlphaMode.Straight);
        var result = await engine.RecognizeAsync(bitmap);
        return result.Text;
    }
}
