/*
 * Builds test PDFs in memory with PdfPig's writer, using Helvetica text placed at fixed points on
 * an A4-sized page. The optional second page carries only the word "Appendix".
 */
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Foundation.Tests.Pdf;

/// <summary>A PDF page with a 24 pt heading, two 11 pt body lines and a ruled 3 x 3 table; optionally a second page.</summary>
internal static class TestPdf
{
    /// <summary>
    /// Cells is indexed row then column, and row 0 is the header row.
    /// </summary>
    public static readonly string[][] Cells =
    {
        new[] { "Region", "Units", "Price" },
        new[] { "North", "10", "5" },
        new[] { "South", "20", "7" },
    };

    public static byte[] Build(bool appendixPage = false)
    {
        var builder = new PdfDocumentBuilder();
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        var page = builder.AddPage(595, 842);
        page.AddText("Quarterly Report", 24, new PdfPoint(50, 780), font);
        page.AddText("This report sums up the sales of the quarter.", 11, new PdfPoint(50, 740), font);
        page.AddText("Each area is listed in the table below.", 11, new PdfPoint(50, 726), font);

        // The four x and four y values are the grid lines, giving three columns 100 pt wide and
        // three rows 30 pt tall; y falls from 690 because page coordinates grow upward.
        double[] xs = { 50, 150, 250, 350 };
        double[] ys = { 690, 660, 630, 600 };
        foreach (var y in ys) page.DrawLine(new PdfPoint(xs[0], y), new PdfPoint(xs[^1], y));
        foreach (var x in xs) page.DrawLine(new PdfPoint(x, ys[^1]), new PdfPoint(x, ys[0]));
        for (var r = 0; r < 3; r++)
            for (var c = 0; c < 3; c++)
                page.AddText(Cells[r][c], 11, new PdfPoint(xs[c] + 8, ys[r] - 20), font);
        if (appendixPage) builder.AddPage(595, 842).AddText("Appendix", 11, new PdfPoint(50, 780), font);
        return builder.Build();
    }
}
