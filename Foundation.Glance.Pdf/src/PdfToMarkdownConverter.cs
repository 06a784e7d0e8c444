using System.Text;
using System.Text.RegularExpressions;
using SixLabors.ImageSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis;
using UglyToad.PdfPig.DocumentLayoutAnalysis.PageSegmenter;
using UglyToad.PdfPig.DocumentLayoutAnalysis.WordExtractor;
using UglyToad.PdfPig.Graphics;
using UglyToad.PdfPig.Outline;

namespace Foundation.Glance.Pdf;

public sealed class PdfToMarkdownConverter
{
    [Flags]
    private enum Emphasis
    {
        None = 0,
        Bold = 1,
        Italic = 2,
    }

    private static readonly string[] BoldMarkers = { "Bold", "Black", "Heavy", "Semibold", "Demibold" };
    private static readonly string[] ItalicMarkers = { "Italic", "Oblique" };
    private static readonly char[] BulletPrefixes = { '•', '‣', '▪', '◦', '·', '●', '○' };
    /// <summary>
    /// Accepts up to three digits, one letter, or up to five Roman-numeral letters, then "." or ")"
    /// and whitespace. A sentence that opens with a single letter and a period, such as "A. Smith
    /// wrote", also matches and becomes a numbered item.
    /// </summary>
    private static readonly Regex NumberedListPrefix = new(@"^\s*(\d{1,3}|[a-zA-Z]|[ivxlcdmIVXLCDM]{1,5})[.)]\s+", RegexOptions.Compiled);
    /// <summary>
    /// Escapes backslash, asterisk, underscore, backtick, square brackets and angle brackets; the
    /// pipe is handled separately only inside table cells.
    /// </summary>
    private static readonly Regex MarkdownEscape = new(@"([\\\*_`\[\]<>])", RegexOptions.Compiled);

    /// <summary>
    /// Heading levels come from a block's median letter size divided by the body size. For example,
    /// with an 11pt body, 20pt text gives a ratio of about 1.82 (H1), 16pt gives about 1.45 (H2)
    /// and 13.5pt gives about 1.23 (H3).
    /// </summary>
    private const double HeadingH1Ratio = 1.8;
    private const double HeadingH2Ratio = 1.4;
    private const double HeadingH3Ratio = 1.2;

    /// <summary>
    /// At 200 DPI one point maps to 200/72 ≈ 2.78 pixels, so a 100pt-wide cluster crops to about
    /// 278 pixels.
    /// </summary>
    private const int VectorRenderDpi = 200;
    private const double VectorClusterMergeThresholdPt = 15.0;
    /// <summary>
    /// 900 square points is a 30×30pt square; any merged cluster smaller than this is treated as
    /// decoration and dropped.
    /// </summary>
    private const double VectorMinClusterAreaPt = 900.0;
    /// <summary>
    /// Paths or clusters covering 85% or more of the page, such as page borders or background
    /// fills, are left out so they cannot swallow the whole page into one image.
    /// </summary>
    private const double VectorMaxClusterPageFraction = 0.85;

    /// <summary>
    /// Ruling lines whose coordinates lie within 1.5pt of the last kept edge fold into one edge.
    /// This absorbs double strokes and the two edges of a thick rule.
    /// </summary>
    private const double TableLineSnapTolerance = 1.5;
    private const double TableMinWidthPoints = 50.0;
    private const double TableMinHeightPoints = 30.0;
    /// <summary>
    /// Three edges are the fewest that give two rows (or two columns). EmitTable also needs at
    /// least two rows to produce a header and a body.
    /// </summary>
    private const int TableMinRowEdges = 3;
    private const int TableMinColumnEdges = 3;

    /// <summary>Converts without exporting images.</summary>
    public Task<PdfMarkdownResult> ConvertAsync(Stream stream, CancellationToken ct = default)
        => ConvertAsync(stream, imageOptions: null, ct);

    /// <summary>
    /// Parses <paramref name="stream"/> with PdfPig and produces Markdown.
    /// When <paramref name="imageOptions"/> is non-null, image XObjects per page are
    /// exported as PNG/JPEG + emitted as <c>![](path)</c> at their geometric position
    /// in the page's content stream. Returns the underlying image-write count.
    /// </summary>
    /// <remarks>PdfPig is synchronous; we capture the byte array up front so the work is bundled inside a Task.</remarks>
    public Task<PdfMarkdownResult> ConvertAsync(Stream stream, MarkdownImageOptions? imageOptions, CancellationToken ct = default)
    {
        var builder = new StringBuilder();
        string? docTitle = null;
        // A null context turns off all image work. Both raster extraction and vector rendering
        // check it before running.
        var imageContext = imageOptions is null ? null : new ImageEmitContext(imageOptions);

        // The whole input is buffered because it may be loaded twice, once by pdfium and once by
        // PdfPig, and may be replaced by the flattened bytes.
        var inputBytes = ReadAllBytes(stream);

        // pdfium handle for vector clustering and equation rasterisation; the
        // native lib may be absent and clip detection silently no-ops. Images
        // still emit.
        PdfDocument? pdfiumDocument = null;
        try
        {
            pdfiumDocument = PdfDocument.LoadFromMemory(inputBytes);
            // A malformed form-field tree can crash PdfPig's letter extraction
            // entirely; flatten AcroForms to static content first so the
            // downstream parse never sees a malformed field tree. No-op for
            // forms that fail to flatten.
            if (pdfiumDocument.FlattenForms())
            {
                try
                {
                    // After flattening, inputBytes holds the rewritten document, so PdfPig below
                    // parses the flattened version. The pdfium handle is reloaded from the same
                    // bytes so both libraries see identical pages.
                    var flattenedBytes = pdfiumDocument.SaveToBytes();
                    var reloadedDocument = PdfDocument.LoadFromMemory(flattenedBytes);
                    var previousDocument = pdfiumDocument;
                    pdfiumDocument = reloadedDocument;
                    inputBytes = flattenedBytes;
                    previousDocument.Dispose();
                }
                catch
                {
                    // If the form-flatten save fails, proceed with the
                    // un-flattened document.
                }
            }
        }
        catch
        {
            // Any pdfium failure, including a missing native library, leaves conversion running
            // with text and raster images only; vector clusters are skipped.
            pdfiumDocument = null;
        }

        // The pdfium handle is only used for vector rendering, which needs imageOptions. It is
        // released early when images are off.
        if (imageOptions is null && pdfiumDocument is not null)
        {
            pdfiumDocument.Dispose();
            pdfiumDocument = null;
        }

        using var pdfDocument = UglyToad.PdfPig.PdfDocument.Open(inputBytes);
        // A null pdfium document is allowed here, because a using declaration on null simply skips
        // disposal.
        using var disposablePdfium = pdfiumDocument;

        var info = pdfDocument.Information;
        if (!string.IsNullOrWhiteSpace(info.Title))
        {
            docTitle = info.Title!.Trim();
            builder.Append("# ").AppendLine(EscapeInline(docTitle));
            builder.AppendLine();
        }

        AppendMetadataBlock(info, builder);
        AppendBookmarkToc(pdfDocument, builder);

        // This makes a full pass over every page before any page is emitted, so heading ratios use
        // a document-wide body size.
        var bodyPointSize = ComputeBodyPointSize(pdfDocument, ct);

        for (var pageIndex = 1; pageIndex <= pdfDocument.NumberOfPages; pageIndex++)
        {
            ct.ThrowIfCancellationRequested();

            var pageEmitted = EmitPageMarkdown(
                pdfDocument.GetPage(pageIndex),
                bodyPointSize,
                imageContext,
                pdfiumDocument,
                pageNumber: pageIndex);

            // Pages that yield only whitespace add nothing, not even a blank separator line.
            if (!string.IsNullOrWhiteSpace(pageEmitted))
            {
                builder.AppendLine(pageEmitted.TrimEnd());
                builder.AppendLine();
            }
        }

        return Task.FromResult(new PdfMarkdownResult(builder.ToString(), docTitle, imageContext?.WrittenCount ?? 0));
    }

