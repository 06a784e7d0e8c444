using System;
using System.Collections.Generic;
using Foundation.Glance.Pdf.Native;
using FpdfAnnot = Foundation.Glance.Pdf.Native.PdfiumNative;

namespace Foundation.Glance.Pdf;

/// <summary>
/// A page opened from a <see cref="PdfDocument"/>. Owns the native FPDF_PAGE handle
/// and releases it on dispose. All FPDFPage_* mutation calls are serialised through the
/// parent document's gate.
/// </summary>
public sealed class PdfPage : IDisposable
{
    private readonly PdfDocument _document;
    private IntPtr _handle;
    private readonly int _pageIndex;
    private bool _disposed;

    internal PdfPage(PdfDocument document, IntPtr handle, int pageIndex)
    {
        _document = document;
        _handle = handle;
        _pageIndex = pageIndex;
    }

    internal IntPtr Handle
    {
        get
        {
            // Every native call goes through this getter, so use after disposal throws instead of
            // passing a closed handle to PDFium.
            if (_disposed) { throw new ObjectDisposedException(nameof(PdfPage)); }
            return _handle;
        }
    }

    public int PageIndex => _pageIndex;

    /// <summary>Page size in PDF points (1 pt = 1/72 inch), from the cached MediaBox.</summary>
    public (float width, float height) SizePt => _document.GetPageSize(_pageIndex);

    /// <summary>
    /// Insert a text object in render mode 3 (invisible) at the given PDF-point
    /// position so the text is present in the content stream, renders invisibly, and
    /// can be found by <see cref="PdfTextPage.Find(string, bool, bool)"/> via
    /// PDFium's text page API.
    ///
    /// The font size is taken from <paramref name="heightPt"/>, so the inserted text
    /// lands on top of the underlying visible pixels.
    /// </summary>
    public void AddInvisibleText(string text, double xPt, double yPt, double widthPt, double heightPt)
    {
        if (string.IsNullOrEmpty(text)) { return; }
        if (heightPt <= 0) { return; }

        lock (_document.Gate)
        {
            // The font size in points is the height of the replaced text.
            var obj = PdfiumNative.FPDFPageObj_NewTextObj(_document.Handle, "Helvetica", (float)heightPt);
            if (obj == IntPtr.Zero)
            {
                throw new PdfException("FPDFPageObj_NewTextObj failed");
            }

            // FPDFText_SetText copies the text into the object.
            if (PdfiumNative.FPDFText_SetText(obj, text) == 0)
            {
                throw new PdfException("FPDFText_SetText failed");
            }

            // render mode 3 ⇒ neither fill nor stroke = invisible but still
            // parseable as text.
            if (PdfiumNative.FPDFTextObj_SetTextRenderMode(obj, 3) == 0)
            {
                throw new PdfException("FPDFTextObj_SetTextRenderMode failed");
            }

            // Pure translation: e/f move the text origin to (xPt, yPt) with no scaling or
            // rotation.
            PdfiumNative.FPDFPageObj_Transform(obj, a: 1, b: 0, c: 0, d: 1, e: xPt, f: yPt);
            // Unlike AddPageText, the content stream is not regenerated here; callers call
            // GenerateContent after a batch of inserts.
            PdfiumNative.FPDFPage_InsertObject(Handle, obj);
        }
    }

    /// <summary>
    /// Insert a visible text object at the given PDF-point position, using the standard
    /// Helvetica font and <paramref name="fontSize"/> points. Visible counterpart to
    /// <see cref="AddInvisibleText"/>.
    ///
    /// <paramref name="r"/>/<paramref name="g"/>/<paramref name="b"/> take 0..255 values;
    /// PDFium draws the text in the fill colour at render-mode 0 (fill only).
    /// The glyphs are inserted as a single run at the supplied origin with the requested
    /// font size, with no per-glyph positioning adjustments.
    /// </summary>
    public void AddPageText(float x, float y, string text, float fontSize = 12f, byte r = 0, byte g = 0, byte b = 0)
    {
        if (string.IsNullOrEmpty(text)) { return; }
        if (fontSize <= 0) { return; }

        lock (_document.Gate)
        {
            var obj = PdfiumNative.FPDFPageObj_NewTextObj(_document.Handle, "Helvetica", fontSize);
            if (obj == IntPtr.Zero)
            {
                throw new PdfException("FPDFPageObj_NewTextObj failed");
            }

            // Ownership of `obj` transfers to the page object tree as soon as
            // FPDFPage_InsertObject succeeds.
            if (PdfiumNative.FPDFText_SetText(obj, text) == 0)
            {
                throw new PdfException("FPDFText_SetText failed");
            }

            // render mode 0 ⇒ fill only. 1 would be stroke, 2 fill+stroke, 3 invisible.
            if (PdfiumNative.FPDFTextObj_SetTextRenderMode(obj, 0) == 0)
            {
                throw new PdfException("FPDFTextObj_SetTextRenderMode failed");
            }

            // Alpha = 255 (fully opaque).
            PdfiumNative.FPDFPageObj_SetFillColor(obj, r, g, b, 255u);

            PdfiumNative.FPDFPageObj_Transform(obj, a: 1, b: 0, c: 0, d: 1, e: x, f: y);
            PdfiumNative.FPDFPage_InsertObject(Handle, obj);
            // Regenerated on every call, so each visible insert is committed at once.
            PdfiumNative.FPDFPage_GenerateContent(Handle);
        }
    }

