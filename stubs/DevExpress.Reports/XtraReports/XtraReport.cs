// Plain stand-in for DevExpress v19.2 XtraReports (not served). A report is a plain object model
// (bands holding controls) that CreateDocument lays out on pages with a simple flow layout
// (ReportLayout.cs); the exports write plain files from those pages (PDF through PdfPig, HTML, RTF,
// XLSX, text, PNG) and layouts are saved and loaded as this stand-in's own XML. No renderer is
// rebuilt. Written from the callers in Zalledor.Services.Printing (008+036).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraReports.UI
{
    /// <summary>Unit of every size and position in a report.</summary>
    public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter, Pixels }

    /// <summary>How content wider than the page is split.</summary>
    public enum VerticalContentSplitting { Exact, Smart }

    /// <summary>Snapping of controls while designing.</summary>
    public enum SnappingMode { None, SnapLines, SnapToGrid, SnapToGridAndSnapLines }

    /// <summary>A horizontal strip of a report that holds controls.</summary>
    public abstract class Band : XRControl
    {
        protected Band() { SizeF = new SizeF(0, 100); }
    }

    public class TopMarginBand : Band { }
    public class BottomMarginBand : Band { }
    public class PageHeaderBand : Band { }
    public class PageFooterBand : Band { }
    public class ReportHeaderBand : Band { }
    public class ReportFooterBand : Band { }
    public class GroupHeaderBand : Band { }
    public class GroupFooterBand : Band { }
    public class DetailBand : Band { }

    /// <summary>Bands of a report.</summary>
    public class BandCollection : Collection<Band>
    {
        private readonly XtraReport m_owner;
        internal BandCollection(XtraReport owner) { m_owner = owner; }

        protected override void InsertItem(int index, Band item)
        {
            item.Parent = m_owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>A report: page settings, bands, a watermark and the pages built from them.</summary>
    public class XtraReport : XRControl
    {
        private ReportUnit m_unit = ReportUnit.HundredthsOfAnInch;
        private Margins m_margins = new Margins(100, 100, 100, 100);
        private PrintingSystem m_printingSystem;

        public XtraReport()
        {
            Bands = new BandCollection(this);
        }

        public BandCollection Bands { get; }
        public object DataSource { get; set; }
        public bool ShowPrintMarginsWarning { get; set; } = true;
        public PaperKind PaperKind { get; set; } = PaperKind.Letter;
        public bool Landscape { get; set; }
        public VerticalContentSplitting VerticalContentSplitting { get; set; }
        public SnappingMode SnappingMode { get; set; }
        public float SnapGridSize { get; set; }
        public Watermark Watermark { get; } = new Watermark();
        public bool DrawWatermark { get; set; }

        /// <summary>Unit of all sizes; changing it converts the margins.</summary>
        public ReportUnit ReportUnit
        {
            get => m_unit;
            set
            {
                float from = UnitDpi(m_unit), to = UnitDpi(value);
                m_margins = new Margins(Conv(m_margins.Left), Conv(m_margins.Right), Conv(m_margins.Top), Conv(m_margins.Bottom));
                m_unit = value;
                int Conv(int v) => (int)Math.Round(v * to / from);
            }
        }

        internal float ReportDpi => UnitDpi(m_unit);

        public Margins Margins
        {
            get => m_margins;
            set => m_margins = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>Page size in report units, turned for landscape.</summary>
        public Size PageSize
        {
            get
            {
                SizeF mm = PaperSizeMillimeters(PaperKind);
                var size = new Size((int)Math.Round(mm.Width / 25.4f * ReportDpi), (int)Math.Round(mm.Height / 25.4f * ReportDpi));
                return Landscape ? new Size(size.Height, size.Width) : size;
            }
        }

        public int PageWidth => PageSize.Width;
        public int PageHeight => PageSize.Height;

        public PrintingSystem PrintingSystem => m_printingSystem ?? (m_printingSystem = new PrintingSystem(this));

        /// <summary>Pages built by the last <see cref="CreateDocument()"/>.</summary>
        public PageList Pages { get; private set; } = new PageList();

        internal bool DocumentCreated { get; private set; }

        /// <summary>Builds the pages from the bands.</summary>
        public void CreateDocument() => CreateDocument(false);

        /// <summary>Builds the pages from the bands (always in the calling thread here).</summary>
        public virtual void CreateDocument(bool buildPagesInBackground)
        {
            var pages = new PageList();
            new ReportLayout(this).Build(pages);
            Pages = pages;
            DocumentCreated = true;
        }

        /// <summary>Lets the caller remove and add pages of the built document.</summary>
        public void ModifyDocument(Action<IDocumentModifier> callback)
        {
            EnsureDocument();
            callback(new PageModifier(this));
        }

        internal void EnsureDocument()
        {
            if (!DocumentCreated)
                CreateDocument();
        }

        public void LoadLayout(string fileName) => LayoutXml.Load(this, fileName);
        public void SaveLayoutToXml(string fileName) => LayoutXml.Save(this, fileName);

        public void ExportToPdf(string path) { EnsureDocument(); PlainExport.ToPdf(this, path); }
        public void ExportToHtml(string path) { EnsureDocument(); PlainExport.ToHtml(this, path); }
        public void ExportToRtf(string path) { EnsureDocument(); PlainExport.ToRtf(this, path); }
        public void ExportToXlsx(string path) { EnsureDocument(); PlainExport.ToXlsx(this, path); }
        public void ExportToText(string path) { EnsureDocument(); PlainExport.ToText(this, path); }
        public void ExportToImage(string path) { EnsureDocument(); PlainExport.ToPng(this, path); }

        /// <summary>Prints the built pages on the named printer.</summary>
        public void Print(string printerName)
        {
            EnsureDocument();
            using (var doc = new System.Drawing.Printing.PrintDocument())
            {
                if (!string.IsNullOrEmpty(printerName))
                    doc.PrinterSettings.PrinterName = printerName;
                doc.DefaultPageSettings.Landscape = Landscape;
                PrintingSystem.OnStartPrint(doc);
                int next = 0;
                doc.PrintPage += (s, e) =>
                {
                    if (next < Pages.Count)
                    {
                        e.Graphics.PageUnit = GraphicsUnit.Display;
                        // Display units are 1/100 inch on a printer.
                        PagePainter.Paint(e.Graphics, Pages[next], 100f);
                    }
                    next++;
                    e.HasMorePages = next < Pages.Count;
                };
                doc.Print();
            }
        }

        /// <summary>Shows the built pages in a modal preview window, whose buttons print them on the
        /// default printer or export them to a file picked by the user (its extension chooses the format).</summary>
        public void ShowPreviewDialog()
        {
            EnsureDocument();
            using (var form = new Form { Text = "Preview", Width = 900, Height = 1000, StartPosition = FormStartPosition.CenterScreen })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = Color.Gray };
                foreach (var page in Pages)
                    panel.Controls.Add(new PictureBox { Image = PagePainter.ToBitmap(page, 96f), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(10) });
                var print = new Button { Text = "Print", AutoSize = true };
                print.Click += (s, e) => Print(null);
                var export = new Button { Text = "Export", AutoSize = true };
                export.Click += (s, e) =>
                {
                    using (var dialog = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf|Excel (*.xlsx)|*.xlsx|Text (*.txt)|*.txt|HTML (*.html)|*.html|RTF (*.rtf)|*.rtf|PNG (*.png)|*.png" })
                        if (dialog.ShowDialog(form) == DialogResult.OK)
                            Export(dialog.FileName);
                };
                form.Controls.Add(panel);
                form.Controls.Add(new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Controls = { print, export } });
                form.ShowDialog();
            }
        }

        private void Export(string path)
        {
            switch (System.IO.Path.GetExtension(path).ToLowerInvariant())
            {
                case ".xlsx": ExportToXlsx(path); break;
                case ".txt": ExportToText(path); break;
                case ".html": ExportToHtml(path); break;
                case ".rtf": ExportToRtf(path); break;
                case ".png": ExportToImage(path); break;
                default: ExportToPdf(path); break;
            }
        }

        internal static float UnitDpi(ReportUnit unit)
        {
            switch (unit)
            {
                case ReportUnit.TenthsOfAMillimeter: return 254f;
                case ReportUnit.Pixels: return 96f;
                default: return 100f;
            }
        }

        private static SizeF PaperSizeMillimeters(PaperKind kind)
        {
            switch (kind)
            {
                case PaperKind.A3: return new SizeF(297, 420);
                case PaperKind.A4: return new SizeF(210, 297);
                case PaperKind.A5: return new SizeF(148, 210);
                case PaperKind.Legal: return new SizeF(215.9f, 355.6f);
                default: return new SizeF(215.9f, 279.4f); // Letter and any other kind
            }
        }

        private sealed class PageModifier : IDocumentModifier
        {
            private readonly XtraReport m_report;
            public PageModifier(XtraReport report) { m_report = report; }
            public int PageCount => m_report.Pages.Count;
            public void RemovePageAt(int index) => m_report.Pages.RemoveAt(index);
            public void AddPages(IEnumerable<Page> pages)
            {
                foreach (var page in pages.ToList())
                    m_report.Pages.Add(page);
            }
        }
    }
}
