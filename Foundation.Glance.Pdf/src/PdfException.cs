/*
 * Carries a PDFium error code with the message; ErrorCode is 0 when only a message is given.
 */
namespace Foundation.Glance.Pdf;

public class PdfException : System.Exception
{
    public int ErrorCode { get; }
    public PdfException(string message) : this(message, 0) { }
    public PdfException(string message, int errorCode) : base(message) { ErrorCode = errorCode; }
}