    /// <summary>Regenerate the page's content stream after mutations.</summary>
    public void GenerateContent()
    {
        lock (_document.Gate)
        {
            if (PdfiumNative.FPDFPage_GenerateContent(Handle) == 0)
            {
                throw new PdfException("FPDFPage_GenerateContent failed");
            }
        }
    }

    /// <summary>
    /// Render this page to a BGRA bitmap. <paramref name="dpi"/> is the target resolution;
    /// the output pixel size is derived from the page's MediaBox (PDF points) at that dpi.
    /// </summary>
    public PdfRender Render(int dpi)
    {
        var (widthPt, heightPt) = SizePt;
        // Points to pixels is pt * dpi / 72; a 612 x 792 pt page at 150 dpi gives 1275 x 1650 px.
        int widthPx = (int)Math.Round(widthPt * dpi / 72.0);
        // Rounding can yield 0 for a very small page or dpi, which the pixel overload rejects with
        // ArgumentException.
        int heightPx = (int)Math.Round(heightPt * dpi / 72.0);
        return Render(widthPx, heightPx);
    }

    /// <summary>Render into a pixel-exact bitmap of the supplied dimensions.</summary>
    public PdfRender Render(int widthPx, int heightPx)
    {
        if (widthPx <= 0 || heightPx <= 0)
        {
            throw new ArgumentException("width and height must be > 0");
        }

        lock (_document.Gate)
        {
            var bitmap = PdfiumNative.FPDFBitmap_CreateEx(widthPx, heightPx, PdfiumNative.FPDFBITMAP_BGRA, IntPtr.Zero, 0);
            if (bitmap == IntPtr.Zero)
            {
                throw new PdfException("FPDFBitmap_CreateEx returned NULL");
            }

            try
            {
                // Opaque white background.
                PdfiumNative.FPDFBitmap_FillRect(bitmap, 0, 0, widthPx, heightPx, 0xFFFFFFFFu);

                // flags 3 = FPDF_ANNOT (0x01) | FPDF_LCD_TEXT (0x02).
                PdfiumNative.FPDF_RenderPageBitmap(
                    bitmap, Handle,
                    startX: 0, startY: 0, sizeX: widthPx, sizeY: heightPx,
                    rotate: 0, flags: 3);

                // Draw form-field widgets on top; PDFium doesn't do this unless asked.
                var form = _document.GetOrInitFormHandle();
                if (form != IntPtr.Zero)
                {
                    PdfiumNative.FPDF_FFLDraw(form, bitmap, Handle, 0, 0, widthPx, heightPx, 0, 0);
                }

                int stride = PdfiumNative.FPDFBitmap_GetStride(bitmap);
                int width = PdfiumNative.FPDFBitmap_GetWidth(bitmap);
                int height = PdfiumNative.FPDFBitmap_GetHeight(bitmap);
                IntPtr buffer = PdfiumNative.FPDFBitmap_GetBuffer(bitmap);

                var pixels = new byte[stride * height];
                // Copies stride * height bytes, not width * 4 * height, so any row padding comes
                // along and the returned Stride stays valid for indexing.
                System.Runtime.InteropServices.Marshal.Copy(buffer, pixels, 0, stride * height);

                return new PdfRender(pixels, width, height, stride);
            }
            finally
            {
                // Runs even after Marshal.Copy, so the managed array is the only surviving copy of
                // the pixels once this returns.
                PdfiumNative.FPDFBitmap_Destroy(bitmap);
            }
        }
    }

