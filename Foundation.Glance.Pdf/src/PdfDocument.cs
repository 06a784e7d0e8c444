using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Foundation.Glance.Pdf.Native;

namespace Foundation.Glance.Pdf;

/// <summary>
/// Thread safety: PDFium itself is not thread-safe, so every
/// native call on a document goes through a per-document lock.
///
/// Disposal: <see cref="Dispose"/> waits for the lock before
/// freeing native resources, so pending operations complete
/// first. PdfPage instances opened from this document should be
/// disposed before the document — if not, their handles will
/// dangle after the document is freed.
/// </summary>
public sealed class PdfDocument : IDisposable
{
    /// <summary>
    /// Flag passed to FPDFPage_Flatten to flatten for print rather than for display.
    /// </summary>
    private const int FLAT_PRINT = 1;
    private const int FLATTEN_SUCCESS = 1;
    /// <summary>
    /// Checkbox to text field is treated as one contiguous range of fillable field types in
    /// HasFillableFormFields.
    /// </summary>
    private const int FPDF_FORMFIELD_CHECKBOX = 2;
    private const int FPDF_FORMFIELD_TEXTFIELD = 6;
    private const uint FPDF_NO_INCREMENTAL = 2;

    private IntPtr _handle;
    /// <summary>
    /// Holds the caller's array pinned for the document's whole life, because PDFium reads from it
    /// lazily; freed only after the document is closed.
    /// </summary>
    private GCHandle _pinnedBytes;
    private bool _disposed;
    private readonly object _gate = new();
    /// <summary>
    /// Tracks pages opened through OpenPage so Dispose can report pages still open.
    /// </summary>
    private readonly HashSet<PdfPage> _openPages = new();

    internal object Gate => _gate;
    internal IntPtr Handle
    {
        get
        {
            if (_disposed) throw new ObjectDisposedException(nameof(PdfDocument));
            return _handle;
        }
    }

    public static PdfDocument Load(string path, string? password = null)
    {
        if (string.IsNullOrEmpty(path)) throw new ArgumentException("path is required", nameof(path));
        PdfiumLibrary.EnsureLoaded();
        var h = PdfiumNative.FPDF_LoadDocument(path, password);
        if (h == IntPtr.Zero) throw NewPdfException("FPDF_LoadDocument failed");
        return new PdfDocument { _handle = h };
    }

    /// <summary>
    /// Create a new empty PDF document (no pages).
    /// </summary>
    public static PdfDocument CreateEmpty()
    {
        PdfiumLibrary.EnsureLoaded();
        var handle = PdfiumNative.FPDF_CreateNewDocument();
        if (handle == IntPtr.Zero)
            throw NewPdfException("FPDF_CreateNewDocument failed");
        return new PdfDocument { _handle = handle };
    }

    public static PdfDocument LoadFromMemory(byte[] bytes, string? password = null)
    {
        if (bytes is null || bytes.Length == 0) throw new ArgumentException("bytes is required", nameof(bytes));
        PdfiumLibrary.EnsureLoaded();
        // Pinned rather than copied, so the array must not move while PDFium still reads from the
        // pointer.
        var pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        var ptr = pinned.AddrOfPinnedObject();
        var h = PdfiumNative.FPDF_LoadMemDocument(ptr, bytes.Length, password);
        if (h == IntPtr.Zero)
        {
            // On failure nothing else holds the pin, so it is released here before throwing.
            pinned.Free();
            throw NewPdfException("FPDF_LoadMemDocument failed");
        }
        return new PdfDocument { _handle = h, _pinnedBytes = pinned };
    }

    public int PageCount
    {
        get { lock (_gate) { return PdfiumNative.FPDF_GetPageCount(Handle); } }
    }