    private static byte[] ReadAllBytes(Stream stream)
    {
        // Cheapest path: if the caller already gave us a MemoryStream, copy its contents directly.
        if (stream is MemoryStream ms)
            return ms.ToArray();

        using var copy = new MemoryStream();
        stream.CopyTo(copy);
        return copy.ToArray();
    }

    /// <summary>
    /// Returns null when the image has no bytes, cannot be turned into PNG and is not raw JPEG, or
    /// cannot be written. The caller then drops it without a placeholder.
    /// </summary>
    private static (double Top, double Left, string Markdown)? TryExtractImage(IPdfImage image, ImageEmitContext ctx)
    {
        if (image is null || ctx is null) return null;

        var rawBytes = image.RawBytes.ToArray();
        if (rawBytes.Length == 0) return null;

        // The hash is taken over the raw stream bytes, not the encoded output, so the same
        // embedded image repeated across pages reuses one file.
        var hash = ComputeSha1Hex(rawBytes);

        // Hash dedup fast-path: skip the encode if the same payload was already
        // written earlier.
        var existingRelativePath = ctx.TryGetExistingReference(hash);
        if (existingRelativePath is not null)
            return (image.BoundingBox.Top, image.BoundingBox.Left, $"![]({existingRelativePath})\n\n");

        byte[] encodedBytes;
        string extension;
        // PNG conversion is tried first. Raw bytes are kept only when they already carry a JPEG
        // signature; other encodings are skipped.
        if (image.TryGetPng(out var pngBytes) && pngBytes is { Length: > 0 })
        {
            encodedBytes = pngBytes;
            extension = ".png";
        }
        else if (LooksLikeJpeg(rawBytes))
        {
            encodedBytes = rawBytes;
            extension = ".jpg";
        }
        else
        {
            return null;
        }

        var relativePath = ctx.WriteAndRegister(hash, encodedBytes, extension);
        if (relativePath is null) return null;

        return (image.BoundingBox.Top, image.BoundingBox.Left, $"![]({relativePath})\n\n");
    }