    /// <summary>
    /// Flip this page's geometry in place — horizontal mirrors x across the MediaBox
    /// width (left↔right); vertical mirrors y across the MediaBox height (top↔bottom).
    /// The content stream and every annotation's rect share the same transform, so
    /// PDFium-side hit-testing continues to match the new visual positions.
    ///
    /// Mutates the page in place. Callers that want a new file should use
    /// <see cref="PdfDocument.ImportPagesFrom"/> to build a fresh document and then call
    /// <see cref="PdfDocument.Save"/> on that; the base document remains untouched.
    /// </summary>
    public void Flip(bool horizontal)
    {
        lock (_document.Gate)
        {
            int gotBox = PdfiumNative.FPDFPage_GetMediaBox(Handle,
                out float left, out float bottom, out float right, out float top);
            if (gotBox == 0)
            {
                throw new PdfException("FPDFPage_GetMediaBox failed — page has no MediaBox");
            }

            // MediaBox extents; a box of left=10, right=622 gives width 612.
            float width = right - left;
            float height = top - bottom;

            // FS_MATRIX: [A B C D E F] represents the 2D affine x' = A x + C y + E; y' = B x + D y + F.
            // Horizontal flip: x -> width + 2*left - x.
            // Vertical flip:   y -> height + 2*bottom - y.
            // Using the MediaBox left/bottom origin (rather than 0) keeps pages that don't
            // start at (0,0) inside their MediaBox after the flip.
            var m = horizontal
                ? new FS_MATRIX { A = -1, B = 0, C = 0, D = 1, E = width + 2 * left, F = 0 }
                : new FS_MATRIX { A = 1, B = 0, C = 0, D = -1, E = 0, F = height + 2 * bottom };

            if (PdfiumNative.FPDFPage_TransFormWithClip(Handle, ref m, clipRect: IntPtr.Zero) == 0)
            {
                throw new PdfException("FPDFPage_TransFormWithClip failed");
            }

            // Annotations have their own rects that the content-stream transform doesn't
            // touch. Transform them in lockstep so hit-tests land on the widget in its
            // new visual position.
            PdfiumNative.FPDFPage_TransformAnnots(Handle, m.A, m.B, m.C, m.D, m.E, m.F);

            // Commit the transformed content stream so subsequent saves/renders reflect it.
            PdfiumNative.FPDFPage_GenerateContent(Handle);
        }
    }

    // ==================== PDFium annotation bridge ================================
    // Read: enumerate + open existing annotations, including form-field widgets.
    // Write: create new markup annotations (highlight/underline/strikeout/squiggly/ink/text/
    // freetext) as real PDF annotations, so any other viewer sees them.

    /// <summary>Number of annotations on this page (includes form-field widgets).</summary>
    public int AnnotationCount
    {
        get
        {
            lock (_document.Gate)
            {
                return PdfiumNative.FPDFPage_GetAnnotCount(Handle);
            }
        }
    }

    /// <summary>Open the annotation at <paramref name="index"/>. Caller disposes the returned handle.</summary>
    public PdfAnnotation OpenAnnotation(int index)
    {
        lock (_document.Gate)
        {
            int count = PdfiumNative.FPDFPage_GetAnnotCount(Handle);
            // Checked against the live count under the same lock, so the index cannot go stale
            // between check and fetch.
            if (index < 0 || index >= count) { throw new ArgumentOutOfRangeException(nameof(index)); }
            var h = PdfiumNative.FPDFPage_GetAnnot(Handle, index);
            if (h == IntPtr.Zero) { throw new PdfException("FPDFPage_GetAnnot returned NULL"); }
            return new PdfAnnotation(h, ownsHandle: true);
        }
    }

    /// <summary>Load text on this page via FPDFText_LoadPage. Caller disposes the returned handle.</summary>
    public PdfTextPage LoadText()
    {
        lock (_document.Gate)
        {
            var h = PdfiumNative.FPDFText_LoadPage(Handle);
            if (h == IntPtr.Zero) { throw new PdfException("FPDFText_LoadPage returned NULL"); }
            return new PdfTextPage(_document, h);
        }
    }

