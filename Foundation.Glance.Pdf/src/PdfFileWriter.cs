/*
 * Collects the bytes PDFium writes during a save into a memory stream. AsStruct hands PDFium a
 * write-block callback pointer, and ToArray returns everything written once the save call has
 * returned.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Foundation.Glance.Pdf.Native;

namespace Foundation.Glance.Pdf;

internal sealed class PdfFileWriter : IDisposable
{
    private readonly PdfiumNative.FpdfWriteBlockDelegate _writeBlock;
    private readonly IntPtr _writeBlockPtr;
    private readonly MemoryStream _stream = new();

    public PdfFileWriter()
    {
        // Kept in a field so the garbage collector cannot reclaim the delegate while native code
        // still holds its function pointer.
        _writeBlock = OnWriteBlock;
        _writeBlockPtr = Marshal.GetFunctionPointerForDelegate(_writeBlock);
    }

    public PdfiumNative.FPDF_FILEWRITE AsStruct() => new()
    {
        Version = 1,
        WriteBlock = _writeBlockPtr,
    };

    public byte[] ToArray() => _stream.ToArray();

    private int OnWriteBlock(IntPtr pThis, IntPtr pData, uint size)
    {
        // Returning 1 reports success, and null or empty blocks are accepted without writing
        // anything.
        if (pData == IntPtr.Zero || size == 0) return 1;
        var buf = new byte[size];
        Marshal.Copy(pData, buf, 0, (int)size);
        _stream.Write(buf, 0, (int)size);
        return 1;
    }

    public void Dispose() => _stream.Dispose();
}