    /// <summary>
    /// Flatten annotation appearances into each page's content
    /// (print mode). Returns true when at least one page was
    /// flattened; false when the document has no form fill
    /// environment or nothing was flattened.
    /// </summary>
    public bool FlattenForms()
    {
        // Called outside the lock because it takes the same lock itself; a zero handle means no
        // form environment and nothing to flatten.
        if (GetOrInitFormHandle() == IntPtr.Zero) return false;
        bool any = false;
        lock (_gate)
        {
            // Rechecked under the lock, since the document may have been disposed after the form
            // handle was obtained.
            if (_disposed || _handle == IntPtr.Zero) return false;
            int pageCount = PdfiumNative.FPDF_GetPageCount(_handle);
            for (int i = 0; i < pageCount; i++)
            {
                IntPtr pp = PdfiumNative.FPDF_LoadPage(_handle, i);
                // A page that fails to load is skipped rather than failing the whole flatten.
                if (pp == IntPtr.Zero) continue;
                try
                {
                    if (PdfiumNative.FPDFPage_Flatten(pp, FLAT_PRINT) == FLATTEN_SUCCESS)
                        any = true;
                }
                finally { PdfiumNative.FPDF_ClosePage(pp); }
            }
        }
        return any;
    }

    /// <summary>
    /// True when at least one widget on any page is an interactive
    /// form field other than a push button: checkbox, radio button,
    /// combo box, list box or text field.
    /// </summary>
    public bool HasFillableFormFields()
    {
        var fh = GetOrInitFormHandle();
        if (fh == IntPtr.Zero) return false;
        lock (_gate)
        {
            if (_disposed || _handle == IntPtr.Zero) return false;
            int pageCount = PdfiumNative.FPDF_GetPageCount(_handle);
            for (int i = 0; i < pageCount; i++)
            {
                IntPtr pp = PdfiumNative.FPDF_LoadPage(_handle, i);
                if (pp == IntPtr.Zero) continue;
                try
                {
                    int n = PdfiumNative.FPDFPage_GetAnnotCount(pp);
                    for (int k = 0; k < n; k++)
                    {
                        IntPtr ap = PdfiumNative.FPDFPage_GetAnnot(pp, k);
                        if (ap == IntPtr.Zero) continue;
                        try
                        {
                            // Only consider Widget annotations — those are the ones
                            // bound to AcroForm fields. Other annotation subtypes
                            // (links, stamps, notes) don't count.
                            if (PdfiumNative.FPDFAnnot_GetSubtype(ap) != PdfiumNative.FPDF_ANNOT_WIDGET)
                                continue;
                            // Needs the form handle; without a form environment the field type
                            // cannot be read.
                            int ft = PdfiumNative.FPDFAnnot_GetFormFieldType(fh, ap);
                            if (ft < FPDF_FORMFIELD_CHECKBOX
                                || ft > FPDF_FORMFIELD_TEXTFIELD)
                            {
                                // None / Unknown / PushButton etc.
                                continue;
                            }
                            // Stops at the first match; the finally blocks still close the
                            // annotation and the page.
                            return true;
                        }
                        finally { PdfiumNative.FPDFPage_CloseAnnot(ap); }
                    }
                }
                finally { PdfiumNative.FPDF_ClosePage(pp); }
            }
        }
        return false;
    }

    public (float Width, float Height) GetPageSize(int pageIndex)
    {
        lock (_gate)
        {
            FS_SIZEF sz = default;
            if (PdfiumNative.FPDF_GetPageSizeByIndexF(Handle, pageIndex, ref sz) == 0)
                throw new PdfException($"FPDF_GetPageSizeByIndexF failed for page {pageIndex}");
            return (sz.Width, sz.Height);
        }
    }

    public PdfPage OpenPage(int pageIndex)
    {
        lock (_gate)
        {
            int count = PdfiumNative.FPDF_GetPageCount(Handle);
            // Checked explicitly so a bad index gives an out-of-range error instead of a null page
            // handle from PDFium.
            if (pageIndex < 0 || pageIndex >= count)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            var h = PdfiumNative.FPDF_LoadPage(Handle, pageIndex);
            if (h == IntPtr.Zero) throw new PdfException($"FPDF_LoadPage failed for index {pageIndex}: {LastErrorMessage()}");
            var page = new PdfPage(this, h, pageIndex);
            // Registered under the same lock as the load; the page removes itself through
            // UnregisterPage.
            _openPages.Add(page);
            return page;
        }
    }

    public int OpenPageCount
    {
        get { lock (_gate) return _openPages.Count; }
    }

    internal void UnregisterPage(PdfPage page) { lock (_gate) _openPages.Remove(page); }

