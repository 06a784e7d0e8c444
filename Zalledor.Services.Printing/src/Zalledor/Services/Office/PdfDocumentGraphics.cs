/*
 * Wraps a DevExpress PdfGraphics together with one PdfPage. It exposes the page number, UserUnit
 * and the page's art and media boxes as float rectangles, plus draw calls that take a Color. Each
 * draw call builds the brush or pen it needs, disposes it afterward and sets Used.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.Pdf;

namespace Zalledor.Services.Office
{
    public class PdfDocumentGraphics
    {
        private readonly PdfGraphics _graph;
        private readonly PdfPage _documentPage;
        /// <summary>
        /// Becomes true after the first draw call and is never reset; readable only inside the
        /// assembly.
        /// </summary>
        internal bool Used { get; private set; }

        public int PageNumber { get; }
        public RectangleF ArtBox { get; }
        public RectangleF MediaBox { get; }

        public double UserUnit => _documentPage.UserUnit;

        /// <summary>
        /// The boxes are converted to float once here, so later changes to the page's boxes are not
        /// seen, while UserUnit is read from the page on each access.
        /// </summary>
        internal PdfDocumentGraphics(PdfGraphics graph, PdfPage documentPage, int documentPageNumber)
        {
            _graph = graph;
            _documentPage = documentPage;
            PageNumber = documentPageNumber;
            var artBoxRect = _documentPage.ArtBox;
            ArtBox = new RectangleF((float)artBoxRect.Left, (float)artBoxRect.Top, 
                (float)artBoxRect.Width, (float)artBoxRect.Height);
            var mediaBoxRect = _documentPage.MediaBox;
            MediaBox = new RectangleF((float)mediaBoxRect.Left, (float)mediaBoxRect.Top,
                (float)mediaBoxRect.Width, (float)mediaBoxRect.Height);
        }

        /// <summary>
        /// Only Alignment, LineAlignment and Trimming are carried over from format; other
        /// StringFormat settings are ignored, and a null format leaves a default PdfStringFormat.
        /// </summary>
        public void DrawString(string text, Font font, Color color, RectangleF rectangle, StringFormat format = null)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                PdfStringFormat pdfStringFormat = new PdfStringFormat();
                if (format != null)
                {
                    pdfStringFormat.Alignment = format.Alignment;
                    pdfStringFormat.LineAlignment = format.LineAlignment;
                    pdfStringFormat.Trimming = format.Trimming;
                }
                _graph.DrawString(text, font, brush, rectangle, pdfStringFormat);
            }

            Used = true;
        }

        /// <summary>
        /// The outline uses a pen made from a solid brush of the color, with the pen's default
        /// width of 1.
        /// </summary>
        public void DrawRectangle(Color color, RectangleF rectangle)
        {
            using (SolidBrush brush = new SolidBrush(color))
            using (Pen pen = new Pen(brush))
                _graph.DrawRectangle(pen, rectangle);

            Used = true;
        }

        public void FillRectangle(Color color, RectangleF rectangle)
        {
            using (SolidBrush brush = new SolidBrush(color))
                _graph.FillRectangle(brush, rectangle);

            Used = true;
        }
    }
}
