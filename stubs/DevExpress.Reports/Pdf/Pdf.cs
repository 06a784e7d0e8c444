// Plain stand-in for DevExpress v19.2 Pdf (not served): PDF files are merged page by page through
// PdfPig; printing draws each page's text at its place (no graphics are rendered); page graphics
// record what is drawn on them. Written from the callers in Zalledor.Services.Printing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Writer;

namespace DevExpress.Pdf
{
    /// <summary>How pages are scaled to the paper.</summary>
    public enum PdfPrintScaleMode { ActualSize, Fit }

    /// <summary>Printer settings of a PDF print.</summary>
    public class PdfPrinterSettings
    {
        public PdfPrinterSettings() : this(new PrinterSettings()) { }

        public PdfPrinterSettings(PrinterSettings settings)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public PrinterSettings Settings { get; }
        public PdfPrintScaleMode ScaleMode { get; set; } = PdfPrintScaleMode.Fit;
        public int PrintingDpi { get; set; }
        public bool EnableLegacyPrinting { get; set; }
    }

    /// <summary>Loads a PDF file, appends others to it, saves the merged pages and prints them.</summary>
    public class PdfDocumentProcessor : IDisposable
    {
        private readonly List<byte[]> m_documents = new List<byte[]>();

        public void LoadDocument(string fileName)
        {
            m_documents.Clear();
            m_documents.Add(ReadPdf(fileName));
        }

        public void AppendDocument(string fileName)
        {
            if (m_documents.Count == 0)
                throw new InvalidOperationException("No document is loaded.");
            m_documents.Add(ReadPdf(fileName));
        }

        /// <summary>Writes the loaded document with every appended one after it.</summary>
        public void SaveDocument(string fileName, bool detachStream)
        {
            if (m_documents.Count == 0)
                throw new InvalidOperationException("No document is loaded.");
            byte[] result = m_documents.Count == 1 ? m_documents[0] : PdfMerger.Merge(m_documents, null);
            File.WriteAllBytes(fileName, result);
        }

        /// <summary>Prints the pages' text at its places, scaled to the paper or at actual size.</summary>
        public void Print(PdfPrinterSettings settings)
        {
            if (m_documents.Count == 0)
                throw new InvalidOperationException("No document is loaded.");
            var pages = new List<(double Width, double Height, List<(string Text, double X, double Y, double Size)> Letters)>();
            foreach (var bytes in m_documents)
                using (var doc = PdfDocument.Open(bytes))
                    foreach (var page in doc.GetPages())
                        pages.Add((page.Width, page.Height, page.Letters.Select(l => (l.Value, l.StartBaseLine.X, l.StartBaseLine.Y, l.PointSize)).ToList()));

            using (var print = new System.Drawing.Printing.PrintDocument())
            {
                print.PrinterSettings = settings.Settings;
                int next = 0;
                print.PrintPage += (s, e) =>
                {
                    var p = pages[next];
                    var g = e.Graphics;
                    g.PageUnit = GraphicsUnit.Point;
                    float scale = 1f;
                    if (settings.ScaleMode == PdfPrintScaleMode.Fit)
                    {
                        // Printable area is in 1/100 inch.
                        float w = e.MarginBounds.Width * 0.72f, h = e.MarginBounds.Height * 0.72f;
                        scale = (float)Math.Min(w / p.Width, h / p.Height);
                    }
                    foreach (var (text, x, y, size) in p.Letters)
                        using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(1f, (float)size * scale), GraphicsUnit.Point))
                            g.DrawString(text, font, Brushes.Black, (float)x * scale, (float)(p.Height - y - size) * scale);
                    next++;
                    e.HasMorePages = next < pages.Count;
                };
                print.Print();
            }
        }

        public void Dispose() => m_documents.Clear();

        private static byte[] ReadPdf(string fileName)
        {
            var bytes = File.ReadAllBytes(fileName);
            // Opening checks that the file is a PDF before it is merged or printed.
            using (PdfDocument.Open(bytes)) { }
            return bytes;
        }
    }

    /// <summary>A rectangle in PDF page coordinates (origin at the bottom left).</summary>
    public class PdfRectangle
    {
        public PdfRectangle(double left, double bottom, double right, double top)
        {
            Left = left; Bottom = bottom; Right = right; Top = top;
        }

        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }
        public double Width => Right - Left;
        public double Height => Top - Bottom;
    }

    /// <summary>A page of a PDF document: its boxes and user unit.</summary>
    public class PdfPage
    {
        public PdfPage(PdfRectangle mediaBox)
        {
            MediaBox = mediaBox ?? throw new ArgumentNullException(nameof(mediaBox));
            ArtBox = mediaBox;
        }

        public PdfRectangle MediaBox { get; }
        public PdfRectangle ArtBox { get; set; }
        public double UserUnit { get; set; } = 1;
    }

    /// <summary>Text layout of <see cref="PdfGraphics.DrawString"/>.</summary>
    public class PdfStringFormat
    {
        public StringAlignment Alignment { get; set; }
        public StringAlignment LineAlignment { get; set; }
        public StringTrimming Trimming { get; set; }
    }

    /// <summary>Graphics of a PDF page: records the text and rectangles drawn on it, in order.</summary>
    public class PdfGraphics
    {
        internal List<(string Kind, string Text, RectangleF Rect, Color Color, float FontSize)> Operations { get; }
            = new List<(string, string, RectangleF, Color, float)>();

        public void DrawString(string text, Font font, Brush brush, RectangleF layoutRectangle, PdfStringFormat format)
            => Operations.Add(("Text", text, layoutRectangle, (brush as SolidBrush)?.Color ?? Color.Black, font?.SizeInPoints ?? 0));

        public void DrawRectangle(Pen pen, RectangleF rect)
            => Operations.Add(("Rectangle", null, rect, pen?.Color ?? Color.Black, 0));

        public void FillRectangle(Brush brush, RectangleF rect)
            => Operations.Add(("Fill", null, rect, (brush as SolidBrush)?.Color ?? Color.Black, 0));
    }
}
