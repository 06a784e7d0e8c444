/*
 * Extracts text from Office Open XML packages by opening the stream as a zip archive and reading
 * known XML parts in a fixed order: slides first, by slide number, then the Word document body,
 * then the workbook's shared strings. Elements are matched by local name, so XML namespaces make
 * no difference.
 */
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Foundation.AI.MarkItDown.Office;

/// <summary>
/// Office Open XML (.docx, .pptx, .xlsx) to Markdown: the text of each paragraph (<c>p</c>) or
/// shared spreadsheet string (<c>si</c>) becomes one paragraph; each slide gets a
/// <c>## Slide N</c> header.
/// </summary>
public sealed class OfficeConverter : IDocumentConverter
{
    private static readonly string[] Extensions = { ".docx", ".pptx", ".xlsx" };

    public string Name => "Office";
    public int Priority => 0;

    public bool Accepts(Stream stream, StreamInfo streamInfo)
        => streamInfo.Extension is not null && Extensions.Contains(streamInfo.Extension, StringComparer.OrdinalIgnoreCase);

    public Task<ConversionResult> ConvertAsync(Stream stream, StreamInfo streamInfo, CancellationToken ct = default)
    {
        var sb = new StringBuilder();
        // leaveOpen leaves the stream to the caller, which disposes it.
        using var zip = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true);
        // Slides are named slide1.xml, slide2.xml, ...; order them by that number.
        var slides = zip.Entries
            .Where(e => e.FullName.StartsWith("ppt/slides/slide", StringComparison.Ordinal) && e.FullName.EndsWith(".xml", StringComparison.Ordinal))
            .OrderBy(e => int.TryParse(e.Name[5..^4], out var n) ? n : int.MaxValue)
            .ToList();
        // Headers count from 1 by position, so a deck whose files are slide1 and slide3 gets
        // "Slide 1" and "Slide 2". A name with no number sorts last.
        for (var i = 0; i < slides.Count; i++)
        {
            ct.ThrowIfCancellationRequested();
            sb.Append("## Slide ").Append(i + 1).AppendLine().AppendLine();
            AppendParagraphs(slides[i], "p", sb);
        }
        if (zip.GetEntry("word/document.xml") is { } doc) AppendParagraphs(doc, "p", sb);
        // Only shared strings are read, so numbers and other values stored directly in cells do
        // not appear.
        if (zip.GetEntry("xl/sharedStrings.xml") is { } strings) AppendParagraphs(strings, "si", sb);
        return Task.FromResult(new ConversionResult(sb.ToString(), null));
    }

    private static void AppendParagraphs(ZipArchiveEntry entry, string paragraphName, StringBuilder sb)
    {
        using var s = entry.Open();
        var xml = XDocument.Load(s);
        foreach (var p in xml.Descendants().Where(e => e.Name.LocalName == paragraphName))
        {
            // The text of all t descendants is joined without a separator, because the runs of one
            // paragraph are split across several t elements. Paragraphs that are empty or
            // whitespace-only after trimming are skipped.
            var text = string.Concat(p.Descendants().Where(e => e.Name.LocalName == "t").Select(t => t.Value)).Trim();
            if (text.Length > 0) sb.AppendLine(text).AppendLine();
        }
    }
}

public static class OfficeMarkItDownExtensions
{
    public static IServiceCollection AddMarkItDownOffice(this IServiceCollection services)
    {
        services.AddSingleton<IDocumentConverter, OfficeConverter>();
        return services;
    }
}