    /// <summary>
    /// Renders geometric clusters of vector content (inline equations,
    /// technical diagrams) via pdfium and emits one PNG reference per cluster.
    /// Small decorative clusters are culled by <see cref="VectorMinClusterAreaPt"/>.
    /// </summary>
    private static IEnumerable<(double Top, double Left, string Markdown)> ExtractVectorRegions(
        Page page,
        PdfDocument pdfiumDocument,
        int pageNumber,
        ImageEmitContext ctx)
    {
        // Areas are in square points, in PDF user space.
        var pageArea = page.Width * page.Height;
        var oversizeArea = VectorMaxClusterPageFraction * pageArea;

        var paintableBoxes = new List<PdfRectangle>();
        foreach (var path in page.Paths)
        {
            if (path is null) continue;
            if (!path.IsFilled && !path.IsStroked) continue;
            var box = path.GetBoundingRectangle();
            if (!box.HasValue) continue;
            var rect = box.Value;
            if (rect.Width <= 0 || rect.Height <= 0) continue;
            // Oversize paths are left out before merging, so a full-page frame cannot act as a
            // bridge that joins unrelated clusters.
            if (rect.Width * rect.Height >= oversizeArea) continue;
            paintableBoxes.Add(rect);
        }
        if (paintableBoxes.Count == 0) yield break;

        var merged = new List<PdfRectangle>(paintableBoxes);
        bool mergedAny;
        // Each pass merges at most one pair and restarts from the top, because a grown box can now
        // reach boxes already passed over. The loop stops when a full pass merges nothing. This
        // costs O(n³) in the worst case on path-heavy pages.
        do
        {
            mergedAny = false;
            for (var i = 0; i < merged.Count && !mergedAny; i++)
            {
                for (var j = i + 1; j < merged.Count; j++)
                {
                    if (!BoxesNear(merged[i], merged[j], VectorClusterMergeThresholdPt)) continue;
                    merged[i] = UnionBox(merged[i], merged[j]);
                    merged.RemoveAt(j);
                    mergedAny = true;
                    break;
                }
            }
        } while (mergedAny);

        // This is checked again after merging, since a union of small boxes can grow past the
        // page-fraction limit.
        merged.RemoveAll(c => c.Width * c.Height < VectorMinClusterAreaPt
                              || c.Width * c.Height > oversizeArea);
        if (merged.Count == 0) yield break;

        PdfRender pageRender;
        try
        {
            // pdfium page indices are zero-based, while PdfPig page numbers start at 1.
            using var pdfiumPage = pdfiumDocument.OpenPage(pageNumber - 1);
            // The whole page is rendered once and each cluster is cropped from it, rather than
            // rendering once per cluster.
            pageRender = pdfiumPage.Render(VectorRenderDpi);
        }
        catch
        {
            yield break;
        }

        // pdfium uses a y-down pixel space (origin top-left); PdfPig stores
        // PDF user space (y-up). Convert box.Bottom..Top to row range.
        var pageHeightPt = page.Height;
        var scale = VectorRenderDpi / 72.0;

        foreach (var box in merged)
        {
            var cropX = (int)Math.Floor(box.Left * scale);
            // This flips y: a box whose Top is 700pt on a 792pt page starts (792−700)×2.78 ≈ 255
            // pixel rows down.
            var cropY = (int)Math.Floor((pageHeightPt - box.Top) * scale);
            var cropW = (int)Math.Ceiling(box.Width * scale);
            var cropH = (int)Math.Ceiling(box.Height * scale);

            // The crop origin is clamped inside the bitmap and the size is trimmed to fit, so
            // CropBgra never reads past the pixel buffer. Crops of one pixel or less on either
            // axis are skipped.
            cropX = Math.Max(0, Math.Min(cropX, pageRender.Width - 1));
            cropY = Math.Max(0, Math.Min(cropY, pageRender.Height - 1));
            cropW = Math.Min(cropW, pageRender.Width - cropX);
            cropH = Math.Min(cropH, pageRender.Height - cropY);
            if (cropW <= 1 || cropH <= 1) continue;

            var pixels = CropBgra(pageRender, cropX, cropY, cropW, cropH);
            // Hashing the cropped pixels means identical renders, such as a repeated logo drawn as
            // vectors, share one file with each other and with any raster image of the same hash.
            var hash = ComputeSha1Hex(pixels);

            // Reuse an earlier write with identical content.
            var existingPath = ctx.TryGetExistingReference(hash);
            if (existingPath is not null)
            {
                yield return (box.Top, box.Left, $"![]({existingPath})\n\n");
                continue;
            }

            byte[] pngBytes;
            try
            {
                pngBytes = EncodeBgraAsPng(pixels, cropW, cropH);
            }
            catch
            {
                continue;
            }

            var written = ctx.WriteAndRegister(hash, pngBytes, ".png");
            if (written is null) continue;

            yield return (box.Top, box.Left, $"![]({written})\n\n");
        }
    }

    private static bool BoxesNear(PdfRectangle a, PdfRectangle b, double thresholdPt)
    {
        // Gap is negative when overlapping; only merge when both axes are within threshold.
        var horizontalGap = Math.Max(b.Left - a.Right, a.Left - b.Right);
        // Gap along each axis: negative when the boxes overlap, positive for the space between
        // them. The larger of the two gaps must be within the threshold. For example, boxes 10pt
        // apart side by side that overlap vertically have a gap of 10 and merge at the 15pt
        // threshold.
        var verticalGap = Math.Max(b.Bottom - a.Top, a.Bottom - b.Top);
        var maxGap = Math.Max(horizontalGap, verticalGap);
        return maxGap <= thresholdPt;
    }

    private static PdfRectangle UnionBox(PdfRectangle a, PdfRectangle b)
    {
        var left = Math.Min(a.Left, b.Left);
        var bottom = Math.Min(a.Bottom, b.Bottom);
        var right = Math.Max(a.Right, b.Right);
        var top = Math.Max(a.Top, b.Top);
        return new PdfRectangle(left, bottom, right, top);
    }

    /// <returns>BGRA byte buffer of size <c>width * height * 4</c>.</returns>
    private static byte[] CropBgra(PdfRender src, int x, int y, int width, int height)
    {
        var output = new byte[width * height * 4];
        var rowBytes = width * 4;
        for (var row = 0; row < height; row++)
        {
            // Stride can be wider than width×4 because of row padding, so each row is copied
            // separately using the source stride.
            var srcOffset = (y + row) * src.Stride + x * 4;
            var dstOffset = row * rowBytes;
            Buffer.BlockCopy(src.Pixels, srcOffset, output, dstOffset, rowBytes);
        }
        return output;
    }

    private static byte[] EncodeBgraAsPng(byte[] bgraPixels, int width, int height)
    {
        using var image = SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.Bgra32>(bgraPixels, width, height);
        using var output = new MemoryStream();
        image.SaveAsPng(output);
        return output.ToArray();
    }

    /// <summary>
    /// Content-sniff for raw JPEG bytes: checks for the leading
    /// 0xFF 0xD8 0xFF sequence.
    /// </summary>
    private static bool LooksLikeJpeg(byte[] bytes) =>
        bytes.Length >= 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF;

    private static string ComputeSha1Hex(byte[] bytes)
    {
        // SHA-1 is used here only as a content key for removing duplicates.
        var hash = System.Security.Cryptography.SHA1.HashData(bytes);
        return Convert.ToHexString(hash);
    }

