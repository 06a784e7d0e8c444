using System;
using System.Collections.Generic;
using System.Text;
using Foundation.Glance.Pdf.Native;

namespace Foundation.Glance.Pdf;

/// <summary>
/// Text layer of a <see cref="PdfPage"/>, loaded via <c>FPDFText_LoadPage</c>. Provides
/// character-accurate text + bounding boxes and the PDFium find-engine, which together
/// give exact (charStart, charCount) pairs + per-match bounding rects for search hits.
/// </summary>
public sealed class PdfTextPage : IDisposable
{
    private readonly PdfDocument _document;
    private IntPtr _handle;
    private bool _disposed;

    internal PdfTextPage(PdfDocument document, IntPtr handle)
    {
        _document = document;
        _handle = handle;
    }

    private IntPtr Handle
    {
        get
        {
            if (_disposed) { throw new ObjectDisposedException(nameof(PdfTextPage)); }
            return _handle;
        }
    }

    /// <summary>Total text characters on the page.</summary>
    public int CharCount
    {
        get
        {
            lock (_document.Gate)
            {
                return PdfiumNative.FPDFText_CountChars(Handle);
            }
        }
    }

    /// <summary>
    /// Enumerate every occurrence of <paramref name="query"/> via PDFium's find engine.
    /// Yields <c>(charStart, charCount)</c> pairs in on-page order. Each native call runs
    /// under the document's gate so it is serialised like every other native PDFium call
    /// in this library — the underlying handle isn't thread-safe.
    /// </summary>
    public IEnumerable<(int charStart, int charCount)> Find(string query, bool caseSensitive = false, bool wholeWord = false)
    {
        if (string.IsNullOrEmpty(query)) { yield break; }

        uint flags = 0;
        if (caseSensitive) flags |= PdfiumNative.FPDF_MATCHCASE;
        if (wholeWord) flags |= PdfiumNative.FPDF_MATCHWHOLEWORD;

        IntPtr search;
        lock (_document.Gate)
        {
            // Only the find handle is created under the lock; the enumeration itself may be
            // suspended between yields while other threads use the gate.
            search = PdfiumNative.FPDFText_FindStart(Handle, query, flags, 0);
        }
        if (search == IntPtr.Zero) { yield break; }

        try
        {
            while (true)
            {
                int start, count;
                lock (_document.Gate)
                {
                    if (PdfiumNative.FPDFText_FindNext(search) == 0) { break; }
                    start = PdfiumNative.FPDFText_GetSchResultIndex(search);
                    count = PdfiumNative.FPDFText_GetSchCount(search);
                }
                // Stops on a zero-length match so a degenerate result cannot loop forever.
                if (count <= 0) { break; }
                yield return (start, count);
            }
        }
        finally
        {
            lock (_document.Gate)
            {
                // Runs when enumeration completes or the caller stops early, as long as the
                // enumerator is disposed.
                PdfiumNative.FPDFText_FindClose(search);
            }
        }
    }

    /// <summary>
    /// Extract the UTF-16 text for the character range <c>[start, start+count)</c>.
    /// Surrogate-pair and combining-mark boundaries are not adjusted.
    /// </summary>
    public string GetText(int charStart, int charCount)
    {
        if (charCount <= 0) { return string.Empty; }
        // One extra slot is reserved for the native null terminator.
        var buffer = new StringBuilder(charCount + 1);

        int written;
        lock (_document.Gate)
        {
            written = PdfiumNative.FPDFText_GetText(Handle, charStart, charCount, buffer);
        }
        // A return of 1 is only the terminator, so it counts as no text.
        if (written <= 1) { return string.Empty; }

        // FPDFText_GetText returns the count INCLUDING the null terminator; truncate the
        // builder to the real text length and return.
        if (buffer.Length > written - 1) { buffer.Length = written - 1; }
        return buffer.ToString();
    }

    /// <summary>
    /// Enumerate the bounding rects covering the given char range. PDFium splits matches
    /// that span baselines across multiple rects — callers that want a single highlight
    /// band wrap them in their own bounding box.
    /// </summary>
    public IEnumerable<(float left, float bottom, float right, float top)> GetRects(int charStart, int charCount)
    {
        int rectCount;
        lock (_document.Gate)
        {
            rectCount = PdfiumNative.FPDFText_CountRects(Handle, charStart, charCount);
        }
        for (int i = 0; i < rectCount; i++)
        {
            double l, t, r, b;
            int got;
            lock (_document.Gate)
            {
                got = PdfiumNative.FPDFText_GetRect(Handle, i, out l, out t, out r, out b);
            }
            // Rects that fail to read are skipped, so fewer than rectCount tuples may be yielded.
            if (got == 0) { continue; }
            yield return ((float)l, (float)b, (float)r, (float)t);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~PdfTextPage() => Dispose(false);

    private void Dispose(bool disposing)
    {
        if (_disposed) { return; }
        _disposed = true;
        if (_handle == IntPtr.Zero) { return; }

        if (disposing)
        {
            lock (_document.Gate)
            {
                PdfiumNative.FPDFText_ClosePage(_handle);
            }
        }
        else
        {
            // No lock on the finalizer path: taking the document gate there could deadlock, or
            // touch a document that has already been finalised.
            PdfiumNative.FPDFText_ClosePage(_handle);
        }
        _handle = IntPtr.Zero;
    }
}
