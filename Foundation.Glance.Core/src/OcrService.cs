namespace Foundation.Glance.Core;

/// <summary>
/// Text recognition over a BGRA pixel buffer. The recognizer is Windows.Media.Ocr, which needs a
/// Windows SDK target framework; this assembly targets plain net10.0-windows, so OCR reports
/// itself unavailable and callers show their "not available" guidance.
/// </summary>
public static class OcrService
{
    public static bool IsAvailable() => false;

    public static Task<string?> RecognizeTextAsync(byte[] bgraPixels, int width, int height)
    {
        throw new PlatformNotSupportedException("OCR needs Windows.Media.Ocr, which this build does not include.");
    }
}