    private static void AppendMetadataBlock(DocumentInformation info, StringBuilder builder)
    {
        var anyAppended = false;
        var block = new StringBuilder();

        if (!string.IsNullOrWhiteSpace(info.Author))
        {
            block.Append("- **Author:** ").AppendLine(EscapeInline(info.Author!.Trim()));
            anyAppended = true;
        }
        if (!string.IsNullOrWhiteSpace(info.Subject))
        {
            block.Append("- **Subject:** ").AppendLine(EscapeInline(info.Subject!.Trim()));
            anyAppended = true;
        }
        if (!string.IsNullOrWhiteSpace(info.Creator))
        {
            block.Append("- **Creator:** ").AppendLine(EscapeInline(info.Creator!.Trim()));
            anyAppended = true;
        }

        if (anyAppended)
        {
            // AppendLine after the block's own trailing newline leaves a blank line that ends the
            // list.
            builder.AppendLine(block.ToString());
        }
    }

    private static double ComputeBodyPointSize(UglyToad.PdfPig.PdfDocument document, CancellationToken ct)
    {
        // Most-common letter point size is the body text.
        var frequency = new Dictionary<int, int>();
        for (var pageIndex = 1; pageIndex <= document.NumberOfPages; pageIndex++)
        {
            ct.ThrowIfCancellationRequested();
            var page = document.GetPage(pageIndex);
            foreach (var letter in page.Letters)
            {
                if (letter.PointSize <= 0) continue;
                // Sizes are bucketed to 0.1pt, so 10.96 and 11.04 both count toward 11.0.
                var bucket = (int)Math.Round(letter.PointSize * 10);
                frequency.TryGetValue(bucket, out var count);
                frequency[bucket] = count + 1;
            }
        }

        // A document with no sized letters, such as a scanned one, falls back to 11pt.
        if (frequency.Count == 0) return 11.0;
        // When counts tie, the winner depends on dictionary enumeration order, not on the smaller
        // or larger size.
        return frequency.OrderByDescending(kv => kv.Value).First().Key / 10.0;
    }

    private static string EmitPageMarkdown(
        Page page,
        double bodyPointSize,
        ImageEmitContext? imageContext = null,
        PdfDocument? pdfiumDocument = null,
        int pageNumber = 0)
    {
        var letters = page.Letters;
        // With images enabled, a page with no text still runs so its images and vector figures are
        // emitted.
        if (letters.Count == 0 && imageContext is null) return string.Empty;

        // Map each linked letter to its hyperlink URI.
        var letterUris = BuildLinkMap(page);

        var words = NearestNeighbourWordExtractor.Instance.GetWords(letters).ToList();

        // Run table detection BEFORE paragraph segmentation so table cells
        // don't get pulled into neighbouring paragraphs.
        var tableRegions = DetectTables(page, words, letterUris);

        // Build a consumed-word set so the page's paragraph segmenter doesn't
        // re-emit words that already belong to a table.
        var consumedWords = new HashSet<Word>();
        foreach (var region in tableRegions)
        {
            foreach (var w in region.ConsumedWords) consumedWords.Add(w);
        }
        var remainingWords = consumedWords.Count == 0
            ? words
            : words.Where(w => !consumedWords.Contains(w)).ToList();

        // Docstrum runs only on words outside tables, so a table cell cannot join the paragraph
        // beside it.
        var blocks = DocstrumBoundingBoxes.Instance.GetBlocks(remainingWords);

        // Emit blocks AND tables, sorted by their topmost y in reverse
        // reading order (PDF y is bottom-origin: higher Top = closer to page top).
        var emittedParts = new List<(double yTop, double xLeft, string markdown)>();

        foreach (var block in blocks)
        {
            var inner = new StringBuilder();
            EmitBlock(block, bodyPointSize, letterUris, inner);
            emittedParts.Add((block.BoundingBox.Top, block.BoundingBox.Left, inner.ToString()));
        }

        foreach (var table in tableRegions)
        {
            emittedParts.Add((table.Bounds.Top, table.Bounds.Left, EmitTable(table, letterUris)));
        }

        var imageBlocksEmitted = 0;
        if (imageContext is not null)
        {
            foreach (var image in page.GetImages())
            {
                // This counts images found, not images written. A page whose images all fail to
                // extract still skips the vector fallback.
                imageBlocksEmitted++;
                var emitted = TryExtractImage(image, imageContext);
                if (emitted is null) continue;
                emittedParts.Add(emitted.Value);
            }
        }

        // Vector fallback: pages with no raster XObjects often carry equations
        // and technical diagrams as vector primitives. Run only when image
        // extraction is wired AND the page has no raster images, so cost stays bounded.
        if (imageContext is not null && pdfiumDocument is not null && imageBlocksEmitted == 0)
        {
            var vectorBlocks = ExtractVectorRegions(page, pdfiumDocument, pageNumber, imageContext);
            foreach (var vectorBlock in vectorBlocks)
            {
                emittedParts.Add(vectorBlock);
            }
        }

        // Reading-order interleave: highest y (page top) first; ties broken by x.
        emittedParts.Sort((a, b) =>
        {
            // Parts are ordered by descending Top, then by ascending Left. In a two-column layout,
            // blocks from both columns interleave by height rather than reading one column
            // through.
            var cmp = b.yTop.CompareTo(a.yTop);
            if (cmp != 0) return cmp;
            return a.xLeft.CompareTo(b.xLeft);
        });

        var pageBuilder = new StringBuilder();
        foreach (var emitted in emittedParts)
        {
            pageBuilder.Append(emitted.markdown);
        }

        return pageBuilder.ToString();
    }

    /// <summary>
    /// Reads hyperlinks from PdfPig's <c>Page.GetHyperlinks</c> and inverts
    /// them into a per-Letter URI map. Pages without links return an empty map.
    /// </summary>
    private static Dictionary<Letter, string> BuildLinkMap(Page page)
    {
        var map = new Dictionary<Letter, string>();

        IReadOnlyList<Hyperlink> hyperlinks;
        try
        {
            hyperlinks = page.GetHyperlinks();
        }
        catch
        {
            // Some PDFs carry malformed annotations that crash PdfPig. Treat
            // as "no links" rather than aborting the whole conversion.
            return map;
        }

        foreach (var link in hyperlinks)
        {
            if (string.IsNullOrWhiteSpace(link.Uri)) continue;
            foreach (var letter in link.Letters)
            {
                map[letter] = link.Uri!;
            }
        }

        return map;
    }

