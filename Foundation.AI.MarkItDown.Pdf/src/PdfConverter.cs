/*
 * Converts a PDF stream into Markdown with PdfPig. ConvertAsync writes the metadata title, an
 * author/subject/creator list and a bookmark contents list. It then measures the most common
 * letter size across all pages before rendering each page, because heading detection compares
 * every block against that size. Per page, words are extracted, at most one ruled table is cut out
 * of them, and the remaining words are grouped into blocks. Tables and blocks are then sorted by
 * position and rendered as headings, lines, list items and table rows, with emphasis and links
 * taken from font names and hyperlink letters.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.DocumentLayoutAnalysis;
using UglyToad.PdfPig.DocumentLayoutAnalysis.PageSegmenter;
using UglyToad.PdfPig.DocumentLayoutAnalysis.WordExtractor;
using UglyToad.PdfPig.Graphics;
using UglyToad.PdfPig.Outline;

namespace Foundation.AI.MarkItDown.Pdf;

/// <summary>
/// PDF-to-Markdown converter using PdfPig.
/// Emits <c># Title</c> from metadata, <c>### Page N</c> per page when multiple pages,
/// paragraphs, ATX headings detected from font size, <c>-</c>/<c>1.</c> list items,
/// emphasis, links, and tables detected from ruling lines.
/// </summary>
public sealed class PdfConverter : IDocumentConverter
{
    // Heading detection: ratio of a block's median letter point size to the document's
    // modal body font size. Thresholds are tuned so a typical 11 pt body emits H1 at >= 20 pt,
    // H2 at >= 16 pt, and H3 at >= 13 pt. Below 13 pt it stays a paragraph.
    private const double HeadingH1Ratio = 1.8;
    private const double HeadingH2Ratio = 1.4;
    private const double HeadingH3Ratio = 1.2;

    /// <summary>
    /// Each entry is matched in HasMarker as a case-insensitive substring of a letter's font name,
    /// so any font name containing "bold" anywhere counts as bold.
    /// </summary>
    private static readonly string[] BoldMarkers = { "Bold", "Black", "Heavy", "Semibold", "Demibold" };
    private static readonly string[] ItalicMarkers = { "Italic", "Oblique" };
    /// <summary>
    /// Only the first non-space character of a rendered line is compared with these, and any match
    /// yields the Markdown marker "-".
    /// </summary>
    private static readonly char[] BulletPrefixes = { '•', '‣', '▪', '◦', '·', '●', '○' };
    /// <summary>
    /// Accepts one to three digits, a single letter, or up to five roman-numeral letters, followed
    /// by "." or ")" and whitespace. For example "12) Total", "b. Next" and "iv. Scope" all match,
    /// and so does a line such as "A. Smith".
    /// </summary>
    private static readonly Regex NumberedListPrefix = new(@"^\s*(\d{1,3}|[a-zA-Z]|[ivxlcdmIVXLCDM]{1,5})[.)]\s+", RegexOptions.Compiled);
    /// <summary>
    /// Matches backslash, asterisk, underscore, backtick, square brackets and angle brackets;
    /// EscapeInline puts a backslash before each one. Pipes are not in this set and are escaped
    /// separately in EmitTableRow.
    /// </summary>
    private static readonly Regex MarkdownEscape = new(@"([\\\*_`\[\]<>])", RegexOptions.Compiled);

    public string Name => "PDF";
    public int Priority => 0;

    /// <summary>
    /// Decides only from the extension or MIME type hints and never reads the stream, so a PDF that
    /// arrives with neither hint is rejected.
    /// </summary>
    public bool Accepts(Stream stream, StreamInfo streamInfo)
    {
        if (string.Equals(streamInfo.Extension, ".pdf", StringComparison.OrdinalIgnoreCase)) return true;
        if (string.Equals(streamInfo.MimeType, "application/pdf", StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }

    /// <summary>
    /// Runs synchronously and returns an already completed task. The token is checked once per page
    /// in both the size pass and the emission pass.
    /// </summary>
    public Task<ConversionResult> ConvertAsync(Stream stream, StreamInfo streamInfo, CancellationToken ct = default)
    {
        var sb = new StringBuilder();
        string? docTitle = null;
        using (var document = PdfDocument.Open(stream))
        {
            if (!string.IsNullOrWhiteSpace(document.Information.Title))
            {
                // The trimmed, unescaped title is what ConversionResult receives; only the heading
                // line uses the escaped form.
                docTitle = document.Information.Title!.Trim();
                sb.Append("# ").AppendLine(EscapeInline(docTitle));
                sb.AppendLine();
            }

            // Output order is fixed: title heading, metadata list, contents list, then page text.
            AppendMetadataBlock(document.Information, sb);
            AppendBookmarkToc(document, sb);

            // First pass: compute the document's modal letter size so headings have a
            // body-size reference. Pages with no letters don't contribute.
            var bodyPointSize = ComputeBodyPointSize(document, ct);

            var pageCount = document.NumberOfPages;
            for (var p = 1; p <= pageCount; p++)
            {
                ct.ThrowIfCancellationRequested();

                var page = document.GetPage(p);
                var pageMarkdown = EmitPageMarkdown(page, bodyPointSize);
                // Pages with no letters, or whose rendering is only whitespace, are skipped
                // together with their separator. Numbering still uses the real page index, so a
                // blank page 2 yields "Page 1" followed by "Page 3".
                if (string.IsNullOrWhiteSpace(pageMarkdown)) continue;

                // Single-page documents get no separators. Otherwise "---" is written before every
                // emitted page, including the first one.
                if (pageCount > 1)
                {
                    sb.AppendLine("---");
                    sb.Append("### Page ").Append(p.ToString(CultureInfo.InvariantCulture)).AppendLine();
                    sb.AppendLine();
                }

                // Trimming first and then appending one empty line leaves exactly one blank line
                // between pages.
                sb.AppendLine(pageMarkdown.TrimEnd());
                sb.AppendLine();
            }
        }

        return Task.FromResult(new ConversionResult(sb.ToString(), docTitle));
    }

    /// <summary>
    /// Writes Author, Subject and Creator, in that order, as bold-labelled bullets and skips blank
    /// fields. If all three are blank, nothing is written. The block already ends in a newline, so
    /// AppendLine adds the blank line after the list.
    /// </summary>
    private static void AppendMetadataBlock(DocumentInformation info, StringBuilder builder)
    {
        var hasAny = false;
        var block = new StringBuilder();
        if (!string.IsNullOrWhiteSpace(info.Author))
        {
            block.Append("- **Author:** ").AppendLine(EscapeInline(info.Author.Trim()));
            hasAny = true;
        }
        if (!string.IsNullOrWhiteSpace(info.Subject))
        {
            block.Append("- **Subject:** ").AppendLine(EscapeInline(info.Subject.Trim()));
            hasAny = true;
        }
        if (!string.IsNullOrWhiteSpace(info.Creator))
        {
            block.Append("- **Creator:** ").AppendLine(EscapeInline(info.Creator.Trim()));
            hasAny = true;
        }
        if (hasAny)
        {
            builder.AppendLine(block.ToString());
        }
    }

    /// <summary>
    /// Builds a histogram of letter sizes in tenths of a point and returns the bucket with the most
    /// letters. For example, 10.96 and 11.04 both round to bucket 110, which gives 11.0. GetPage is
    /// called for every page here and again in ConvertAsync's loop.
    /// </summary>
    private static double ComputeBodyPointSize(PdfDocument document, CancellationToken ct)
    {
        var sizeCounts = new Dictionary<int, int>();
        for (var p = 1; p <= document.NumberOfPages; p++)
        {
            ct.ThrowIfCancellationRequested();
            foreach (var letter in document.GetPage(p).Letters)
            {
                if (letter.PointSize <= 0) continue;
                // Bucket to 0.1 pt resolution so PDFs that mix 10.9 and 11.1 still collapse.
                var bucket = (int)Math.Round(letter.PointSize * 10);
                sizeCounts.TryGetValue(bucket, out var existing);
                sizeCounts[bucket] = existing + 1;
            }
        }

        // With no positively sized letters, 11.0 is used, which is the body size the heading
        // ratios are described against.
        if (sizeCounts.Count == 0) return 11.0;
        return sizeCounts.OrderByDescending(kv => kv.Value).First().Key / 10.0;
    }

    /// <summary>
    /// Produces one page's Markdown. Words come from the nearest-neighbour extractor, table words
    /// are removed, the rest are grouped into Docstrum blocks, and blocks and tables are then
    /// merged into a single position-sorted sequence.
    /// </summary>
    private static string EmitPageMarkdown(Page page, double bodyPointSize)
    {
        var letters = page.Letters;
        if (letters.Count == 0) return string.Empty;

        // Build a Letter -> Uri map once per page so word-level emission can detect
        // links without a quadratic containment scan. A word is wrapped in a markdown
        // link only if a clear majority of its letters share the same link URI.
        var letterUris = BuildLinkMap(page);

        var words = NearestNeighbourWordExtractor.Instance.GetWords(letters).ToList();

        // Detect tables first. Words consumed by a table cell are excluded from the free-text
        // pass below so blocks don't double-emit (one fragment per row would be wrong; the
        // whole table is one structured Markdown block).
        var tables = DetectTables(page, words, letterUris);

        var consumedWords = new HashSet<Word>();
        foreach (var table in tables)
        {
            foreach (var word in table.ConsumedWords)
            {
                consumedWords.Add(word);
            }
        }

        // When no table claimed any words, the original list is reused without filtering.
        var freeWords = consumedWords.Count == 0
            ? words
            : words.Where(w => !consumedWords.Contains(w)).ToList();

        // Each returned block carries TextLines, and EmitBlock renders those one line at a time.
        var blocks = DocstrumBoundingBoxes.Instance.GetBlocks(freeWords);

        // Sort top-down, left-to-right so the markdown reads in roughly document order.
        // PdfPig's block ordering is XY-cut-ish but doesn't always satisfy a strict
        // top-to-bottom contract for two-column layouts.
        var entries = new List<(double Top, double Left, string Markdown)>();
        foreach (var block in blocks)
        {
            var blockText = new StringBuilder();
            EmitBlock(block, bodyPointSize, letterUris, blockText);
            entries.Add((Top: block.BoundingBox.Top, Left: block.BoundingBox.Left, Markdown: blockText.ToString()));
        }
        foreach (var table in tables)
        {
            // Tables join the same entry list as text blocks, so a table appears between the
            // blocks above and below its outer ruling box.
            entries.Add((Top: table.Bounds.Top, Left: table.Bounds.Left, Markdown: EmitTable(table, letterUris)));
        }

        // Entries are ordered by descending top and then ascending left. For example, an entry at
        // top 700, left 300 comes before one at top 650, left 50.
        entries.Sort((a, b) =>
        {
            var dv = b.Top.CompareTo(a.Top); // PDF coords: top > bottom
            if (dv != 0) return dv;
            return a.Left.CompareTo(b.Left);
        });

        var output = new StringBuilder();
        foreach (var entry in entries)
        {
            // Every non-empty entry already ends with its own blank line, so entries are
            // concatenated with no separator.
            output.Append(entry.Markdown);
        }
        return output.ToString();
    }

    /// <summary>
    /// Renders one text block either as a single heading or as a run of paragraph and list lines,
    /// chosen by comparing the block's median letter size with the document's body size.
    /// </summary>
    private static void EmitBlock(TextBlock block, double bodyPointSize, IReadOnlyDictionary<Letter, string> letterUris, StringBuilder builder)
    {
        // With an 11 pt body, a block whose median is 16 pt has a ratio of about 1.45, which makes
        // it an H2.
        var blockFontSize = MedianPointSize(block);
        var headingLevel = ClassifyHeading(blockFontSize, bodyPointSize);

        if (headingLevel > 0)
        {
            // All lines of a heading block are joined with spaces, so a heading that wraps over
            // two lines still becomes one Markdown heading.
            var text = string.Join(" ", block.TextLines.Select(l => EmitLineInline(l, letterUris))).Trim();
            if (text.Length == 0) return;
            builder.Append(new string('#', headingLevel)).Append(' ').AppendLine(text);
            builder.AppendLine();
            return;
        }

        // Paragraph or list. Each text line of the block is emitted on its own line;
        // a line that starts with a list marker becomes its own list item. A blank
        // line closes the block.
        var stripTrailingNewline = false;
        foreach (var line in block.TextLines)
        {
            var lineText = EmitLineInline(line, letterUris);
            if (string.IsNullOrWhiteSpace(lineText)) continue;

            // Detection runs on the rendered inline Markdown. A line that starts with an emphasis
            // or link marker such as "**" or "[" is therefore not treated as a list item.
            var listPrefix = DetectListMarker(lineText);
            if (listPrefix is not null)
            {
                var itemText = StripListPrefix(lineText);
                // There is no nesting: each marked line becomes a flat "-" or "1." item, and
                // unmarked lines in the same block stay plain lines.
                builder.Append(listPrefix).Append(' ').AppendLine(itemText);
            }
            else
            {
                builder.AppendLine(lineText);
            }
            // The flag is set only after a line is actually written, so a block made only of empty
            // lines adds no blank line.
            stripTrailingNewline = true;
        }

        if (stripTrailingNewline) builder.AppendLine();
    }

    /// <summary>
    /// Collects every positive letter size in the block and returns the upper median. For example,
    /// sizes 10, 11, 12 and 13 give index 2, which is 12. With no sized letters it returns 0, which
    /// ClassifyHeading turns into a paragraph.
    /// </summary>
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
        return sizes[sizes.Count / 2];
    }

    /// <summary>
    /// Maps the size ratio to a heading level, where 0 means not a heading. With an 11 pt body, 20
    /// pt gives 1.82 (H1), 16 pt gives 1.45 (H2) and 14 pt gives 1.27 (H3). A zero or negative body
    /// size returns 0 before the division.
    /// </summary>
    private static int ClassifyHeading(double medianSize, double bodyPointSize)
    {
        if (bodyPointSize <= 0) return 0;
        var ratio = medianSize / bodyPointSize;
        if (ratio >= HeadingH1Ratio) return 1;
        if (ratio >= HeadingH2Ratio) return 2;
        if (ratio >= HeadingH3Ratio) return 3;
        return 0;
    }

    private static string EmitLineInline(TextLine line, IReadOnlyDictionary<Letter, string> letterUris)
        => EmitWordsInline(line.Words, letterUris);

    /// <summary>
    /// Walks a sequence of <see cref="Word"/> values in the given order,
    /// wrapping maximal runs that share emphasis and link state with the
    /// appropriate markdown markers. No block/heading/list logic — caller
    /// is responsible for prefixing the right markdown structure.
    /// </summary>
    private static string EmitWordsInline(IEnumerable<Word> words, IReadOnlyDictionary<Letter, string> letterUris)
    {
        var builder = new StringBuilder();
        var currentEmphasis = Emphasis.None;
        string? currentUri = null;
        var runBuffer = new StringBuilder();

        // Emits the buffered words as one run: escaped first, then wrapped in emphasis, then
        // wrapped as a link, giving for example "[**text**](uri)".
        void FlushRun()
        {
            if (runBuffer.Length == 0) return;
            var escaped = EscapeInline(runBuffer.ToString().TrimEnd());
            if (escaped.Length > 0)
            {
                var wrapped = WrapEmphasis(escaped, currentEmphasis);
                if (currentUri is not null)
                {
                    wrapped = $"[{wrapped}]({currentUri})";
                }
                builder.Append(wrapped);
            }
            runBuffer.Clear();
        }

        foreach (var word in words)
        {
            var emphasis = DetectEmphasis(word);
            var uri = DetectLink(word, letterUris);

            // A new run starts whenever emphasis or link target changes. For the words "see",
            // "docs" (bold and linked) and "now", the result is "see [**docs**](uri) now".
            if (emphasis != currentEmphasis || uri != currentUri)
            {
                FlushRun();
                // Ensure adjacent runs are separated by a space.
                if (builder.Length > 0 && builder[builder.Length - 1] != ' ')
                {
                    builder.Append(' ');
                }
                currentEmphasis = emphasis;
                currentUri = uri;
            }

            // Words inside a run are joined by single spaces whatever their original spacing on
            // the page.
            if (runBuffer.Length > 0) runBuffer.Append(' ');
            runBuffer.Append(word.Text);
        }

        FlushRun();
        return builder.ToString().TrimEnd();
    }

    /// <summary>
    /// The flags combine, so a word that is both bold and italic is rendered as "***text***" by
    /// WrapEmphasis.
    /// </summary>
    [Flags]
    private enum Emphasis
    {
        None = 0,
        Bold = 1 << 0,
        Italic = 1 << 1,
    }

    /// <summary>
    /// A flag is set only when more than half of the word's letters carry it. For a five-letter
    /// word, three bold letters give 6 &gt; 5 and the word is bold, while two give 4 &gt; 5, which
    /// fails. A null font name is treated as empty and matches nothing.
    /// </summary>
    private static Emphasis DetectEmphasis(Word word)
    {
        var boldCount = 0;
        var italicCount = 0;
        var total = 0;
        foreach (var letter in word.Letters)
        {
            var font = letter.FontName ?? string.Empty;
            if (HasMarker(font, BoldMarkers)) boldCount++;
            if (HasMarker(font, ItalicMarkers)) italicCount++;
            total++;
        }
        if (total == 0) return Emphasis.None;

        var result = Emphasis.None;
        if (boldCount * 2 > total) result |= Emphasis.Bold;
        if (italicCount * 2 > total) result |= Emphasis.Italic;
        return result;
    }

    private static bool HasMarker(string fontName, string[] markers)
    {
        foreach (var m in markers)
        {
            if (fontName.IndexOf(m, StringComparison.OrdinalIgnoreCase) >= 0) return true;
        }
        return false;
    }

    /// <summary>
    /// Bold markers are opened first and closed last, so the italic marker nests inside the bold
    /// one.
    /// </summary>
    private static string WrapEmphasis(string text, Emphasis emphasis)
    {
        if (emphasis == Emphasis.None) return text;
        var open = string.Empty;
        var close = string.Empty;
        if ((emphasis & Emphasis.Bold) != 0)
        {
            open += "**";
            close = "**" + close;
        }
        if ((emphasis & Emphasis.Italic) != 0)
        {
            open += "*";
            close = "*" + close;
        }
        return open + text + close;
    }

    /// <summary>
    /// Returns the Markdown marker to use: "-" for a bullet glyph, "1." for any numbered or
    /// lettered prefix, or null for a plain line. Every numbered item is written as "1." whatever
    /// its original number.
    /// </summary>
    private static string? DetectListMarker(string lineText)
    {
        var trimmed = lineText.TrimStart();
        if (trimmed.Length == 0) return null;
        if (Array.IndexOf(BulletPrefixes, trimmed[0]) >= 0) return "-";
        return NumberedListPrefix.IsMatch(trimmed) ? "1." : null;
    }

    /// <summary>
    /// Removes the same prefix that DetectListMarker matched. A bullet loses its glyph and any
    /// following whitespace, and "3) Item" becomes "Item"; a line with no prefix is returned
    /// left-trimmed.
    /// </summary>
    private static string StripListPrefix(string lineText)
    {
        var trimmed = lineText.TrimStart();
        if (trimmed.Length > 0 && Array.IndexOf(BulletPrefixes, trimmed[0]) >= 0)
        {
            return trimmed.Substring(1).TrimStart();
        }
        var match = NumberedListPrefix.Match(trimmed);
        return match.Success ? trimmed.Substring(match.Length) : trimmed;
    }

    /// <summary>
    /// For example, "a_b*c" becomes "a\_b\*c", so the source characters are not read as Markdown
    /// emphasis.
    /// </summary>
    private static string EscapeInline(string text)
        => MarkdownEscape.Replace(text, @"\$1");

    /// <summary>
    /// Maps every letter inside a hyperlink with a non-blank URI to that URI. If several hyperlinks
    /// share a letter, the one enumerated last wins.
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
            // Any exception while reading hyperlinks is swallowed, and the page is rendered
            // without links.
            return map;
        }

        foreach (var hyperlink in hyperlinks)
        {
            if (string.IsNullOrWhiteSpace(hyperlink.Uri)) continue;
            foreach (var letter in hyperlink.Letters)
            {
                map[letter] = hyperlink.Uri!;
            }
        }
        return map;
    }

    /// <summary>
    /// Returns the URI holding a strict majority of the word's letters, or null. For a six-letter
    /// word, four letters in one link give 8 &gt; 6 and the word is linked, while three give 6 &gt;
    /// 6, which fails.
    /// </summary>
    private static string? DetectLink(Word word, IReadOnlyDictionary<Letter, string> letterUris)
    {
        // Pages without links skip the per-letter counting entirely.
        if (letterUris.Count == 0) return null;
        var counts = new Dictionary<string, int>();
        var totalLetters = 0;
        foreach (var letter in word.Letters)
        {
            totalLetters++;
            if (letterUris.TryGetValue(letter, out var uri))
            {
                counts.TryGetValue(uri, out var c);
                counts[uri] = c + 1;
            }
        }
        if (totalLetters == 0 || counts.Count == 0) return null;

        // Only emit a link if a clear majority of letters live in the same hyperlink.
        // Avoids wrapping a word that only partially overlaps a hyperlink rectangle.
        var maxEntry = counts.OrderByDescending(kv => kv.Value).First();
        return maxEntry.Value * 2 > totalLetters ? maxEntry.Key : null;
    }

    /// <summary>
    /// Emits a Contents section above the page text based on the document's bookmark
    /// (outline) tree. Skipped when the PDF has no bookmarks.
    /// </summary>
    private static void AppendBookmarkToc(PdfDocument pdfDocument, StringBuilder builder)
    {
        if (!pdfDocument.TryGetBookmarks(out var bookmarks, false))
        {
            return;
        }
        if (bookmarks is null || bookmarks.Roots.Count == 0)
        {
            return;
        }

        builder.AppendLine("## Contents");
        builder.AppendLine();
        AppendBookmarkNodes(bookmarks.Roots, 0, builder);
        builder.AppendLine();
    }

    /// <summary>
    /// Indents two spaces per depth level. An untitled node writes nothing, but its children are
    /// still written one level deeper than that node.
    /// </summary>
    private static void AppendBookmarkNodes(IReadOnlyList<BookmarkNode> nodes, int indent, StringBuilder builder)
    {
        foreach (var node in nodes)
        {
            var title = (node.Title ?? string.Empty).Trim();
            if (title.Length > 0)
            {
                if (indent > 0) builder.Append(new string(' ', indent * 2));
                builder.Append("- ").AppendLine(EscapeInline(title));
            }
            if (node.Children.Count > 0)
            {
                AppendBookmarkNodes(node.Children, indent + 1, builder);
            }
        }
    }

    // ----- Table detection -----

    /// <summary>
    /// Table detection parameters:
    ///   - <c>LineSnapTolerance</c>: ruling lines emitted by engine-produced PDFs
    ///     sometimes wobble by 0.1–0.5 pt, so coordinate equality is too strict.
    ///   - <c>MinTableWidth</c> / <c>MinTableHeight</c>: skip dotted leaders and short
    ///     decorative rules that aren't real tables.
    ///   - <c>MinRowEdges</c> / <c>MinColumnEdges</c>: a real table needs at least 3 row
    ///     lines and 3 column lines (= 2 rows x 2 columns).
    /// </summary>
    private const double TableLineSnapTolerance = 1.5;
    private const double TableMinWidthPoints = 50;
    private const double TableMinHeightPoints = 30;
    private const int TableMinRowEdges = 3;
    private const int TableMinColumnEdges = 3;

    /// <summary>
    /// RowEdgesAscending and ColumnEdgesAscending are the snapped edge coordinates in ascending
    /// order. CellRows is reordered top-down, and each cell keeps its words in page word order.
    /// </summary>
    private sealed class DetectedTable
    {
        public required PdfRectangle Bounds { get; init; }
        public IReadOnlyList<double> RowEdgesAscending { get; init; } = Array.Empty<double>();
        public IReadOnlyList<double> ColumnEdgesAscending { get; init; } = Array.Empty<double>();
        /// <summary>Indexed as <c>CellRows[r][c]</c>; rows are ordered top-to-bottom.</summary>
        public List<List<List<Word>>> CellRows { get; init; } = new();
        public IReadOnlyList<Word> ConsumedWords { get; init; } = Array.Empty<Word>();
    }

    /// <summary>
    /// Treats every ruling line on the page as one grid, with bounds taken from the outermost
    /// snapped edges, so at most one table is returned per page. For example, horizontals at y 100,
    /// 120 and 140 with verticals at x 50, 150 and 250 give a 2x2 grid 200 wide and 40 high, which
    /// passes both minimums.
    /// </summary>
    private static List<DetectedTable> DetectTables(Page page, List<Word> words, IReadOnlyDictionary<Letter, string> letterUris)
    {
        var results = new List<DetectedTable>();
        if (words.Count == 0) return results;

        var horizontalLines = new List<(double Y, double X1, double X2)>();
        var verticalLines = new List<(double X, double Y1, double Y2)>();

        try
        {
            CollectRulingLines(page, horizontalLines, verticalLines);
        }
        catch
        {
            // A failure while reading the page's paths means no table, and all words stay free
            // text.
            return results;
        }

        // This cheap check runs on raw line counts; the same minimums are applied again after
        // snapping, which can merge lines.
        if (horizontalLines.Count < TableMinRowEdges || verticalLines.Count < TableMinColumnEdges) return results;

        // Only the line positions are used here; the collected extents are ignored when building
        // the grid.
        var rowYs = SnapAndDedup(horizontalLines.Select(l => l.Y));
        var colXs = SnapAndDedup(verticalLines.Select(l => l.X));

        if (rowYs.Count < TableMinRowEdges || colXs.Count < TableMinColumnEdges) return results;

        var bounds = new PdfRectangle(colXs[0], rowYs[0], colXs[^1], rowYs[^1]);
        if (bounds.Right - bounds.Left < TableMinWidthPoints) return results;
        if (bounds.Top - bounds.Bottom < TableMinHeightPoints) return results;

        var cellMatrix = BuildCellMatrix(bounds, rowYs, colXs, words);
        if (cellMatrix.CellRows.Count == 0) return results;
        if (cellMatrix.CellRows[0].Count == 0) return results;

        results.Add(cellMatrix);
        return results;
    }

    private static void CollectRulingLines(
        Page page,
        List<(double Y, double X1, double X2)> horizontalLines,
        List<(double X, double Y1, double Y2)> verticalLines)
    {
        // Only stroked paths count. A stroked rectangle contributes all four edges; other subpaths
        // contribute their straight line segments, and curves are ignored.
        foreach (var pdfPath in page.Paths)
        {
            if (!pdfPath.IsStroked) continue;
            foreach (var subpath in pdfPath)
            {
                if (subpath.IsDrawnAsRectangle)
                {
                    var rectOpt = subpath.GetDrawnRectangle();
                    if (!rectOpt.HasValue) continue;
                    var rect = rectOpt.Value;
                    horizontalLines.Add((rect.Top, rect.Left, rect.Right));
                    horizontalLines.Add((rect.Bottom, rect.Left, rect.Right));
                    verticalLines.Add((rect.Left, rect.Bottom, rect.Top));
                    verticalLines.Add((rect.Right, rect.Bottom, rect.Top));
                    continue;
                }

                foreach (var command in subpath.Commands)
                {
                    if (command is not PdfSubpath.Line line) continue;
                    var dy = Math.Abs(line.From.Y - line.To.Y);
                    var dx = Math.Abs(line.From.X - line.To.X);
                    // Segments are split by a 0.5 pt slope test. For example, a segment from (10,
                    // 200.2) to (300, 200) has dy 0.2 and dx 290, so it becomes a horizontal line
                    // at y 200.1 spanning x 10 to 300. Diagonal segments fit neither branch and
                    // are dropped.
                    if (dy < 0.5 && dx > 0.5)
                    {
                        var y = (line.From.Y + line.To.Y) / 2;
                        var x1 = Math.Min(line.From.X, line.To.X);
                        var x2 = Math.Max(line.From.X, line.To.X);
                        horizontalLines.Add((y, x1, x2));
                    }
                    else if (dx < 0.5 && dy > 0.5)
                    {
                        var x = (line.From.X + line.To.X) / 2;
                        var y1 = Math.Min(line.From.Y, line.To.Y);
                        var y2 = Math.Max(line.From.Y, line.To.Y);
                        verticalLines.Add((x, y1, y2));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sorts the values and keeps one only if it lies more than 1.5 pt from the last kept value.
    /// For example, 100, 100.8, 101.9 and 140 give 100, 101.9 and 140, because 101.9 is compared
    /// with 100 and not with 100.8.
    /// </summary>
    private static List<double> SnapAndDedup(IEnumerable<double> values)
    {
        var sorted = values.OrderBy(v => v).ToList();
        var snapped = new List<double>();
        foreach (var v in sorted)
        {
            if (snapped.Count == 0 || Math.Abs(v - snapped[^1]) > TableLineSnapTolerance)
            {
                snapped.Add(v);
            }
        }
        return snapped;
    }

    /// <summary>
    /// Assigns each word to a cell by the centre of its bounding box. Band ends are inclusive and
    /// the first matching band wins, so a centre lying exactly on an edge goes to the lower-indexed
    /// band. Words centred outside the bounds are left out of the consumed list and stay free text.
    /// </summary>
    private static DetectedTable BuildCellMatrix(
        PdfRectangle bounds,
        List<double> rowYs,
        List<double> colXs,
        List<Word> words)
    {
        var rows = rowYs.Count - 1; // N edges => N-1 cell rows
        var cols = colXs.Count - 1;

        var cells = new List<List<List<Word>>>(rows);
        for (var r = 0; r < rows; r++)
        {
            var row = new List<List<Word>>(cols);
            for (var c = 0; c < cols; c++) row.Add(new List<Word>());
            cells.Add(row);
        }

        var consumed = new List<Word>();
        foreach (var word in words)
        {
            var box = word.BoundingBox;
            var centerX = (box.Left + box.Right) / 2;
            var centerY = (box.Top + box.Bottom) / 2;
            if (centerX < bounds.Left || centerX > bounds.Right) continue;
            if (centerY < bounds.Bottom || centerY > bounds.Top) continue;

            // Find column whose [from,to] band contains centerX.
            int col = -1;
            for (var c = 0; c < cols; c++)
            {
                if (centerX >= colXs[c] && centerX <= colXs[c + 1])
                {
                    col = c;
                    break;
                }
            }

            int row = -1;
            for (var r = 0; r < rows; r++)
            {
                if (centerY >= rowYs[r] && centerY <= rowYs[r + 1])
                {
                    row = r;
                    break;
                }
            }

            if (row < 0 || col < 0) continue;

            cells[row][col].Add(word);
            consumed.Add(word);
        }

        // Convert from rowYs[0]-indexed bottom-up storage to top-down emission order.
        var topDownRows = new List<List<List<Word>>>(rows);
        for (var r = rows - 1; r >= 0; r--)
        {
            topDownRows.Add(cells[r]);
        }

        return new DetectedTable
        {
            Bounds = bounds,
            RowEdgesAscending = rowYs,
            ColumnEdgesAscending = colXs,
            CellRows = topDownRows,
            ConsumedWords = consumed,
        };
    }

    /// <summary>
    /// Renders the top row as the header and then a separator with one " --- |" per column; for two
    /// columns that is "| --- | --- |". The table is surrounded by empty lines so it stands apart
    /// from adjacent text.
    /// </summary>
    private static string EmitTable(DetectedTable table, IReadOnlyDictionary<Letter, string> letterUris)
    {
        var rows = table.CellRows.Count;
        if (rows < 2) return string.Empty; // single row not worth a markdown table

        // Every row is built with the same column count in BuildCellMatrix, so the first row's
        // count applies to all rows.
        var cols = table.CellRows[0].Count;
        var sb = new StringBuilder();
        sb.AppendLine();

        // Markdown tables require a header row; use the first detected row as the
        // header.
        EmitTableRow(sb, table.CellRows[0], letterUris);
        sb.Append('|');
        for (var c = 0; c < cols; c++) sb.Append(" --- |");
        sb.AppendLine();

        for (var r = 1; r < rows; r++)
        {
            EmitTableRow(sb, table.CellRows[r], letterUris);
        }

        sb.AppendLine();
        return sb.ToString();
    }

    /// <summary>
    /// Renders each cell with the same inline emphasis and link logic as body text, then escapes
    /// pipes and collapses all whitespace to single spaces. An empty cell becomes "|  |".
    /// </summary>
    private static void EmitTableRow(StringBuilder builder, List<List<Word>> cells, IReadOnlyDictionary<Letter, string> letterUris)
    {
        builder.Append('|');
        foreach (var cell in cells)
        {
            var inline = EmitWordsInline(cell, letterUris);
            // Escape pipes and control whitespace inside a cell so they don't
            // break the surrounding Markdown table structure.
            inline = inline.Replace("|", "\\|");
            inline = inline.Replace("\r", "").Replace("\n", " ");
            inline = Regex.Replace(inline, @"\s+", " ").Trim();
            builder.Append(' ').Append(inline).Append(" |");
        }
        builder.AppendLine();
    }

}

/// <summary>
/// Registers the converter as a singleton IDocumentConverter. PdfConverter has no instance fields,
/// so one instance serves every conversion.
/// </summary>
public static class PdfMarkItDownExtensions
{
    public static IServiceCollection AddMarkItDownPdf(this IServiceCollection services)
    {
        services.AddSingleton<IDocumentConverter, PdfConverter>();
        return services;
    }
}
