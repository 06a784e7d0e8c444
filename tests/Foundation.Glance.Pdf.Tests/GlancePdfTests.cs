/*
 * Exercises the PDF layer end to end on documents that TestPdf builds in memory. The tests load
 * bytes, render a page to a BGRA bitmap and search its text for hit rectangles. They add
 * annotations and read them back after a save, and they import, rotate and move pages. They also
 * check the error raised for non-PDF bytes and the Markdown produced for headings and a ruled
 * table. Pages, text pages and annotations are disposable and are disposed in nested scopes before
 * the document they came from.
 */
using Foundation.Tests.Pdf;
using Xunit;

namespace Foundation.Glance.Pdf.Tests;

public class GlancePdfTests
{
    [Fact]
    public void Opens_renders_searches_annotates_and_saves()
    {
        byte[] saved;
        // The first document is closed before reopening, so the second half sees only what
        // SaveToBytes wrote.
        using (var doc = PdfDocument.LoadFromMemory(TestPdf.Build()))
        {
            Assert.Equal(1, doc.PageCount);
            using var page = doc.OpenPage(0);

            var render = page.Render(72);
            // At 72 dpi one pixel is one point, so the 595 pt page width from TestPdf.Build gives
            // 595 pixels.
            Assert.Equal(595, render.Width);
            // The buffer holds Height rows of Stride bytes each.
            Assert.Equal(render.Stride * render.Height, render.Pixels.Length);
            // White background (BGRA 255) with dark text somewhere on it.
            Assert.Equal(255, render.Pixels[0]);
            // Any byte below 64 shows that dark text was drawn somewhere on the page.
            Assert.Contains(render.Pixels, b => b < 64);

            using (var text = page.LoadText())
            {
                // The hit gives a character start and count, which GetText and GetRects both take.
                var hit = Assert.Single(text.Find("region", caseSensitive: false, wholeWord: true));
                Assert.Equal("Region", text.GetText(hit.charStart, hit.charCount));
                // With case sensitivity on, the capitalised "Region" no longer matches.
                Assert.Empty(text.Find("region", caseSensitive: true));
                var rect = Assert.Single(text.GetRects(hit.charStart, hit.charCount));
                // "Region" sits in the top-left cell, x 50..150, y 660..690.
                Assert.InRange(rect.left, 50, 150);
                Assert.InRange(rect.bottom, 660, 690);
                // Page coordinates grow upward, so the top edge has the larger y.
                Assert.True(rect.top > rect.bottom);
                // The returned annotation handle is disposed at once; only the saved file is
                // checked.
                page.AddHighlight(rect.left, rect.bottom, rect.right, rect.top).Dispose();
            }
            page.AddTextNote(400, 700, "check the totals").Dispose();
            saved = doc.SaveToBytes();
        }

        using var reopened = PdfDocument.LoadFromMemory(saved);
        using var again = reopened.OpenPage(0);
        // Each annotation is disposed inside the lambda after its subtype and contents are copied
        // into a tuple, so the list keeps no live handles.
        var subtypes = again.Annotations().Select(a => { using (a) return (a.Subtype, a.Contents); }).ToList();
        Assert.Equal(2, subtypes.Count);
        Assert.Contains(subtypes, s => s.Subtype == PdfAnnotationSubtype.Highlight);
        Assert.Contains(subtypes, s => s.Subtype == PdfAnnotationSubtype.Text && s.Contents == "check the totals");
    }

    [Fact]
    public void Imports_reorders_and_rotates_pages()
    {
        using var src = PdfDocument.LoadFromMemory(TestPdf.Build(appendixPage: true));
        using var doc = PdfDocument.CreateEmpty();
        // Source pages 0 and 1 are inserted at index 0 of the empty document.
        doc.ImportPages(src, new[] { 0, 1 }, 0);
        Assert.Equal(2, doc.PageCount);

        // Rotation counts quarter turns, 0..3; a quarter turn swaps the page size.
        doc.SetPageRotation(1, 1);
        // Rotating page 1 by one quarter turn makes 595 x 842 report as 842 x 595.
        Assert.Equal((842f, 595f), doc.GetPageSize(1));
        // 90 is read as a count of quarter turns, which is out of range.
        Assert.Throws<ArgumentOutOfRangeException>(() => doc.SetPageRotation(0, 90));

        // Backward and forward moves carry the page with its rotation.
        doc.MovePage(1, 0);
        Assert.Equal(2, doc.PageCount);
        Assert.Equal(1, Count(doc, 0, "Appendix"));
        // The Appendix page is now first and still carries rotation 1.
        Assert.Equal((1, 0), (doc.GetPageRotation(0), doc.GetPageRotation(1)));
        doc.MovePage(0, 1);
        Assert.Equal(1, Count(doc, 1, "Appendix"));
        Assert.Equal(1, Count(doc, 0, "Region"));
        Assert.Equal((0, 1), (doc.GetPageRotation(0), doc.GetPageRotation(1)));
    }

    /// <summary>
    /// Opens and disposes its own page and text page on each call and returns the number of hits.
    /// </summary>
    private static int Count(PdfDocument doc, int pageIndex, string query)
    {
        using var page = doc.OpenPage(pageIndex);
        using var text = page.LoadText();
        return text.Find(query).Count();
    }

    [Fact]
    public void Bad_bytes_report_the_pdfium_error()
    {
        // The u8 literal gives raw UTF-8 bytes, not a PDF.
        var ex = Assert.Throws<PdfException>(() => PdfDocument.LoadFromMemory("not a pdf"u8.ToArray()));
        Assert.Equal(PdfErrorCode.Format, ex.ErrorCode);
        Assert.Contains("not in PDF format", ex.Message);
    }

    [Fact]
    public async Task Converts_headings_and_ruled_table_to_markdown()
    {
        using var stream = new MemoryStream(TestPdf.Build());
        var result = await new PdfToMarkdownConverter().ConvertAsync(stream);
        // The 24 pt title becomes a level-one heading.
        Assert.Contains("# Quarterly Report", result.Markdown);
        Assert.Contains("This report sums up the sales of the quarter.", result.Markdown);
        Assert.Contains("| Region | Units | Price |", result.Markdown);
        Assert.Contains("| --- | --- | --- |", result.Markdown);
        Assert.Contains("| South | 20 | 7 |", result.Markdown);
        // Table words are emitted only inside the table.
        Assert.DoesNotContain("\nNorth", result.Markdown);
    }
}