    private static void EmitBlock(
        TextBlock block,
        double bodyPointSize,
        IReadOnlyDictionary<Letter, string> letterUris,
        StringBuilder builder)
    {
        // The median is used instead of the mean so that a few large initials or superscripts do
        // not promote a whole paragraph.
        var medianSize = MedianPointSize(block);
        var headingLevel = ClassifyHeading(medianSize, bodyPointSize);

        if (headingLevel > 0)
        {
            // Heading lines are joined into one line because a Markdown heading cannot span lines.
            var text = string.Join(" ", block.TextLines.Select(l => EmitLineInline(l, letterUris)));
            text = text.Trim();
            if (text.Length == 0) return;

            builder.Append(new string('#', headingLevel)).Append(' ').AppendLine(text);
            builder.AppendLine();
            return;
        }

        var emitted = false;
        foreach (var line in block.TextLines)
        {
            var lineText = EmitLineInline(line, letterUris);
            if (string.IsNullOrWhiteSpace(lineText)) continue;

            // EmitLineInline already escapes each word's text, so the list-marker
            // detectors operate on safe, escaped strings.
            var listMarker = DetectListMarker(lineText);
            if (listMarker is not null)
            {
                // The list prefix is removed from text that is already escaped; the bullet
                // characters and the digit/letter prefixes contain no escaped characters.
                var content = StripListPrefix(lineText);
                builder.Append(listMarker).Append(' ').AppendLine(content);
            }
            else
            {
                builder.AppendLine(lineText);
            }
            emitted = true;
        }
        if (emitted) builder.AppendLine();
    }

    private static double MedianPointSize(TextBlock block)
    {
        var sizes = new List<double>();
        foreach (var line in block.TextLines)
        {
            foreach (var word in line.Words)
            {
                foreach (var letter in word.Letters)
                {
                    if (letter.PointSize > 0) sizes.Add(letter.PointSize);
                }
            }
        }
        if (sizes.Count == 0) return 0;
        sizes.Sort();
        // For an even count this takes the upper middle element, not an average.
        return sizes[sizes.Count / 2];
    }

    private static int ClassifyHeading(double medianSize, double bodyPointSize)
    {
        // A zero median (block with no sized letters) gives ratio 0 and so never counts as a
        // heading.
        if (bodyPointSize <= 0) return 0;
        var ratio = medianSize / bodyPointSize;
        if (ratio >= HeadingH1Ratio) return 1;
        if (ratio >= HeadingH2Ratio) return 2;
        if (ratio >= HeadingH3Ratio) return 3;
        return 0;
    }

    /// <summary>
    /// Walks words in reading order, grouping consecutive runs that share the same
    /// <see cref="Emphasis"/> detection result into a single wrapped span.
    /// </summary>
    private static string EmitLineInline(TextLine line, IReadOnlyDictionary<Letter, string> letterUris)
        => EmitWordsInline(line.Words, letterUris);

    private static string EmitWordsInline(IEnumerable<Word> words, IReadOnlyDictionary<Letter, string> letterUris)
    {
        // Emphasis wrappers and link wrappers compose orthogonally: the link
        // closes around the entire emphasized span so the rendered Markdown
        // reads `[**bold**](url)` rather than `**[bold](url)**`.
        var builder = new StringBuilder();
        var currentEmphasis = Emphasis.None;
        string? currentUri = null;
        var runBuffer = new StringBuilder();

        void FlushRun()
        {
            if (runBuffer.Length == 0) return;
            // Escaping happens here, once per run, after joining the words, so the emphasis and
            // link markup added afterward stays unescaped.
            var text = EscapeInline(runBuffer.ToString().TrimEnd());
            if (text.Length > 0)
            {
                var wrapped = WrapEmphasis(text, currentEmphasis);
                if (currentUri is not null)
                    wrapped = $"[{wrapped}]({currentUri})";
                builder.Append(wrapped);
            }
            runBuffer.Clear();
        }

        foreach (var word in words)
        {
            var wordEmphasis = DetectEmphasis(word);
            var wordUri = DetectLink(word, letterUris);
            if (wordEmphasis != currentEmphasis || wordUri != currentUri)
            {
                FlushRun();
                // A single space is placed between runs only when the builder does not already end
                // in one, because each flushed run is trimmed at its end.
                if (builder.Length > 0 && builder[^1] != ' ')
                    builder.Append(' ');
                currentEmphasis = wordEmphasis;
                currentUri = wordUri;
            }
            // A run holds the words that share both emphasis and link, so "**a b**" comes out as
            // one span, not "**a** **b**".
            if (runBuffer.Length > 0) runBuffer.Append(' ');
            runBuffer.Append(word.Text);
        }
        FlushRun();
        return builder.ToString().TrimEnd();
    }

    /// <summary>
    /// Returns the URI shared by more than half of the word's letters; null otherwise.
    /// Words straddling link boundaries are left untagged so the LLM doesn't see
    /// a fragmented anchor.
    /// </summary>
    private static string? DetectLink(Word word, IReadOnlyDictionary<Letter, string> letterUris)
    {
        // With no links on the page, the per-letter lookup is skipped entirely.
        if (letterUris.Count == 0) return null;

        var counts = new Dictionary<string, int>();
        var letterCount = 0;
        foreach (var letter in word.Letters)
        {
            letterCount++;
            if (letterUris.TryGetValue(letter, out var uri))
            {
                counts.TryGetValue(uri, out var current);
                counts[uri] = current + 1;
            }
        }
        if (letterCount == 0 || counts.Count == 0) return null;

        var topUri = counts.OrderByDescending(kv => kv.Value).First();
        // This needs a strict majority of all letters in the word. A 4-letter word with 2 linked
        // letters stays plain text.
        return topUri.Value * 2 > letterCount ? topUri.Key : null;
    }