    /// <summary>
    /// Returns the lazily-created FPDF_FORM_HANDLE bound to this
    /// document, or IntPtr.Zero if PDFium could not initialise a
    /// form fill environment for it.
    /// </summary>
    internal IntPtr GetOrInitFormHandle()
    {
        lock (_gate)
        {
            if (_disposed) return IntPtr.Zero;
            // Created at most once per document; later calls reuse the handle until Dispose.
            if (_formHandle != IntPtr.Zero) return _formHandle;
            if (_handle == IntPtr.Zero) return IntPtr.Zero;

            // Minimal FPDF_FORMFILLINFO: only the version is set,
            // all callbacks stay zero.
            var info = new PdfiumNative.FPDF_FORMFILLINFO
            {
                version = 1,
            };
            // Kept in unmanaged memory for the form environment's lifetime and freed only in
            // DisposeNativeUnderLock, after the environment exits.
            _formInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PdfiumNative.FPDF_FORMFILLINFO>());
            Marshal.StructureToPtr(info, _formInfoPtr, false);

            var fh = PdfiumNative.FPDFDOC_InitFormFillEnvironment(_handle, _formInfoPtr);
            if (fh == IntPtr.Zero)
            {
                // On failure the struct is freed right away, so a later call retries from scratch.
                Marshal.FreeHGlobal(_formInfoPtr);
                _formInfoPtr = IntPtr.Zero;
                return IntPtr.Zero;
            }
            _formHandle = fh;
            return _formHandle;
        }
    }

    private IntPtr _formHandle = IntPtr.Zero;
    private IntPtr _formInfoPtr = IntPtr.Zero;

    public void DeletePage(int pageIndex)
    {
        lock (_gate)
        {
            int count = PdfiumNative.FPDF_GetPageCount(Handle);
            if (pageIndex < 0 || pageIndex >= count)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            PdfiumNative.FPDFPage_Delete(Handle, pageIndex);
        }
    }

    public void MovePage(int fromIndex, int toIndex)
    {
        lock (_gate)
        {
            int count = PdfiumNative.FPDF_GetPageCount(Handle);
            if (fromIndex < 0 || fromIndex >= count) throw new ArgumentOutOfRangeException(nameof(fromIndex));
            if (toIndex < 0 || toIndex >= count) throw new ArgumentOutOfRangeException(nameof(toIndex));
            // Moving a page onto itself is a no-op; importing and deleting would otherwise
            // duplicate then remove it.
            if (fromIndex == toIndex) return;

            // The page is copied first and the original deleted after, so moving forward inserts
            // one past the target to land there once the earlier original is gone. Example: 1 to 3
            // inserts at 4, then deletes 1, leaving the page at 3.
            int destInsert = toIndex > fromIndex ? toIndex + 1 : toIndex;
            // PDFium inserts the new page before it reads the source, so moving backward the source
            // is already one further on when it is read.
            int[] idx = { toIndex > fromIndex ? fromIndex : fromIndex + 1 };
            if (PdfiumNative.FPDF_ImportPagesByIndex(Handle, Handle, idx, 1, destInsert) == 0)
                throw new PdfException($"FPDF_ImportPagesByIndex failed (from={fromIndex}, to={toIndex})");

            // Moving backward, the copy sits before the original, shifting it up by one. Example:
            // 3 to 1 inserts at 1, and the original is now at 4.
            int deleteAt = toIndex > fromIndex ? fromIndex : fromIndex + 1;
            PdfiumNative.FPDFPage_Delete(Handle, deleteAt);
        }
    }

    /// <summary>
    /// Copy a range (or arbitrary selection) of pages from another
    /// document into this one at <paramref name="destInsertIndex"/>.
    /// <paramref name="srcPageIndices"/> are 0-based indices into the
    /// source document, in the order they should appear inserted.
    /// </summary>
    public void ImportPages(PdfDocument srcDoc, int[] srcPageIndices, int destInsertIndex)
    {
        if (srcDoc is null) throw new ArgumentNullException(nameof(srcDoc));
        if (srcPageIndices is null) throw new ArgumentNullException(nameof(srcPageIndices));
        if (srcPageIndices.Length == 0) return;
        // Same-document copies are refused here because the two-lock ordering below would lock one
        // gate twice with a different meaning; MovePage handles that case.
        if (ReferenceEquals(srcDoc, this))
            throw new ArgumentException("use MovePage for intra-document moves");
        // Lock both documents in stable order (smaller handle first)
        // to avoid deadlock if two threads import between the same pair.
        // FPDF_ImportPagesByIndex reads from srcDoc.Handle and writes
        // to this.Handle, so both must be serialized.
        var (first, second) = Handle.ToInt64() < srcDoc.Handle.ToInt64()
            ? (_gate, srcDoc._gate)
            : (srcDoc._gate, _gate);
        lock (first)
        lock (second)
        {
            // Re-read page counts under the locks in case either document
            // mutated between the caller's last observation and now.
            int srcCount = PdfiumNative.FPDF_GetPageCount(srcDoc.Handle);
            foreach (var idx in srcPageIndices)
            {
                if (idx < 0 || idx >= srcCount)
                    throw new ArgumentOutOfRangeException(nameof(srcPageIndices),
                        $"index {idx} out of range [0, {srcCount})");
            }

            int destCount = PdfiumNative.FPDF_GetPageCount(Handle);
            // Equal to the count is allowed and appends after the last page.
            if (destInsertIndex < 0 || destInsertIndex > destCount)
                throw new ArgumentOutOfRangeException(nameof(destInsertIndex));

            if (PdfiumNative.FPDF_ImportPagesByIndex(Handle, srcDoc.Handle,
                srcPageIndices, (uint)srcPageIndices.Length, destInsertIndex) == 0)
                throw new PdfException(
                    $"FPDF_ImportPagesByIndex failed (count={srcPageIndices.Length}, dest={destInsertIndex})");
        }
    }

    public void ImportPage(PdfDocument srcDoc, int srcPageIndex, int destInsertIndex)
    {
        if (srcDoc is null) throw new ArgumentNullException(nameof(srcDoc));
        if (ReferenceEquals(srcDoc, this)) throw new ArgumentException("use MovePage for intra-document moves");
        var (first, second) = Handle.ToInt64() < srcDoc.Handle.ToInt64()
            ? (_gate, srcDoc._gate)
            : (srcDoc._gate, _gate);
        lock (first)
        lock (second)
        {
            int srcCount = PdfiumNative.FPDF_GetPageCount(srcDoc.Handle);
            if (srcPageIndex < 0 || srcPageIndex >= srcCount) throw new ArgumentOutOfRangeException(nameof(srcPageIndex));
            int destCount = PdfiumNative.FPDF_GetPageCount(Handle);
            if (destInsertIndex < 0 || destInsertIndex > destCount) throw new ArgumentOutOfRangeException(nameof(destInsertIndex));

            int[] idx = { srcPageIndex };
            if (PdfiumNative.FPDF_ImportPagesByIndex(Handle, srcDoc.Handle, idx, 1, destInsertIndex) == 0)
                throw new PdfException($"FPDF_ImportPagesByIndex failed (src={srcPageIndex}, dest={destInsertIndex})");
        }
    }

    /// <summary>
    /// Set page rotation. <paramref name="rotation"/> is 0..3 corresponding
    /// to 0/90/180/270 degrees clockwise. Applied on next save / render.
    /// </summary>
    public void SetPageRotation(int pageIndex, int rotation)
    {
        // The unsigned cast also rejects negative values in one comparison.
        if ((uint)rotation > 3) throw new ArgumentOutOfRangeException(nameof(rotation), "must be 0..3");
        lock (_gate)
        {
            // The index is not range-checked here; an invalid index surfaces as a load failure
            // with PDFium's last error.
            IntPtr page = PdfiumNative.FPDF_LoadPage(Handle, pageIndex);
            if (page == IntPtr.Zero) throw new PdfException("FPDF_LoadPage failed: " + LastErrorMessage());
            try { PdfiumNative.FPDFPage_SetRotation(page, rotation); }
            finally { PdfiumNative.FPDF_ClosePage(page); }
        }
    }

    public int GetPageRotation(int pageIndex)
    {
        lock (_gate)
        {
            IntPtr page = PdfiumNative.FPDF_LoadPage(Handle, pageIndex);
            if (page == IntPtr.Zero) throw new PdfException("FPDF_LoadPage failed: " + LastErrorMessage());
            try { return PdfiumNative.FPDFPage_GetRotation(page); }
            finally { PdfiumNative.FPDF_ClosePage(page); }
        }
    }

    public void Save(string outputPath)
    {
        // SaveToBytes does its own locking.
        byte[] bytes = SaveToBytes();
        File.WriteAllBytes(outputPath, bytes);
    }

    public byte[] SaveToBytes()
    {
        // The writer's stream is disposed after ToArray has copied the bytes out.
        lock (_gate)
        using (var writer = new PdfFileWriter())
        {
            var fw = writer.AsStruct();
            // Saves a full copy rather than an incremental update.
            int ok = PdfiumNative.FPDF_SaveAsCopy(Handle, ref fw, FPDF_NO_INCREMENTAL);
            if (ok == 0) throw new PdfException("FPDF_SaveAsCopy failed");
            return writer.ToArray();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~PdfDocument() => Dispose(false);

    private void Dispose(bool disposing)
    {
        if (_disposed) return;
        _disposed = true;

        if (disposing)
        {
            // Contract: either dispose all PdfPage instances from this
            // document before disposing the document, OR expect them
            // to be left orphaned — FPDF_ClosePage after FPDF_CloseDocument
            // is undefined behaviour in PDFium. Users who forget to
            // close pages get a diagnostic for the leak.
            int outstanding;
            // Only the count is read; the pages are not closed here, so their handles dangle once
            // the document closes.
            lock (_gate) outstanding = _openPages.Count;
            if (outstanding > 0)
            {
                System.Diagnostics.Trace.WriteLine(
                    $"PdfDocument disposed with {outstanding} PdfPage instance(s) still open. " +
                    "Dispose pages before the document to avoid races.");
            }
        }

        // Grab the lock before freeing native state — any concurrent
        // native call on this document completes first, and subsequent
        // calls will see the _disposed check.
        if (disposing)
        {
            // The finalizer path skips the lock because no other thread can still hold a reference
            // to this object.
            lock (_gate) DisposeNativeUnderLock();
        }
        else
        {
            // Finalizer path: no managed state is touched, just the
            // native handles are released.
            DisposeNativeUnderLock();
        }
    }

    private void DisposeNativeUnderLock()
    {
        // FPDF_DestroyLibrary is app-shutdown state, deliberately
        // not touched from Dispose.
        if (_formHandle != IntPtr.Zero)
        {
            // The form environment is exited before the document it was created on is closed.
            PdfiumNative.FPDFDOC_ExitFormFillEnvironment(_formHandle);
            _formHandle = IntPtr.Zero;
        }
        if (_formInfoPtr != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(_formInfoPtr);
            _formInfoPtr = IntPtr.Zero;
        }
        if (_handle != IntPtr.Zero)
        {
            PdfiumNative.FPDF_CloseDocument(_handle);
            _handle = IntPtr.Zero;
        }
        // Unpinned last, after FPDF_CloseDocument, because PDFium may read the bytes until the
        // document is closed.
        if (_pinnedBytes.IsAllocated) _pinnedBytes.Free();
    }

    private static string LastErrorMessage() => DescribeError(PdfiumNative.FPDF_GetLastError());

    private static string DescribeError(int err) => err switch
    {
        PdfiumNative.FPDF_ERR_SUCCESS => "success",
        PdfiumNative.FPDF_ERR_UNKNOWN => "unknown error",
        PdfiumNative.FPDF_ERR_FILE => "file not found or could not be opened",
        PdfiumNative.FPDF_ERR_FORMAT => "file not in PDF format or corrupted",
        PdfiumNative.FPDF_ERR_PASSWORD => "password required or incorrect password",
        PdfiumNative.FPDF_ERR_SECURITY => "unsupported security scheme",
        PdfiumNative.FPDF_ERR_PAGE => "page not found or content error",
        _ => $"error code {err}",
    };

    private static PdfException NewPdfException(string context)
    {
        // Must be read right after the failing call, before any other PDFium call overwrites the
        // last error.
        int err = PdfiumNative.FPDF_GetLastError();
        return new PdfException($"{context}: {DescribeError(err)}", err);
    }
}
