/*
 * Checks conversion of files to Markdown through an IMarkItDown resolved from a service collection
 * that registers the PDF, Office and media converters. A generated PDF must yield a heading, body
 * text and a pipe table. The PDF converter must accept a stream on either its extension or its
 * MIME type. Plain text must come back unchanged, and an unrecognised binary file must throw. Each
 * test instance works in its own temporary directory, which Dispose removes with its contents.
 */
using Foundation.AI.MarkItDown;
using Foundation.AI.MarkItDown.Media;
using Foundation.AI.MarkItDown.Office;
using Foundation.AI.MarkItDown.Pdf;
using Foundation.Tests.Pdf;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Foundation.AI.Tests;

public sealed class MarkItDownTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("markitdown-").FullName;
    private readonly IMarkItDown _markItDown = new ServiceCollection()
        .AddMarkItDown().AddMarkItDownPdf().AddMarkItDownOffice().AddMarkItDownMedia()
        .BuildServiceProvider().GetRequiredService<IMarkItDown>();

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public async Task Pdf_file_becomes_markdown_with_heading_and_table()
    {
        // The upper-case extension checks that extension matching ignores case.
        var path = Path.Combine(_dir, "report.PDF");
        await File.WriteAllBytesAsync(path, TestPdf.Build());

        var result = await _markItDown.ConvertFileAsync(path);

        Assert.Contains("# Quarterly Report", result.Markdown);
        Assert.Contains("This report sums up the sales of the quarter.", result.Markdown);
        // Line endings are normalised to \n first, so the table check holds whether the converter
        // emits \r\n or \n.
        Assert.Contains("| Region | Units | Price |\n| --- | --- | --- |\n| North | 10 | 5 |\n| South | 20 | 7 |",
            result.Markdown.Replace("\r\n", "\n"));
    }

    [Fact]
    public void Pdf_converter_accepts_by_extension_or_mime_only()
    {
        var converter = new PdfConverter();
        Assert.True(converter.Accepts(Stream.Null, new StreamInfo { Extension = ".PDF" }));
        Assert.True(converter.Accepts(Stream.Null, new StreamInfo { MimeType = "application/pdf" }));
        // Either hint alone is enough for acceptance, so a refusal needs both the extension and
        // the MIME type to miss.
        Assert.False(converter.Accepts(Stream.Null, new StreamInfo { Extension = ".txt", MimeType = "text/plain" }));
    }

    [Fact]
    public async Task Text_passes_through_and_unknown_types_are_refused()
    {
        var text = Path.Combine(_dir, "notes.txt");
        await File.WriteAllTextAsync(text, "plain *notes*");
        Assert.Equal("plain *notes*", (await _markItDown.ConvertFileAsync(text)).Markdown);

        var binary = Path.Combine(_dir, "blob.xyz");
        await File.WriteAllBytesAsync(binary, new byte[] { 0, 1, 2 });
        // Raw bytes under an unknown extension match no registered converter, so conversion
        // throws.
        await Assert.ThrowsAsync<NotSupportedException>(() => _markItDown.ConvertFileAsync(binary));
    }
}
