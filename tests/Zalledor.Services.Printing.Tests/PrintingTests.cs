/*
 * Tests three parts of printing. VpdDocumentReportGenerator turns a VpdDocument into a DevExpress
 * XtraReport. MatrixPrinterDocumentBuilder lays text out on fixed-width character pages.
 * PrintDocument merges and exports files. VpdReportTests.Document builds one sample document that
 * the export tests of PrintDocumentTests reuse. In the report, a document length of n millimetres
 * shows as 10n units, so a 40 mm column is 400 wide. PdfPig writes the input PDFs and reads every
 * PDF back. Each PrintDocumentTests instance works in its own temporary folder.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraReports.UI;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;
using Zalledor.Services.Printing.AllarenDocuments;
using Zalledor.Services.Printing.MatrixPrinter;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalledor.Services.Printing.Tests
{
    public class VpdReportTests
    {
        /// <summary>
        /// Every cell gets font size 10. Span defaults to one column and type to plain string.
        /// </summary>
        static VpdTableCell Cell(string text, int span = 1, VpdElementType type = VpdElementType.String, string kind = null)
        {
            var c = new VpdTableCell { Value = text, ColSpan = span, ElementType = type, ElementTypeKind = kind };
            c.Style.FontSize = 10;
            return c;
        }

        static VpdLength Mm(int v) => new VpdLength(VpdSizeUnit.MillimetersOrCharacters, v);

        internal static VpdDocument Document()
        {
            // Margins takes left, right, top and bottom in that order.
            var d = new VpdDocument { PageMargin = new Margins(20, 15, 10, 10) };
            d.Style.FontSize = 10;
            var t = new VpdTable();
            t.Columns.Add(new VpdTableColumn { Width = Mm(40) });
            t.Columns.Add(new VpdTableColumn { Width = Mm(60) });
            // This column is 20 percent of the available width. The test expects 350 units, i.e.
            // 20% of 1750, next to 400 and 600 for the 40 and 60 mm columns.
            t.Columns.Add(new VpdTableColumn { Width = new VpdLength(VpdSizeUnit.Percent, 20) });
            var r1 = new VpdTableRow();
            // The kind string is split on '|'. The test expects "V" to rotate the QR code left,
            // the size to come out 300 by 300, and "Text" to show the text.
            r1.Cells.AddRange(new[] { Cell("Name"), Cell("Value"), Cell("5901234123457", type: VpdElementType.BarCode, kind: "QRCode|V|10x30|Text") });
            // Each row carries a "sum" summary value. The total cell formats them with "Total:
            // {0}", and the test expects 5 + 7.5 to print as "Total: 12,50".
            r1.SummaryValues.Add(new VpdTableRowSummaryValue("sum", 5m));
            var r2 = new VpdTableRow();
            var total = Cell(null);
            total.SummaryFormatInfo = new[] { new VpdTableCellSummaryFormatPart("sum", null, 2, "Total: {0}") };
            // "Total" spans the first two columns, so the second row's cells are 400 + 600 = 1000
            // and 350 wide.
            r2.Cells.AddRange(new[] { Cell("Total", 2), total });
            r2.SummaryValues.Add(new VpdTableRowSummaryValue("sum", 7.5m));
            t.Rows.AddRange(new[] { r1, r2 });
            d.Content.Tables.Add(t);

            var h = new VpdTable();
            h.Columns.Add(new VpdTableColumn { Width = Mm(50) });
            var hr = new VpdTableRow();
            // On the one-page report the test expects this macro text to become "Page 1 of 1".
            hr.Cells.Add(Cell("Page {nb}{s} of {nb}"));
            h.Rows.Add(hr);
            d.PageHeader.Tables.Add(h);

            // Aligned after the far margin horizontally and before the far margin vertically, this
            // label ends up in the bottom margin band. Its x is 1750 - 500, so its right edge sits
            // at 1750.
            var label = new VpdFlyElement { Value = "Fly", Width = Mm(50), Height = Mm(5), YOffset = 2,
                VerticalAlignment = VpdFlyElementAlignment.BeforeFarMargin, HorizontalAlignment = VpdFlyElementAlignment.AfterFarMargin };
            label.Style.FontSize = 8;
            // A bar code with only offsets ends up in the top margin band. The gs1 kind maps to a
            // DataBar symbology, and "NoText" hides the text.
            var code = new VpdFlyElement { ElementType = VpdElementType.BarCode, ElementTypeKind = "gs1|V|40x15|NoText", Value = "0101", XOffset = 3, YOffset = 1 };
            d.FlyElements.AddRange(new[] { label, code });
            return d;
        }

        static string[] BrickTexts(XtraReport report)
        {
            // The iterator walks nested bricks of the first page too. Bricks that are not
            // VisualBrick add null entries.
            var it = new NestedBrickIterator(report.Pages[0].InnerBricks);
            var texts = new System.Collections.Generic.List<string>();
            while (it.MoveNext())
                texts.Add((it.CurrentBrick as VisualBrick)?.Text);
            return texts.ToArray();
        }

        [Fact]
        public void VpdDocumentBecomesReportWithBandsTablesBarCodesAndFlyElements()
        {
            var report = new VpdDocumentReportGenerator().CreateReport(Document());

            // The exact band order is checked, margin bands first.
            Assert.Equal(new[] { typeof(TopMarginBand), typeof(BottomMarginBand), typeof(PageHeaderBand), typeof(GroupHeaderBand),
                typeof(DetailBand), typeof(GroupFooterBand), typeof(PageFooterBand) }, report.Bands.Select(b => b.GetType()));
            var table = (XRTable)report.Bands.OfType<DetailBand>().Single().Controls.Single();
            // The precision argument makes Assert.Equal compare after rounding, so small floating
            // errors in widths pass.
            Assert.Equal(1350, table.WidthF, 1);
            Assert.Equal(new[] { 400f, 600f, 350f }, table.Rows[0].Cells.Select(c => (float)Math.Round(c.WidthF)));
            Assert.Equal(new[] { 1000f, 350f }, table.Rows[1].Cells.Select(c => (float)Math.Round(c.WidthF)));

            var cellCode = (XRBarCode)table.Rows[0].Cells[2].Controls.Single();
            Assert.IsType<QRCodeGenerator>(cellCode.Symbology);
            Assert.Equal(BarCodeOrientation.RotateLeft, cellCode.BarCodeOrientation);
            Assert.Equal(300, cellCode.WidthF, 1);
            Assert.Equal(300, cellCode.HeightF, 1);
            Assert.True(cellCode.ShowText);

            var label = (XRLabel)report.Bands.OfType<BottomMarginBand>().Single().Controls.Single();
            Assert.Equal("Fly", label.Text);
            Assert.Equal(new System.Drawing.PointF(1750 - 500, 20), label.LocationF);
            var flyCode = (XRBarCode)report.Bands.OfType<TopMarginBand>().Single().Controls.Single();
            Assert.IsType<DataBarGenerator>(flyCode.Symbology);
            Assert.Equal(BarCodeOrientation.Normal, flyCode.BarCodeOrientation);
            Assert.False(flyCode.ShowText);
            Assert.Equal(new System.Drawing.SizeF(400, 145), flyCode.SizeF);
            Assert.Equal(new System.Drawing.PointF(30, 15), flyCode.LocationF);

            var texts = BrickTexts(report);
            Assert.Single(report.Pages);
            Assert.Contains("Page 1 of 1", texts);
            Assert.Contains("Total: 12,50", texts);
        }

        [Fact]
        public void FlippedHeadersUseReportBandsAndUnknownRelatedTableThrows()
        {
            var d = Document();
            // With both flips set, the header and footer content go to report-level bands instead.
            d.FlipHeaders = true;
            d.FlipFooters = true;
            var report = new VpdDocumentReportGenerator().CreateReport(d);
            Assert.Single(report.Bands.OfType<ReportHeaderBand>());
            Assert.Single(report.Bands.OfType<ReportFooterBand>());

            // A related id that names no table makes CreateReport throw. Assert.Throws requires
            // exactly System.Exception, not a subtype.
            d.Content.Tables[0].RelatedToID = 42;
            Assert.Throws<Exception>(() => new VpdDocumentReportGenerator().CreateReport(d));
        }

        [Fact]
        public void BarCodeKindIsReadInTenthsOfMillimetreWithMinimums()
        {
            // ToKind then FromKind round-trips the kind, and the millimetre size 40x15 reads back
            // as 400 and 150.
            Assert.Equal(("EAN13", true, 400, 150, true), VpdBarCodeHelper.FromKind(VpdBarCodeHelper.ToKind("EAN13", true, 40, 15, true)));
            // A 0x2 size is raised to 300 by 60. With horizontalOnly set, the "V" flag reads back
            // as false.
            Assert.Equal(("Code39", false, 300, 60, false), VpdBarCodeHelper.FromKind("Code39|V|0x2|NoText", horizontalOnly: true));
        }
    }

    public class MatrixPrinterTests
    {
        static MatrixPrinterDocumentBuilder Build(int bodyLines)
        {
            // Pages are 20 characters wide and 8 lines tall. Column 0 to 19 spans the full width.
            var b = new MatrixPrinterDocumentBuilder { PageWidth = 20, PageHeight = 8 };
            b.BeginContinuesSection();
            b.WriteColumn("HEAD #", 0, 19);
            // Header and footer are built as continuous sections and saved before BeginDocument.
            // The body then uses them on every page.
            b.SaveContinuesSectionAsHeader();
            b.BeginContinuesSection();
            // Far alignment pads "FOOT" with 16 spaces so it ends at column 19.
            b.WriteColumn("FOOT", 0, 19, System.Drawing.StringAlignment.Far);
            b.SaveContinuesSectionAsFooter();
            b.BeginDocument();
            b.BeginContinuesSection();
            for (int i = 1; i <= bodyLines; i++)
                b.WriteColumn("L" + i, 0, 19);
            b.MoveContinuesSectionToBody();
            b.EndDocument();
            return b;
        }

        /// <summary>
        /// Splits pages at form feeds and lines at '\n', then trims trailing spaces so the
        /// comparisons ignore padding.
        /// </summary>
        static string[][] Pages(string result) => result.Split('\f').Select(p => p.Split('\n').Select(l => l.TrimEnd()).ToArray()).ToArray();

        [Fact]
        public void BodyIsSplitIntoPagesWithHeadersFootersAndFormFeeds()
        {
            var b = Build(7);
            // Each "#" is replaced on its page. The page index is zero based, so the first header
            // reads 1/2.
            b.ResolvePageInfoMacro("#", (m, page, count) => $"{page + 1}/{count}");

            var pages = Pages(b.Result);
            // Seven body lines on 8-line pages with a header and footer split four and three
            // across two pages.
            Assert.Equal(2, pages.Length);
            // Sections end on the blank line WriteColumn moved to; pages are trimmed before the form feed, lines separated.
            Assert.Equal(new[] { "HEAD 1/2", "", "L1", "L2", "L3", "L4", "                FOOT" }, pages[0]);
            Assert.Equal(new[] { "", "HEAD 2/2", "", "L5", "L6", "L7", "", "                FOOT", "" }, pages[1]);
        }

        [Fact]
        public void WordsWrapInColumnsAndFixedPagesStopAtTheBottom()
        {
            var b = new MatrixPrinterDocumentBuilder { PageWidth = 10, PageHeight = 1 };
            b.BeginPage();
            // Words wrap at the 10-character column, and the 1-line fixed page keeps only "alpha
            // beta". The return value is 11, its length plus one.
            int used = b.WriteColumn("alpha beta gamma", 0, 9);
            b.EndPage();
            Assert.Equal("alpha beta".Length + 1, used);
            Assert.Equal("alpha beta", b.Result);
            // At width 6 each word takes its own line, so the size is 5 wide (longest word) by 3
            // lines.
            Assert.Equal(new System.Drawing.Size(5, 3), b.CalculateColumnSize("alpha beta gamma", 6));
            Assert.Throws<ArgumentOutOfRangeException>(() => { b.BeginPage(); b.CurrentLine = 1; });
        }

        [Fact]
        public void FixedPagesAreCountedOnceAndMacrosGetTheirPage()
        {
            var b = new MatrixPrinterDocumentBuilder { PageWidth = 10, PageHeight = 2 };
            b.BeginDocument();
            foreach (var text in new[] { "A #", "B", "C #" })
            {
                b.BeginPage();
                b.WriteColumn(text, 0, 9);
                b.EndPage();
            }
            b.EndDocument();
            b.ResolvePageInfoMacro("#", (m, page, count) => $"{page + 1}/{count}");

            Assert.Equal(3, b.PageCount);
            // Each fixed page counts once toward PageCount 3. The macro receives each page's own
            // index, so the third page reads 3/3.
            Assert.Equal(new[] { "A 1/3", "B", "C 3/3" }, Pages(b.Result).Select(p => string.Concat(p)));
        }

        [Fact]
        public void MergingOpenDocumentsThrows()
        {
            var a = Build(1);
            var open = new MatrixPrinterDocumentBuilder();
            open.BeginPage();
            // Merging a builder whose page was begun but not ended throws. Two finished documents
            // merge into two pages.
            Assert.Throws<InvalidOperationException>(() => a.MergeWith(open));
            var merged = Build(1);
            merged.MergeWith(Build(1));
            Assert.Equal(2, Pages(merged.Result).Length);
        }
    }

    public class PrintDocumentTests : IDisposable
    {
        /// <summary>
        /// xUnit creates an instance per test and calls Dispose after it, so each test gets a fresh
        /// folder that is deleted recursively.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "printing-tests-" + Guid.NewGuid().ToString("N"));

        public PrintDocumentTests() => Directory.CreateDirectory(m_dir);

        public void Dispose() => Directory.Delete(m_dir, true);

        string PathOf(string name) => Path.Combine(m_dir, name);

        /// <summary>
        /// Writes one A4 page carrying the text in Helvetica at (50, 700) and returns the file's
        /// path.
        /// </summary>
        string Pdf(string name, string text)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            builder.AddPage(PageSize.A4).AddText(text, 12, new PdfPoint(50, 700), font);
            File.WriteAllBytes(PathOf(name), builder.Build());
            return PathOf(name);
        }

        static string[] PdfPages(string file)
        {
            using (var doc = PdfDocument.Open(file))
                return doc.GetPages().Select(p => p.Text).ToArray();
        }

        [Fact]
        public void MergingTwoPdfsGivesBothPages()
        {
            string a = Pdf("a.pdf", "First"), b = Pdf("b.pdf", "Second");
            // MergeFiles writes the pages in input order.
            PrintDocument.MergeFiles(new[] { a, b }, PathOf("ab.pdf"));
            Assert.Equal(new[] { "First", "Second" }, PdfPages(PathOf("ab.pdf")));

            using (var doc = PrintDocument.CreateFileDocument(a))
            {
                // MergeWith writes a merged file, and the document's FileName then names it.
                doc.MergeWith(PrintDocument.CreateFileDocument(b));
                Assert.Equal(new[] { "First", "Second" }, PdfPages(doc.FileName));
            }
        }

        [Fact]
        public void MergedTempFileIsDeletedWithTheDocument()
        {
            string merged;
            using (var doc = PrintDocument.CreateFileDocument(Pdf("a.pdf", "First")))
            {
                doc.MergeWith(PrintDocument.CreateFileDocument(Pdf("b.pdf", "Second")));
                merged = doc.FileName;
            }
            // The merged file is created by the document and removed when the document is
            // disposed.
            Assert.False(File.Exists(merged));
        }

        [Fact]
        public void MergingFilesOfDifferentTypesOrUnmergeableTypesThrows()
        {
            File.WriteAllText(PathOf("a.txt"), "a");
            File.WriteAllText(PathOf("b.rtf"), "b");
            File.WriteAllText(PathOf("c.rtf"), "c");
            // Files of different extensions are refused, and so are two RTF files. Two text files
            // are joined with a form feed between them, giving "a\fa".
            Assert.Throws<ArgumentException>(() => PrintDocument.MergeFiles(new[] { PathOf("a.txt"), PathOf("b.rtf") }, PathOf("x.txt")));
            Assert.Throws<ArgumentException>(() => PrintDocument.MergeFiles(new[] { PathOf("b.rtf"), PathOf("c.rtf") }, PathOf("x.rtf")));
            PrintDocument.MergeFiles(new[] { PathOf("a.txt"), PathOf("a.txt") }, PathOf("aa.txt"));
            Assert.Equal("a\fa", File.ReadAllText(PathOf("aa.txt")));
        }

        [Theory]
        [InlineData(PrintDocumentExportFormat.Pdf, "%PDF")]
        [InlineData(PrintDocumentExportFormat.Html, "<")]
        [InlineData(PrintDocumentExportFormat.Rtf, "{\\rtf")]
        [InlineData(PrintDocumentExportFormat.Xlsx, "PK")]
        [InlineData(PrintDocumentExportFormat.Png, "\u0089PNG")]
        public void ReportExportWritesFileOfTheAskedFormat(PrintDocumentExportFormat format, string signature)
        {
            var file = PathOf("report" + PrintDocument.GetExportFileNameExtension(format));
            using (var doc = PrintDocument.CreateAllarenDocument(VpdReportTests.Document()))
                doc.Export(format, file);
            var bytes = File.ReadAllBytes(file).SkipWhile(x => x == 0xEF || x == 0xBB || x == 0xBF).Take(signature.Length).ToArray();
            Assert.Equal(signature, System.Text.Encoding.GetEncoding(28591).GetString(bytes));
            // The PDF export must also carry the computed summary text.
            if (format == PrintDocumentExportFormat.Pdf)
                Assert.Contains("Total: 12,50", string.Concat(PdfPages(file)));
        }

        [Fact]
        public void MatrixDocumentExportsRawTextAndMergesAfterAPdfFile()
        {
            var builder = new MatrixPrinterDocumentBuilder();
            builder.BeginPage();
            builder.WriteColumn("Matrix", 0, 10);
            builder.EndPage();
            using (var doc = PrintDocument.CreateMatrixPrinterDocument(builder))
            {
                doc.Export(PrintDocumentExportFormat.Txt, PathOf("m.txt"));
                // The text export writes the builder's Result unchanged.
                Assert.Equal(builder.Result, File.ReadAllText(PathOf("m.txt")));
                // Merging a PDF into the matrix document yields a PDF whose first page holds the
                // matrix text and whose last page is the attached one.
                doc.MergeWith(PrintDocument.CreateFileDocument(Pdf("p.pdf", "Attached")));
                var pages = PdfPages(doc.FileName);
                Assert.Contains("Matrix", pages[0]);
                Assert.Equal("Attached", pages.Last());
            }
        }

        [Fact]
        public void FileExportConvertsRtfAndRejectsOtherConversions()
        {
            File.WriteAllText(PathOf("a.rtf"), @"{\rtf1\ansi Hello}");
            using (var doc = PrintDocument.CreateFileDocument(PathOf("a.rtf")))
            {
                // An RTF file converts to plain text. Converting it to HTML, or a text file to
                // PDF, throws NotSupportedException.
                doc.Export(PrintDocumentExportFormat.Txt, PathOf("a.txt"));
                Assert.Equal("Hello", File.ReadAllText(PathOf("a.txt")).Trim());
                Assert.Throws<NotSupportedException>(() => doc.Export(PrintDocumentExportFormat.Html, PathOf("a.html")));
            }
            using (var doc = PrintDocument.CreateFileDocument(PathOf("a.txt")))
                Assert.Throws<NotSupportedException>(() => doc.Export(PrintDocumentExportFormat.Pdf, PathOf("t.pdf")));
            // A value that is not a report is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => PrintDocument.CreateXtraReportDocument("not a report", true));
        }
    }
}
