/*
 * Initialises PDFium at most once per process through a double-checked lock. Shutdown destroys the
 * library and clears the flag, so a later EnsureLoaded initialises it again.
 */
using Foundation.Glance.Pdf.Native;

namespace Foundation.Glance.Pdf;

public static class PdfiumLibrary
{
    private static readonly object _gate = new();
    private static bool _initialized;

    public static void EnsureLoaded()
    {
        if (_initialized) return;
        lock (_gate)
        {
            if (_initialized) return;
            PdfiumNative.FPDF_InitLibrary();
            _initialized = true;
        }
    }

    public static void Shutdown()
    {
        lock (_gate)
        {
            if (!_initialized) return;
            PdfiumNative.FPDF_DestroyLibrary();
            _initialized = false;
        }
    }
}
