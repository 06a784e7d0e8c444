using System.IO;
using DevExpress.Pdf;

namespace Zalledor.Services.Office
{
    /// <summary>
    /// PDF file helpers of the print documents.
    /// </summary>
    internal static class PdfManagerInternal
    {
        /// <summary>
        /// Writes the file as a PDF. Only PDF files are converted (rewritten page by page);
        /// any other file gives false and nothing is written.
        /// </summary>
        public static bool ExportToPdf(string fileName, string exportFileName)
        {
            if (Path.GetExtension(fileName)?.ToLower() != ".pdf")
                return false;

            using (var processor = new PdfDocumentProcessor())
            {
                processor.LoadDocument(fileName);
                processor.SaveDocument(exportFileName, true);
            }
            return true;
        }
    }
}