    private static Emphasis DetectEmphasis(Word word)
    {
        var boldCount = 0;
        var italicCount = 0;
        var total = 0;
        foreach (var letter in word.Letters)
        {
            // Markers are matched as substrings of the font name, ignoring case. Any font whose
            // name contains "Black", for example, counts as bold.
            var font = letter.FontName ?? string.Empty;
            if (HasMarker(font, BoldMarkers)) boldCount++;
            if (HasMarker(font, ItalicMarkers)) italicCount++;
            total++;
        }
        if (total == 0) return Emphasis.None;

        var result = Emphasis.None;
        // A strict majority is required, so a word whose letters are split half bold and half
        // regular stays unemphasised.
        if (boldCount * 2 > total) result |= Emphasis.Bold;
        if (italicCount * 2 > total) result |= Emphasis.Italic;
        return result;
    }

    private static bool HasMarker(string fontName, string[] markers)
    {
        foreach (var marker in markers)
        {
            if (fontName.IndexOf(marker, StringComparison.OrdinalIgnoreCase) >= 0) return true;
        }
        return false;
    }

    private static string WrapEmphasis(string text, Emphasis emphasis)
    {
        if (emphasis == Emphasis.None) return text;
        var prefix = "";
        var suffix = "";
        if ((emphasis & Emphasis.Bold) != 0)
        {
            // Bold and italic together produce "***text***", with the bold markers outermost.
            prefix += "**";
            suffix = "**" + suffix;
        }
        if ((emphasis & Emphasis.Italic) != 0)
        {
            prefix += "*";
            suffix = "*" + suffix;
        }
        return prefix + text + suffix;
    }

    private static string? DetectListMarker(string lineText)
    {
        var trimmed = lineText.TrimStart();
        if (trimmed.Length == 0) return null;

        // Only the first character is checked, so a bullet glued to the text with no space still
        // counts.
        if (Array.IndexOf(BulletPrefixes, trimmed[0]) >= 0)
            return "-";

        return NumberedListPrefix.IsMatch(trimmed) ? "1." : null;
    }

    private static string StripListPrefix(string lineText)
    {
        var trimmed = lineText.TrimStart();
        if (trimmed.Length > 0 && Array.IndexOf(BulletPrefixes, trimmed[0]) >= 0)
            return trimmed[1..].TrimStart();

        var match = NumberedListPrefix.Match(trimmed);
        // The regex consumed the trailing whitespace, so the remaining text starts at the content.
        return match.Success ? trimmed[match.Length..] : trimmed;
    }

    private static string EscapeInline(string text) => MarkdownEscape.Replace(text, "\\$1");

    /// <summary>
    /// Emits a nested table of contents from the document's outline tree (PDF §12.3.3) before
    /// any page body. Skips entirely when the document has no outline.
    /// </summary>
    private static void AppendBookmarkToc(UglyToad.PdfPig.PdfDocument pdfDocument, StringBuilder builder)
    {
        // An outline whose every node has an empty title still prints the "Contents" heading with
        // no entries beneath it.
        if (!pdfDocument.TryGetBookmarks(out var bookmarks, false) || bookmarks is null || bookmarks.Roots.Count == 0)
            return;

        builder.AppendLine("## Contents");
        builder.AppendLine();
        AppendBookmarkNodes(bookmarks.Roots, indent: 0, builder);
        builder.AppendLine();
    }

    private static void AppendBookmarkNodes(IReadOnlyList<BookmarkNode> nodes, int indent, StringBuilder builder)
    {
        foreach (var node in nodes)
        {
            var title = (node.Title ?? string.Empty).Trim();
            if (title.Length > 0)
            {
                // Two spaces per level, the nesting Markdown lists expect.
                if (indent > 0) builder.Append(new string(' ', indent * 2));
                builder.Append("- ").AppendLine(EscapeInline(title));
            }

            if (node.Children.Count > 0)
                AppendBookmarkNodes(node.Children, indent + 1, builder);
        }
    }

    /// <summary>
    /// Detects table regions on a page and returns one entry per detected
    /// rectangle of ruled-line artwork that looks like a table.
    ///
    /// Strategy:
    /// <list type="number">
    /// <item>Walk all stroked paths on the page; collect axis-aligned
    /// horizontal and vertical line segments, and the four edges of drawn
    /// rectangles.</item>
    /// <item>Build a row-edge and column-edge set by snapping nearby lines
    /// within <see cref="TableLineSnapTolerance"/> and dedup'ing.</item>
    /// <item>Reject candidates with fewer than <see cref="TableMinRowEdges"/>
    /// rows or <see cref="TableMinColumnEdges"/> columns, or with overall
    /// bounds below the minimum width/height thresholds.</item>
    /// <item>For each word in the page, look up which cell its center falls
    /// into and add it to that cell's accumulator (preserving word order).</item>
    /// <item>Bundle the word-to-cell mapping plus row/column edges into a
    /// <see cref="DetectedTable"/> and emit as markdown when the page is
    /// serialised.</item>
    /// </list>
    ///
    /// PdfPig coordinates are PDF-style: x increases left-to-right, y
    /// increases bottom-to-top. "Row 0" is the BOTTOM-most row during
    /// detection; the cell matrix is reversed so the output table reads top-down.
    /// </summary>
    private static List<DetectedTable> DetectTables(
        Page page,
        List<Word> words,
        IReadOnlyDictionary<Letter, string> letterUris)
    {
        var tables = new List<DetectedTable>();
        // Pages without words skip path walking entirely, so a ruled grid with no text is never a
        // table.
        if (words.Count == 0) return tables;

        // Collect horizontal and vertical ruling lines.
        var horizontalLines = new List<(double Y, double MinX, double MaxX)>();
        var verticalLines = new List<(double X, double MinY, double MaxY)>();

        try
        {
            CollectRulingLines(page, horizontalLines, verticalLines);
        }
        catch
        {
            // If the path-walk throws on a malformed page, fall back to no
            // tables rather than fail the whole page.
            return tables;
        }

        // This is an early check on raw counts before snapping; snapping can only lower the
        // counts, so the check is repeated after it.
        if (horizontalLines.Count < TableMinRowEdges || verticalLines.Count < TableMinColumnEdges)
            return tables;

        // Snap and dedup horizontal lines to build the row-edge set. Two
        // horizontal lines whose y values differ by ≤ snap tolerance collapse
        // into one row edge.
        var rowEdges = SnapAndDedup(horizontalLines.Select(l => l.Y));
        // All lines on the page go into one edge set, so at most one table per page is detected.
        // Separate ruled boxes become a single grid spanning them.
        var colEdges = SnapAndDedup(verticalLines.Select(l => l.X));

        if (rowEdges.Count < TableMinRowEdges || colEdges.Count < TableMinColumnEdges)
            return tables;

        // Bounds = outermost lines.
        var bounds = new PdfRectangle(colEdges[0], rowEdges[0], colEdges[^1], rowEdges[^1]);
        var width = bounds.Right - bounds.Left;
        var height = bounds.Top - bounds.Bottom;
        if (width < TableMinWidthPoints || height < TableMinHeightPoints) return tables;

        var detected = BuildCellMatrix(bounds, rowEdges, colEdges, words);
        if (detected.CellRows.Count == 0 || detected.CellRows[0].Count == 0)
            return tables;

        tables.Add(detected);
        return tables;
    }