    /// <summary>
    /// Remove the annotation at <paramref name="index"/> from this page.
    ///
    /// PDFium's FPDFPage_RemoveAnnot compacts the annot array — subsequent indices shift down
    /// by one, so callers removing several annotations should collect indices first, then
    /// remove from highest index to lowest.
    /// </summary>
    public void RemoveAnnotation(int index)
    {
        lock (_document.Gate)
        {
            int count = PdfiumNative.FPDFPage_GetAnnotCount(Handle);
            if (index < 0 || index >= count) { throw new ArgumentOutOfRangeException(nameof(index)); }
            // Indices of later annotations drop by one after this succeeds; callers working
            // through an index list must go from highest to lowest.
            if (PdfiumNative.FPDFPage_RemoveAnnot(Handle, index) == 0)
            {
                throw new PdfException($"FPDFPage_RemoveAnnot failed (index={index})");
            }
            PdfiumNative.FPDFPage_GenerateContent(Handle);
        }
    }

    /// <summary>
    /// Enumerate via IEnumerable for foreach ergonomics. Because PdfAnnotation holds a handle
    /// that must be disposed independently, the iterator yields and disposes per-iteration.
    /// </summary>
    public IEnumerable<PdfAnnotation> Annotations()
    {
        // Count is read once; adding or removing annotations during enumeration makes later
        // indices point to different annotations or go out of range.
        int n = AnnotationCount;
        for (int i = 0; i < n; i++)
        {
            var a = OpenAnnotation(i);
            // Disposal happens when the loop advances or stops, so a yielded annotation must not
            // be kept beyond its iteration.
            try { yield return a; }
            finally { a.Dispose(); }
        }
    }

    /// <summary>
    /// Add a rectangular markup annotation (Highlight / Underline / Strikeout / Squiggly) covering
    /// (left, bottom, right, top) in PDF points. Writes an AttachmentPoints quad so PDFium knows
    /// exactly which region the marks apply to, sets color, and regenerates the page content
    /// stream.
    /// </summary>
    public PdfAnnotation AddHighlight(float left, float bottom, float right, float top, byte r = 0xFF, byte g = 0xEB, byte b = 0x3B, byte a = 128)
        => AddQuadMarkup(FpdfAnnot.FPDF_ANNOT_HIGHLIGHT, left, bottom, right, top, r, g, b, a);

    public PdfAnnotation AddUnderline(float left, float bottom, float right, float top, byte r = 0x00, byte g = 0x7A, byte b = 0xFF, byte a = 0xFF)
        => AddQuadMarkup(FpdfAnnot.FPDF_ANNOT_UNDERLINE, left, bottom, right, top, r, g, b, a);

    public PdfAnnotation AddStrikeout(float left, float bottom, float right, float top, byte r = 0xFF, byte g = 0x3B, byte b = 0x30, byte a = 0xFF)
        => AddQuadMarkup(FpdfAnnot.FPDF_ANNOT_STRIKEOUT, left, bottom, right, top, r, g, b, a);

    public PdfAnnotation AddSquiggly(float left, float bottom, float right, float top, byte r = 0x34, byte g = 0xC7, byte b = 0x59, byte a = 0xFF)
        => AddQuadMarkup(FpdfAnnot.FPDF_ANNOT_SQUIGGLY, left, bottom, right, top, r, g, b, a);

    /// <summary>Add a Square annotation in the given colour.</summary>
    public PdfAnnotation AddSquare(float left, float bottom, float right, float top, byte r = 255, byte g = 0, byte b = 0, byte a = 255)
        => AddShape(FpdfAnnot.FPDF_ANNOT_SQUARE, left, bottom, right, top, r, g, b, a);

    /// <summary>Add a Circle annotation in the given colour.</summary>
    public PdfAnnotation AddCircle(float left, float bottom, float right, float top, byte r = 255, byte g = 0, byte b = 0, byte a = 255)
        => AddShape(FpdfAnnot.FPDF_ANNOT_CIRCLE, left, bottom, right, top, r, g, b, a);

    private PdfAnnotation AddShape(int subtype, float left, float bottom, float right, float top, byte r, byte g, byte b, byte a)
    {
        lock (_document.Gate)
        {
            var annot = PdfiumNative.FPDFPage_CreateAnnot(Handle, subtype);
            if (annot == IntPtr.Zero) { throw new PdfException($"FPDFPage_CreateAnnot({subtype}) failed"); }
            var rect = new FS_RECTF { Left = left, Bottom = bottom, Right = right, Top = top };
            PdfiumNative.FPDFAnnot_SetRect(annot, ref rect);
            PdfiumNative.FPDFAnnot_SetColor(annot, PdfiumNative.FPDFANNOT_COLORTYPE_Color, r, g, b, a);
            PdfiumNative.FPDFPage_GenerateContent(Handle);
            return new PdfAnnotation(annot, ownsHandle: true);
        }
    }

