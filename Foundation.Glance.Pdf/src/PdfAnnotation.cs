/*
 * Exposes one PDFium annotation handle through managed properties: subtype, rectangle, color and
 * the Contents string. Each property reads through the Handle getter, so any access after disposal
 * throws ObjectDisposedException. Rect and Color return null when PDFium reports failure. Disposal
 * runs once, from Dispose or the finalizer, and closes the native handle only when this instance
 * owns it.
 */
using System;
using System.Runtime.InteropServices;
using Foundation.Glance.Pdf.Native;

namespace Foundation.Glance.Pdf;

/// <summary>
/// A single PDF annotation. Wraps an FPDF_ANNOTATION* handle scoped to
/// the page that owns it. The handle is closed on <see cref="Dispose"/>
/// or finalizer.
/// </summary>
public sealed class PdfAnnotation : IDisposable
{
    private IntPtr _handle;
    private readonly bool _ownsHandle;
    private bool _disposed;

    /// <summary>
    /// When ownsHandle is false, closing the handle stays the caller's job, and disposal only marks
    /// this wrapper as disposed.
    /// </summary>
    internal PdfAnnotation(IntPtr handle, bool ownsHandle)
    {
        _handle = handle;
        _ownsHandle = ownsHandle;
    }

    internal IntPtr Handle
    {
        get
        {
            if (_disposed) throw new ObjectDisposedException(nameof(PdfAnnotation));
            return _handle;
        }
    }

    public PdfAnnotationSubtype Subtype =>
        (PdfAnnotationSubtype)PdfiumNative.FPDFAnnot_GetSubtype(Handle);

    /// <summary>
    /// Page-space rect (left, bottom, right, top). PDF y is bottom-
    /// up; callers translating to top-down need to flip with
    /// <c>pageHeight - top</c>. Null on failure.
    /// </summary>
    public (float Left, float Bottom, float Right, float Top)? Rect
    {
        get
        {
            FS_RECTF r = default;
            return PdfiumNative.FPDFAnnot_GetRect(Handle, ref r) == 0
                ? null
                : (r.Left, r.Bottom, r.Right, r.Top);
        }
    }

    public (byte R, byte G, byte B, byte A)? Color
    {
        get
        {
            uint r = 0, g = 0, b = 0, a = 0;
            return PdfiumNative.FPDFAnnot_GetColor(Handle, 0, ref r, ref g, ref b, ref a) == 0
                ? null
                : ((byte)r, (byte)g, (byte)b, (byte)a);
        }
    }

    public string Contents
    {
        get
        {
            IntPtr keyPtr = Marshal.StringToHGlobalAnsi("Contents");
            try
            {
                // The first call passes no buffer and returns the byte size the UTF-16LE value
                // needs, including its two-byte terminator, so a length of 2 or less means an
                // empty string.
                uint len = PdfiumNative.FPDFAnnot_GetStringValue(Handle, keyPtr, IntPtr.Zero, 0);
                if (len <= 2) return string.Empty;
                IntPtr buf = Marshal.AllocHGlobal((int)len);
                try
                {
                    uint got = PdfiumNative.FPDFAnnot_GetStringValue(Handle, keyPtr, buf, len);
                    if (got == 0) return string.Empty;
                    // Drops the terminator: for "Hi" PDFium writes 6 bytes, giving 6/2 - 1 = 2
                    // characters.
                    int chars = (int)(got / 2) - 1;
                    return chars > 0 ? Marshal.PtrToStringUni(buf, chars) ?? string.Empty : string.Empty;
                }
                finally { Marshal.FreeHGlobal(buf); }
            }
            finally { Marshal.FreeHGlobal(keyPtr); }
        }
    }

    public void Dispose()
    {
        DisposeCore();
        GC.SuppressFinalize(this);
    }

    ~PdfAnnotation() => DisposeCore();

    private void DisposeCore()
    {
        if (_disposed) return;
        // Set before closing so that a second Dispose or the finalizer returns early and never
        // closes the handle twice.
        _disposed = true;
        if (_ownsHandle && _handle != IntPtr.Zero)
        {
            PdfiumNative.FPDFPage_CloseAnnot(_handle);
            _handle = IntPtr.Zero;
        }
    }
}
