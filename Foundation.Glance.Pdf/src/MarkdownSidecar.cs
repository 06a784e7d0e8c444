using System.IO;
using System.Security.Cryptography;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.DocumentLayoutAnalysis;
using UglyToad.PdfPig.DocumentLayoutAnalysis.PageSegmenter;
using UglyToad.PdfPig.DocumentLayoutAnalysis.WordExtractor;
using PigColor = UglyToad.PdfPig.Graphics.Colors.IColor;
using PigRgbColor = UglyToad.PdfPig.Graphics.Colors.RGBColor;

namespace Foundation.Glance.Pdf;

/// <summary>
/// The text result of a PDF-to-Markdown conversion. Images (scanned pages, embedded
/// figures) are not extracted here. Use <see cref="PdfDocument.OpenFile(string)"/> +
/// <see cref="PdfPage.Render(int)"/> to rasterise individual pages instead.
/// </summary>
public sealed record PdfMarkdownResult(
    string Markdown,
    string? Title = null,
    int ExtractedImageCount = 0);

/// <summary>
/// Options for image extraction during Markdown conversion.
/// </summary>
public sealed class MarkdownImageOptions
{
    /// <summary>Directory to write extracted images to. Required when images are present.</summary>
    public required string OutputDirectory { get; init; }

    /// <summary>Relative prefix used in Markdown <c>![alt](path)</c> references.</summary>
    public required string ReferencePrefix { get; init; }
}