    private static void CollectRulingLines(
        Page page,
        List<(double Y, double MinX, double MaxX)> hLines,
        List<(double X, double MinY, double MaxY)> vLines)
    {
        foreach (var path in page.Paths)
        {
            // Only consider stroked paths — fills are usually decorative and
            // would generate too many false positives in the cell grid.
            if (!path.IsStroked) continue;

            foreach (var subPath in path)
            {
                if (subPath.IsDrawnAsRectangle)
                {
                    var rect = subPath.GetDrawnRectangle();
                    if (rect is null) continue;
                    var r = rect.Value;
                    // A stroked rectangle adds all four of its sides, so a grid drawn as cell
                    // rectangles yields the same edges as one drawn with lines.
                    hLines.Add((r.Top, r.Left, r.Right));
                    hLines.Add((r.Bottom, r.Left, r.Right));
                    vLines.Add((r.Left, r.Bottom, r.Top));
                    vLines.Add((r.Right, r.Bottom, r.Top));
                    continue;
                }

                // Walk line-to-line commands; classify as axis-aligned H/V.
                foreach (var command in subPath.Commands)
                {
                    if (command is not PdfSubpath.Line line) continue;
                    var dy = Math.Abs(line.From.Y - line.To.Y);
                    var dx = Math.Abs(line.From.X - line.To.X);
                    // Segments within 0.5pt of axis-aligned count as rules. Diagonals and
                    // near-zero-length segments are ignored.
                    if (dy < 0.5 && dx > 0.5)
                    {
                        // True horizontal.
                        var y = (line.From.Y + line.To.Y) / 2.0;
                        var minX = Math.Min(line.From.X, line.To.X);
                        var maxX = Math.Max(line.From.X, line.To.X);
                        hLines.Add((y, minX, maxX));
                    }
                    else if (dx < 0.5 && dy > 0.5)
                    {
                        // True vertical.
                        var x = (line.From.X + line.To.X) / 2.0;
                        var minY = Math.Min(line.From.Y, line.To.Y);
                        var maxY = Math.Max(line.From.Y, line.To.Y);
                        vLines.Add((x, minY, maxY));
                    }
                }
            }
        }
    }

    private static List<double> SnapAndDedup(IEnumerable<double> values)
    {
        var sorted = values.OrderBy(v => v).ToList();
        var snapped = new List<double>();
        foreach (var v in sorted)
        {
            // Each value is compared with the last kept edge, not the first of its group, so a
            // steady run of values 1pt apart chains into a single edge.
            if (snapped.Count == 0 || Math.Abs(v - snapped[^1]) > TableLineSnapTolerance)
                snapped.Add(v);
        }
        return snapped;
    }

    private static DetectedTable BuildCellMatrix(
        PdfRectangle bounds,
        List<double> rowYs,
        List<double> colXs,
        List<Word> words)
    {
        // rowYs is sorted ascending and has at least 2 entries (top + bottom
        // of the table); colXs has at least 2 entries (left + right).
        var rowCount = rowYs.Count - 1;
        var colCount = colXs.Count - 1;

        // Per-cell accumulator: list of words indexed [rowIdx][colIdx].
        var cells = new List<List<List<Word>>>(rowCount);
        for (int r = 0; r < rowCount; r++)
        {
            var row = new List<List<Word>>(colCount);
            for (int c = 0; c < colCount; c++)
                row.Add(new List<Word>());
            cells.Add(row);
        }

        var consumed = new List<Word>();

        foreach (var word in words)
        {
            var box = word.BoundingBox;
            var cx = (box.Left + box.Right) / 2.0;
            var cy = (box.Top + box.Bottom) / 2.0;

            // Words are assigned by their centre point, so a word that overlaps a rule goes to the
            // cell holding most of it.
            if (cx < bounds.Left || cx > bounds.Right || cy < bounds.Bottom || cy > bounds.Top)
                continue;

            // Find column index: which colXs interval contains cx?
            int colIdx = -1;
            for (int c = 0; c < colCount; c++)
            {
                // Bounds are inclusive, so a centre lying exactly on an interior edge goes to the
                // lower-index interval.
                if (cx >= colXs[c] && cx <= colXs[c + 1])
                {
                    colIdx = c;
                    break;
                }
            }

            // Find row index: which rowYs interval contains cy? rowYs ascending,
            // but PDF y is bottom-up, so rowY intervals are bottom-to-top.
            int rowIdx = -1;
            for (int r = 0; r < rowCount; r++)
            {
                if (cy >= rowYs[r] && cy <= rowYs[r + 1])
                {
                    rowIdx = r;
                    break;
                }
            }

            // Words inside the bounds but outside every interval are not consumed, so they still
            // reach paragraph segmentation.
            if (rowIdx < 0 || colIdx < 0) continue;

            cells[rowIdx][colIdx].Add(word);
            consumed.Add(word);
        }

        // Reverse rows so row 0 of the markdown table is the TOP row (PDF
        // y-up otherwise puts it at the bottom — counter-intuitive for the
        // LLM consuming the markdown).
        var topDownCells = new List<List<List<Word>>>(rowCount);
        for (int r = rowCount - 1; r >= 0; r--)
            topDownCells.Add(cells[r]);

        return new DetectedTable
        {
            Bounds = bounds,
            RowEdgesAscending = rowYs,
            ColumnEdgesAscending = colXs,
            CellRows = topDownCells,
            ConsumedWords = consumed,
        };
    }

