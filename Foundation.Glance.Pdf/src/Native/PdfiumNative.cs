/*
 * Declares the managed surface over the native pdfium library: constants for search, render,
 * annotation, form, flatten and save flags, plus extern entry points grouped by documents and
 * pages, text extraction, bitmaps, annotations and saving. Native objects cross the boundary as
 * opaque IntPtr handles, so the caller pairs each load or create with its close, destroy or
 * release call. FPDF_InitLibrary must run before any other call, and FPDF_DestroyLibrary only
 * after every handle is closed. Child handles such as text pages, search handles and annotations
 * depend on their parent page, which in turn depends on its document. Saving works through a
 * caller-built FPDF_FILEWRITE whose callback PDFium invokes with each block of output.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Foundation.Glance.Pdf.Native;

/// <summary>
/// Internal P/Invoke declarations for PDFium.
/// </summary>
internal static class PdfiumNative
{
    /// <summary>
    /// The runtime resolves this bare name with the platform's prefix and extension, such as
    /// pdfium.dll or libpdfium.so.
    /// </summary>
    private const string Dll = "pdfium";
    /// <summary>
    /// StdCall matters only for 32-bit Windows; on other targets the runtime uses the single
    /// platform convention.
    /// </summary>
    private const CallingConvention Cc = CallingConvention.StdCall;

    // ---- Constants ----

    internal const int FPDF_TEXTRENDERMODE_FILL      = 0;
    /// <summary>
    /// Mode 3 draws no glyphs, so a text object can carry selectable, searchable text without
    /// anything visible.
    /// </summary>
    internal const int FPDF_TEXTRENDERMODE_INVISIBLE = 3;

    /// <summary>
    /// Bit flags for FPDFText_FindStart, combined with OR: 0x1 | 0x2 gives 0x3 for a case-sensitive
    /// whole-word search.
    /// </summary>
    internal const uint FPDF_MATCHCASE      = 0x00000001;
    internal const uint FPDF_MATCHWHOLEWORD = 0x00000002;

    /// <summary>
    /// Pixel format for FPDFBitmap_CreateEx with four bytes per pixel, so a tightly packed row 100
    /// pixels wide needs a stride of 400.
    /// </summary>
    internal const int FPDFBITMAP_BGRA = 4;

    /// <summary>
    /// Render flags for FPDF_RenderPageBitmap and FPDF_FFLDraw, combined with OR;
    /// FPDF_REVERSE_BYTE_ORDER swaps output from B, G, R to R, G, B order.
    /// </summary>
    internal const int FPDF_ANNOT              = 0x01;
    internal const int FPDF_LCD_TEXT           = 0x02;
    internal const int FPDF_REVERSE_BYTE_ORDER = 0x10;

    /// <summary>
    /// Native subtype numbers; PdfAnnotationSubtype repeats the same values, so
    /// FPDFAnnot_GetSubtype results map onto it directly, and gaps such as 7, 8 and 14 have no
    /// constant here.
    /// </summary>
    internal const int FPDF_ANNOT_TEXT       = 1;
    internal const int FPDF_ANNOT_LINK       = 2;
    internal const int FPDF_ANNOT_FREETEXT   = 3;
    internal const int FPDF_ANNOT_LINE       = 4;
    internal const int FPDF_ANNOT_SQUARE     = 5;
    internal const int FPDF_ANNOT_CIRCLE     = 6;
    internal const int FPDF_ANNOT_HIGHLIGHT  = 9;
    internal const int FPDF_ANNOT_UNDERLINE  = 10;
    internal const int FPDF_ANNOT_SQUIGGLY   = 11;
    internal const int FPDF_ANNOT_STRIKEOUT  = 12;
    internal const int FPDF_ANNOT_STAMP      = 13;
    internal const int FPDF_ANNOT_INK        = 15;
    internal const int FPDF_ANNOT_WIDGET     = 20;

    /// <summary>
    /// Values returned by FPDF_GetLastError.
    /// </summary>
    internal const int FPDF_ERR_SUCCESS  = 0;
    /// <summary>
    /// Read right after a load returns a zero handle to learn why it failed; PdfErrorCode exposes
    /// the same nonzero numbers publicly.
    /// </summary>
    internal const int FPDF_ERR_UNKNOWN  = 1;
    internal const int FPDF_ERR_FILE     = 2;
    internal const int FPDF_ERR_FORMAT   = 3;
    internal const int FPDF_ERR_PASSWORD = 4;
    internal const int FPDF_ERR_SECURITY = 5;
    internal const int FPDF_ERR_PAGE     = 6;

    /// <summary>
    /// colorType argument for FPDFAnnot_SetColor and FPDFAnnot_GetColor: 0 selects the stroke
    /// color, 1 the interior fill of shapes such as squares and circles.
    /// </summary>
    internal const int FPDFANNOT_COLORTYPE_Color         = 0;
    internal const int FPDFANNOT_COLORTYPE_InteriorColor = 1;

    /// <summary>
    /// Results of FPDFAnnot_GetFormFieldType, which needs a form handle from
    /// FPDFDOC_InitFormFillEnvironment.
    /// </summary>
    internal const int FPDF_FORMFIELD_UNKNOWN    = 0;
    internal const int FPDF_FORMFIELD_PUSHBUTTON = 1;
    internal const int FPDF_FORMFIELD_CHECKBOX   = 2;
    internal const int FPDF_FORMFIELD_RADIOBUTTON= 3;
    internal const int FPDF_FORMFIELD_COMBOBOX   = 4;
    internal const int FPDF_FORMFIELD_LISTBOX    = 5;
    internal const int FPDF_FORMFIELD_TEXTFIELD  = 6;
    internal const int FPDF_FORMFIELD_SIGNATURE  = 7;

    /// <summary>
    /// nFlag for FPDFPage_Flatten, choosing whether annotations are merged as they appear on screen
    /// or as they would print.
    /// </summary>
    internal const int FLAT_NORMALDISPLAY = 0;
    internal const int FLAT_PRINT         = 1;

    /// <summary>
    /// FLATTEN_NOTHINGTODO is not a failure; it means the page had nothing to merge.
    /// </summary>
    internal const int FLATTEN_FAIL        = 0;
    internal const int FLATTEN_SUCCESS     = 1;
    internal const int FLATTEN_NOTHINGTODO = 2;

    /// <summary>
    /// Flags for FPDF_SaveAsCopy: 1 appends changes after the existing bytes, 2 writes the whole
    /// document anew, 3 writes it without encryption.
    /// </summary>
    internal const uint FPDF_INCREMENTAL        = 1;
    internal const uint FPDF_NO_INCREMENTAL     = 2;
    internal const uint FPDF_REMOVE_SECURITY    = 3;

    // ---- Library lifecycle ----

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDF_InitLibrary();

    /// <summary>
    /// Call once, after every document, page, text page and bitmap handle is closed.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDF_DestroyLibrary();

    /// <summary>
    /// Returns an FPDF_ERR_ value describing the last load failure, so read it before making other
    /// calls.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDF_GetLastError();

    // ---- Document ----

    [DllImport(Dll, CallingConvention = Cc, CharSet = CharSet.Ansi)]
    internal static extern IntPtr FPDF_LoadDocument(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string filePath,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string? password);

    /// <summary>
    /// PDFium reads from dataBuf for as long as the document is open, so the buffer must stay
    /// pinned and unchanged until FPDF_CloseDocument; size is a 32-bit byte count.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc, CharSet = CharSet.Ansi)]
    internal static extern IntPtr FPDF_LoadMemDocument(
        IntPtr dataBuf, int size,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string? password);

    /// <summary>
    /// Close pages loaded from this document before closing the document itself.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDF_CloseDocument(IntPtr document);

    /// <summary>
    /// Returns a document with no pages, usable as the destination for FPDF_ImportPagesByIndex.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern IntPtr FPDF_CreateNewDocument();

    /// <summary>
    /// Page indices taken by the calls below are zero-based, from 0 to this count minus one.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDF_GetPageCount(IntPtr document);

    /// <summary>
    /// Reads the size in points without loading the page; a zero result means the index was not
    /// valid.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDF_GetPageSizeByIndexF(IntPtr document, int pageIndex, ref FS_SIZEF size);

    /// <summary>
    /// Returns zero for an index out of range; each nonzero handle must later go to FPDF_ClosePage.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDF_ClosePage(IntPtr page);

    /// <summary>
    /// Rewrites the page content stream from its objects; edits made through FPDFPage_InsertObject
    /// or object transforms are not saved until this runs.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFPage_GenerateContent(IntPtr page);

    /// <summary>
    /// Later pages shift down one index after a deletion.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFPage_Delete(IntPtr document, int pageIndex);

    /// <summary>
    /// Rotation is a quarter-turn count from 0 to 3, meaning 0, 90, 180 or 270 degrees clockwise.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFPage_GetRotation(IntPtr page);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFPage_SetRotation(IntPtr page, int rotate);

    /// <summary>
    /// Out values come in PDF order, left, bottom, right, top, unlike FS_RECTF, which is left, top,
    /// right, bottom.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFPage_GetMediaBox(IntPtr page, out float left, out float bottom, out float right, out float top);

    /// <summary>
    /// clipRect may be IntPtr.Zero for no clipping.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFPage_TransFormWithClip(IntPtr page, ref FS_MATRIX matrix, IntPtr clipRect);

    /// <summary>
    /// Applies the same affine transform to annotation rectangles, keeping them aligned with
    /// content moved by FPDFPage_TransFormWithClip.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFPage_TransformAnnots(IntPtr page,
        double a, double b, double c, double d, double e, double f);

    /// <summary>
    /// pageIndices holds zero-based source pages and length their count; insertIndex is the
    /// zero-based position in destDoc.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDF_ImportPagesByIndex(IntPtr destDoc, IntPtr srcDoc,
        [In] int[] pageIndices, uint length, int insertIndex);

    /// <summary>
    /// The new object belongs to document but lies on no page until FPDFPage_InsertObject; fontSize
    /// is in points.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc, CharSet = CharSet.Ansi)]
    internal static extern IntPtr FPDFPageObj_NewTextObj(IntPtr document,
        [MarshalAs(UnmanagedType.LPStr)] string font, float fontSize);

    /// <summary>
    /// Text is marshalled as UTF-16, the wide string form the native call expects.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc, CharSet = CharSet.Unicode)]
    internal static extern int FPDFText_SetText(IntPtr textObject,
        [MarshalAs(UnmanagedType.LPWStr)] string text);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFTextObj_SetTextRenderMode(IntPtr textObject, int renderMode);

    /// <summary>
    /// Multiplies the object's matrix by a, b, c, d, e, f; for example 1, 0, 0, 1, 72, 144 moves it
    /// 72 points right and 144 up.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFPageObj_Transform(IntPtr pageObject,
        double a, double b, double c, double d, double e, double f);

    /// <summary>
    /// The page takes ownership of pageObject, so it must not be destroyed separately afterwards.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFPage_InsertObject(IntPtr page, IntPtr pageObject);

    /// <summary>
    /// Each channel ranges from 0 to 255.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFPageObj_SetFillColor(IntPtr pageObject, uint r, uint g, uint b, uint a);

    /// <summary>
    /// formInfo points to a filled FPDF_FORMFILLINFO that must stay valid and pinned until
    /// FPDFDOC_ExitFormFillEnvironment.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern IntPtr FPDFDOC_InitFormFillEnvironment(IntPtr document, IntPtr formInfo);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFDOC_ExitFormFillEnvironment(IntPtr formHandle);

    /// <summary>
    /// Draws form fields over a bitmap already rendered by FPDF_RenderPageBitmap; it needs the same
    /// position, size, rotation and flags so both layers line up.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDF_FFLDraw(IntPtr formHandle, IntPtr bitmap, IntPtr page,
        int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

    // ---- Text search/extraction ----

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern IntPtr FPDFText_LoadPage(IntPtr page);

    /// <summary>
    /// Close each text page before its parent page.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFText_ClosePage(IntPtr textPage);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFText_CountChars(IntPtr textPage);

    /// <summary>
    /// findWhat is marshalled as UTF-16; the returned handle must be released with
    /// FPDFText_FindClose.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc, CharSet = CharSet.Unicode)]
    internal static extern IntPtr FPDFText_FindStart(IntPtr textPage, string findWhat,
        uint flags, int startIndex);

    /// <summary>
    /// Returns nonzero while another match exists, and must be called once before the first result
    /// can be read.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFText_FindNext(IntPtr handle);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFText_GetSchResultIndex(IntPtr handle);

    /// <summary>
    /// Together with FPDFText_GetSchResultIndex this gives the character range to pass to
    /// FPDFText_CountRects for highlighting a match.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFText_GetSchCount(IntPtr handle);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFText_FindClose(IntPtr handle);

    /// <summary>
    /// Breaks a character range into rectangles, roughly one per line run, and caches them for
    /// FPDFText_GetRect.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFText_CountRects(IntPtr textPage, int startIndex, int count);

    /// <summary>
    /// rectIndex runs from 0 to the last FPDFText_CountRects result minus one; coordinates are page
    /// points with top above bottom.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFText_GetRect(IntPtr textPage, int rectIndex,
        out double left, out double top, out double right, out double bottom);

    /// <summary>
    /// result needs room for count plus one UTF-16 units, because the native call also writes a
    /// terminating null.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc, CharSet = CharSet.Unicode)]
    internal static extern int FPDFText_GetText(IntPtr textPage, int startIndex, int count,
        [Out] StringBuilder result);

    // ---- Rendering ----

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern IntPtr FPDFBitmap_CreateEx(int width, int height,
        int format, IntPtr firstScan, int stride);

    /// <summary>
    /// color is 0xAARRGGBB, such as 0xFFFFFFFF for opaque white; pages draw over existing pixels,
    /// so fill before rendering.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top,
        int width, int height, uint color);

    /// <summary>
    /// Points at the first row; each row spans FPDFBitmap_GetStride bytes, which may exceed width
    /// times four.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern IntPtr FPDFBitmap_GetBuffer(IntPtr bitmap);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFBitmap_GetStride(IntPtr bitmap);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFBitmap_GetWidth(IntPtr bitmap);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFBitmap_GetHeight(IntPtr bitmap);

    /// <summary>
    /// Frees the bitmap; a buffer supplied as firstScan stays owned by the caller.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFBitmap_Destroy(IntPtr bitmap);

    /// <summary>
    /// sizeX and sizeY are the pixel size the page is scaled to, rotate counts quarter turns, and
    /// flags combine FPDF_ANNOT, FPDF_LCD_TEXT and FPDF_REVERSE_BYTE_ORDER.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDF_RenderPageBitmap(
        IntPtr bitmap, IntPtr page,
        int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

    // ---- Annotations ----

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFPage_GetAnnotCount(IntPtr page);

    /// <summary>
    /// index runs from 0 to FPDFPage_GetAnnotCount minus one; each handle returned must be closed
    /// with FPDFPage_CloseAnnot.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern IntPtr FPDFPage_GetAnnot(IntPtr page, int index);

    /// <summary>
    /// subtype takes an FPDF_ANNOT_ value; the annotation is added to the page, but its handle must
    /// still be closed.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern IntPtr FPDFPage_CreateAnnot(IntPtr page, int subtype);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern void FPDFPage_CloseAnnot(IntPtr annot);

    /// <summary>
    /// Later annotations shift down one index, so removing several is simplest from the highest
    /// index downward.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFPage_RemoveAnnot(IntPtr page, int index);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_GetSubtype(IntPtr annot);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_GetFormFieldType(IntPtr hHandle, IntPtr annot);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFPage_Flatten(IntPtr page, int nFlag);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_GetRect(IntPtr annot, ref FS_RECTF rect);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_SetRect(IntPtr annot, ref FS_RECTF rect);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_SetColor(IntPtr annot, int colorType,
        uint r, uint g, uint b, uint a);

    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_GetColor(IntPtr annot, int colorType,
        ref uint r, ref uint g, ref uint b, ref uint a);

    /// <summary>
    /// Adds one quadrilateral per call to a text markup annotation such as Highlight, so a
    /// selection spanning several lines needs one call per line rectangle.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_AppendAttachmentPoints(IntPtr annot,
        ref FS_QUADPOINTSF quadPoints);

    /// <summary>
    /// points must be a contiguous array of pointCount values; returns the new stroke's index, or
    /// -1 on failure.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_AddInkStroke(IntPtr annot,
        [In] FS_POINTF[] points, nuint pointCount);

    /// <summary>
    /// key is a null-terminated byte string naming the dictionary entry and value a null-terminated
    /// UTF-16LE string; the caller allocates and frees both.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDFAnnot_SetStringValue(IntPtr annot, IntPtr key, IntPtr value);

    /// <summary>
    /// Returns the size needed in bytes, terminator included, so call first with a zero buffer to
    /// learn the size, then again with a buffer that large.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern uint FPDFAnnot_GetStringValue(IntPtr annot, IntPtr key,
        IntPtr buffer, uint length);

    // ---- Save via FPDF_FILEWRITE ----

    /// <summary>
    /// FPDF_FILEWRITE: version and write-block callback.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct FPDF_FILEWRITE
    {
        /// <summary>
        /// Must be 1 for PDFium to accept the struct.
        /// </summary>
        public int Version;
        /// <summary>
        /// The delegate behind this pointer must stay referenced until FPDF_SaveAsCopy returns, or
        /// the collector may free its thunk mid-save.
        /// </summary>
        public IntPtr WriteBlock; // FpdfWriteBlockDelegate *
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate int FpdfWriteBlockDelegate(IntPtr pThis, IntPtr pData, uint size);

    /// <summary>
    /// Returns nonzero on success; writer goes by reference, so pThis in each callback is its
    /// address.
    /// </summary>
    [DllImport(Dll, CallingConvention = Cc)]
    internal static extern int FPDF_SaveAsCopy(IntPtr document,
        ref FPDF_FILEWRITE writer, uint flags);

    // ---- Form fill ----

    [StructLayout(LayoutKind.Sequential)]
    internal struct FPDF_FORMFILLINFO
    {
        /// <summary>
        /// Field order mirrors the native struct, and version tells PDFium which layout to expect;
        /// this struct ends at m_pJsPlatform.
        /// </summary>
        public int version;
        public IntPtr Release;
        public IntPtr FFI_Invalidate;
        public IntPtr FFI_OutputSelectedRect;
        public IntPtr FFI_SetCursor;
        public IntPtr FFI_SetTimer;
        public IntPtr FFI_KillTimer;
        public IntPtr FFI_GetLocalTime;
        public IntPtr FFI_OnChange;
        public IntPtr FFI_GetPage;
        public IntPtr FFI_GetCurrentPage;
        public IntPtr FFI_GetRotation;
        public IntPtr FFI_ExecuteNamedAction;
        public IntPtr FFI_SetTextFieldFocus;
        public IntPtr FFI_DoURIAction;
        public IntPtr FFI_DoGoToAction;
        public IntPtr m_pJsPlatform;
    }
}
