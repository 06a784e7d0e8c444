namespace Zalledor.Services.Office
{
    /// <summary>
    /// PDF files, for the program (see PdfManagerInternal).
    /// </summary>
    public static class PdfManager
    {
        /// <summary>
        /// Writes the file as a PDF; only PDF files are converted, any other gives false.
        /// </summary>
        public static bool ExportToPdf(string fileName, string exportFileName) => PdfManagerInternal.ExportToPdf(fileName, exportFileName);
    }
}