    /// <summary>
    /// Add a Text (sticky-note) annotation at the given PDF-point position with the given
    /// contents, shown in PDF viewers as a pop-up note marker.
    /// </summary>
    public PdfAnnotation AddTextNote(float x, float y, string contents, byte r = 0xFF, byte g = 0xEB, byte b = 0x3B, byte a = 0xFF)
    {
        lock (_document.Gate)
        {
            var annot = PdfiumNative.FPDFPage_CreateAnnot(Handle, FpdfAnnot.FPDF_ANNOT_TEXT);
            if (annot == IntPtr.Zero) { throw new PdfException("FPDFPage_CreateAnnot(TEXT) failed"); }
            // The note marker is a fixed 16 x 16 pt box hanging down and right from (x, y), which
            // is its top-left corner.
            var rect = new FS_RECTF { Left = x, Bottom = y - 16, Right = x + 16, Top = y };
            PdfiumNative.FPDFAnnot_SetRect(annot, ref rect);
            PdfiumNative.FPDFAnnot_SetColor(annot, PdfiumNative.FPDFANNOT_COLORTYPE_Color, r, g, b, a);
            // A null contents value is stored as an empty string rather than skipping the key.
            SetAnnotString(annot, "Contents", contents ?? string.Empty);
            PdfiumNative.FPDFPage_GenerateContent(Handle);
            return new PdfAnnotation(annot, ownsHandle: true);
        }
    }

