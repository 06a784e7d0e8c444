/*
 * Public copies of the nonzero FPDF_ERR values, letting callers classify failures without the
 * internal native class.
 */
namespace Foundation.Glance.Pdf;

/// <summary>
/// Internal error codes.
/// </summary>
public static class PdfErrorCode
{
    public const int Unknown  = 1;
    public const int File     = 2;
    public const int Format   = 3;
    public const int Password = 4;
    public const int Security = 5;
    public const int Page     = 6;
}