    private static string EmitTable(DetectedTable table, IReadOnlyDictionary<Letter, string> letterUris)
    {
        // A single-row grid gives empty output, but its words were still marked consumed, so that
        // text is lost.
        if (table.CellRows.Count < 2) return string.Empty;

        // Use row 0 of the rendered table as the header row. PDFs rarely
        // identify which row is a header, so the first row is treated as the header.
        var colCount = table.CellRows[0].Count;
        var builder = new StringBuilder();
        builder.AppendLine();

        // Header row.
        EmitTableRow(builder, table.CellRows[0], letterUris);

        // Separator row.
        builder.Append('|');
        // The separator needs one cell per column; every row has the same count because
        // BuildCellMatrix fills each row to colCount.
        for (int c = 0; c < colCount; c++) builder.Append(" --- |");
        builder.AppendLine();

        // Body rows.
        for (int r = 1; r < table.CellRows.Count; r++)
        {
            EmitTableRow(builder, table.CellRows[r], letterUris);
        }

        builder.AppendLine();
        return builder.ToString();
    }

    private static void EmitTableRow(StringBuilder builder, List<List<Word>> cells, IReadOnlyDictionary<Letter, string> letterUris)
    {
        builder.Append('|');
        foreach (var cell in cells)
        {
            var rendered = EmitWordsInline(cell, letterUris);
            // Escape pipe characters that would otherwise break the markdown
            // table layout. Other inline content (links, bold, italic) is
            // already escaped by EmitWordsInline.
            rendered = rendered.Replace("|", "\\|");
            // Strip any newlines inside a cell.
            rendered = rendered.Replace("\r", "").Replace("\n", " ");
            // Collapse runs of whitespace introduced by per-cell word joins.
            rendered = Regex.Replace(rendered, @"\s+", " ").Trim();
            builder.Append(' ').Append(rendered).Append(" |");
        }
        builder.AppendLine();
    }

    /// <summary>Tracks exported image files and deduplicates them by content hash.</summary>
    private sealed class ImageEmitContext
    {
        private readonly MarkdownImageOptions _options;
        private readonly Dictionary<string, string> _hashToFilename = new();
        private bool _directoryEnsured;
        private int _sequenceNumber;

        public ImageEmitContext(MarkdownImageOptions options)
        {
            // One context lives for one conversion. File numbering and the dedup map are not
            // shared across documents.
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public int WrittenCount { get; private set; }

        public MarkdownImageOptions Options => _options;

        public string? TryGetExistingReference(string hashHex)
            => _hashToFilename.TryGetValue(hashHex, out var reference) ? reference : null;

        /// <summary>
        /// Writes <paramref name="bytes"/> to the output directory and returns the
        /// Markdown reference path, or null when the write fails.
        /// </summary>
        public string? WriteAndRegister(string hashHex, byte[] bytes, string extension)
        {
            try
            {
                if (!_directoryEnsured)
                {
                    // Directory creation is tried on each write until it succeeds, so a failed
                    // attempt is retried on the next image.
                    Directory.CreateDirectory(_options.OutputDirectory);
                    _directoryEnsured = true;
                }
            }
            catch
            {
                return null;
            }

            _sequenceNumber++;
            // Names are sequential per conversion: img-001, img-002 and so on; D3 widens past 999
            // instead of wrapping. Existing files with the same name are overwritten.
            var fileName = $"img-{_sequenceNumber:D3}{extension}";
            var fullPath = Path.Combine(_options.OutputDirectory, fileName);
            try
            {
                File.WriteAllBytes(fullPath, bytes);
            }
            catch
            {
                // The sequence number is rolled back so a failed write leaves no gap in the
                // numbering.
                _sequenceNumber--;
                return null;
            }

            // The prefix always ends with exactly one forward slash, whatever separator it came
            // with.
            var reference = _options.ReferencePrefix.TrimEnd('/', '\\') + "/" + fileName;
            _hashToFilename[hashHex] = reference;
            WrittenCount++;
            return reference;
        }
    }

    /// <summary>Snapshot of a detected table on a single page.</summary>
    private sealed class DetectedTable
    {
        /// <summary>Outermost bounds of the detected ruling grid.</summary>
        public required PdfRectangle Bounds { get; init; }

        /// <summary>Sorted-ascending PDF y values of row-edge lines (top + interior + bottom).</summary>
        public IReadOnlyList<double> RowEdgesAscending { get; init; } = Array.Empty<double>();

        /// <summary>Sorted-ascending PDF x values of column-edge lines (left + interior + right).</summary>
        public IReadOnlyList<double> ColumnEdgesAscending { get; init; } = Array.Empty<double>();

        /// <summary>
        /// Per-cell word accumulator, indexed <c>[row, column]</c>.
        /// <para>
        /// PDF y is bottom-origin (higher y = closer to page top), but
        /// markdown is top-down. <see cref="BuildCellMatrix"/> reverses the
        /// row order at the end of detection so <c>CellRows[0]</c> is the
        /// topmost markdown row.
        /// </para>
        /// </summary>
        public List<List<List<Word>>> CellRows { get; init; } = new();

        /// <summary>Words claimed by this table — excluded from paragraph segmentation.</summary>
        public IReadOnlyList<Word> ConsumedWords { get; init; } = Array.Empty<Word>();
    }
}