    /// <summary>
    /// Add a FreeText annotation spanning (left, bottom, right, top) in PDF points with the
    /// given contents + font size + colour, so any PDF viewer renders the text in place.
    ///
    /// <paramref name="r"/>/<paramref name="g"/>/<paramref name="b"/> take 0..255 values
    /// matching <see cref="AddSquare"/>/<see cref="AddCircle"/> — internally converted
    /// to the 0..1 range the default-appearance string (DA) syntax expects.
    /// </summary>
    public PdfAnnotation AddFreeText(
        float left, float bottom, float right, float top,
        string contents,
        float fontSize = 12f,
        byte r = 0, byte g = 0, byte b = 0)
    {
        lock (_document.Gate)
        {
            var annot = PdfiumNative.FPDFPage_CreateAnnot(Handle, FpdfAnnot.FPDF_ANNOT_FREETEXT);
            if (annot == IntPtr.Zero) { throw new PdfException("FPDFPage_CreateAnnot(FREETEXT) failed"); }
            var rect = new FS_RECTF { Left = left, Bottom = bottom, Right = right, Top = top };
            PdfiumNative.FPDFAnnot_SetRect(annot, ref rect);

            // Default Appearance (DA) is a PDF operator sequence the viewer uses to draw the
            // FreeText contents. Syntax: "/FontName size Tf r g b rg", here with Helvetica.
            float rN = r / 255f, gN = g / 255f, bN = b / 255f;
            // Invariant culture keeps '.' as the decimal separator; a comma would break the DA
            // operator syntax.
            var da = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "/Helv {0:0.##} Tf {1:0.###} {2:0.###} {3:0.###} rg",
                fontSize, rN, gN, bN);

            SetAnnotString(annot, "Contents", contents ?? string.Empty);
            SetAnnotString(annot, "DA", da);

            PdfiumNative.FPDFPage_GenerateContent(Handle);
            return new PdfAnnotation(annot, ownsHandle: true);
        }
    }

    private static void SetAnnotString(IntPtr annot, string key, string value)
    {
        // Key is ANSI (a PDF name) and the value is UTF-16, as the two marshalling calls require;
        // both are freed in finally even if the native call throws.
        var keyPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(key);
        var valPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(value);
        try
        {
            PdfiumNative.FPDFAnnot_SetStringValue(annot, keyPtr, valPtr);
        }
        finally
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(keyPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(valPtr);
        }
    }

    private PdfAnnotation AddQuadMarkup(int subtype, float left, float bottom, float right, float top, byte r, byte g, byte b, byte a)
    {
        lock (_document.Gate)
        {
            var annot = PdfiumNative.FPDFPage_CreateAnnot(Handle, subtype);
            if (annot == IntPtr.Zero) { throw new PdfException($"FPDFPage_CreateAnnot({subtype}) failed"); }

            // Rect = bounding box.
            var rect = new FS_RECTF { Left = left, Bottom = bottom, Right = right, Top = top };
            PdfiumNative.FPDFAnnot_SetRect(annot, ref rect);

            // Quad = the actual shape the markup covers; here it equals the rect.
            var quad = new FS_QUADPOINTSF
            {
                X1 = left,  Y1 = top,
                X2 = right, Y2 = top,
                X3 = left,  Y3 = bottom,
                X4 = right, Y4 = bottom,
            };
            PdfiumNative.FPDFAnnot_AppendAttachmentPoints(annot, ref quad);
            PdfiumNative.FPDFAnnot_SetColor(annot, PdfiumNative.FPDFANNOT_COLORTYPE_Color, r, g, b, a);

            PdfiumNative.FPDFPage_GenerateContent(Handle);
            return new PdfAnnotation(annot, ownsHandle: true);
        }
    }

    /// <summary>
    /// Add an Ink annotation — a single pen stroke represented as a polyline of
    /// (x, y) points in PDF-point space. Throws when <paramref name="points"/> is null
    /// or has fewer than 2 entries.
    /// </summary>
    public PdfAnnotation AddInk(
        System.Collections.Generic.IReadOnlyList<(float x, float y)> points,
        byte r = 0, byte g = 0, byte b = 0, byte a = 0xFF)
    {
        if (points == null || points.Count < 2) { throw new ArgumentException("ink stroke needs ≥ 2 points"); }

        var native = new FS_POINTF[points.Count];
        // Both loops run at least twice because of the Count < 2 check, so the sentinel values are
        // always replaced.
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        for (int i = 0; i < points.Count; i++)
        {
            var (x, y) = points[i];
            native[i].X = x;
            native[i].Y = y;
            if (x < minX) { minX = x; }
            if (x > maxX) { maxX = x; }
            if (y < minY) { minY = y; }
            if (y > maxY) { maxY = y; }
        }

        lock (_document.Gate)
        {
            var annot = PdfiumNative.FPDFPage_CreateAnnot(Handle, FpdfAnnot.FPDF_ANNOT_INK);
            if (annot == IntPtr.Zero) { throw new PdfException("FPDFPage_CreateAnnot(INK) failed"); }

            // Rect padded around the stroke.
            var rect = new FS_RECTF { Left = minX - 2, Bottom = minY - 2, Right = maxX + 2, Top = maxY + 2 };
            PdfiumNative.FPDFAnnot_SetRect(annot, ref rect);

            if (PdfiumNative.FPDFAnnot_AddInkStroke(annot, native, (nuint)native.Length) < 0)
            {
                // On this path the handle is closed here because no PdfAnnotation is created to
                // own it.
                PdfiumNative.FPDFPage_CloseAnnot(annot);
                throw new PdfException("FPDFAnnot_AddInkStroke failed");
            }
            PdfiumNative.FPDFAnnot_SetColor(annot, PdfiumNative.FPDFANNOT_COLORTYPE_Color, r, g, b, a);
            PdfiumNative.FPDFPage_GenerateContent(Handle);
            return new PdfAnnotation(annot, ownsHandle: true);
        }
    }

    public void Dispose()
    {
        DisposeCore();
        GC.SuppressFinalize(this);
    }

    ~PdfPage()
    {
        DisposeCore();
    }

    private void DisposeCore()
    {
        // Guards against double release from Dispose followed by the finalizer, or repeated
        // Dispose calls.
        if (_disposed) { return; }
        _disposed = true;

        if (_handle != IntPtr.Zero)
        {
            // Best-effort; ignore races with the parent document already in disposal.
            try
            {
                // Can also run from the finalizer thread, where the document may already be
                // finalised; the catch then drops the handle without closing it.
                lock (_document.Gate)
                {
                    if (_handle != IntPtr.Zero)
                    {
                        PdfiumNative.FPDF_ClosePage(_handle);
                        _handle = IntPtr.Zero;
                    }
                }
            }
            catch
            {
                _handle = IntPtr.Zero;
            }
        }

        // Unregistering runs even if closing failed, so the document does not keep a reference to
        // a dead page.
        try { _document.UnregisterPage(this); } catch { /* document already disposed */ }
    }
}
