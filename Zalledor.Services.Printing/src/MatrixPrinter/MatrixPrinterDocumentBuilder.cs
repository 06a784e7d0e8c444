/*
 * Builds plain text for a character-matrix printer. Text is laid out on a grid of char arrays,
 * then flushed into one result string in which lines are joined by NewLineString and pages by
 * NewPageString. A grid is either a fixed page of PageHeight lines, opened by BeginPage and
 * flushed by EndPage, or a continuous section that grows line by line. A continuous section ends
 * as a stored header or footer, or as body text split into pages around them. WriteColumn wraps
 * text into a column on the open grid and moves the shared line cursor down. Only one grid may be
 * open at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

namespace Zalledor.Services.Printing.MatrixPrinter
{
    public class MatrixPrinterDocumentBuilder
    {
        /// <summary>
        /// True while a page or continuous section is open; MergeWith refuses to run while either
        /// document is in this state.
        /// </summary>
        public bool Creating
        {
            get { return m_buffer != null; }
        }

        public string Result
        {
            get { return m_result.ToString(); }
        }

        /// <summary>
        /// Renders the open grid with the same line rules as the result, but into a separate
        /// builder, so m_result is left untouched; returns an empty string when nothing is open.
        /// </summary>
        public string CurrentSectionPreview
        {
            get
            {
                StringBuilder preview = new StringBuilder();
                if (m_buffer != null)
                {
                    foreach (var line in m_buffer)
                        LineToResult(line, preview);
                }
                return preview.ToString();
            }
        }

        public int PageCount
        {
            get { return m_pageCount; }
        }

        public int CurrentPage
        {
            get { return m_currentPage; }
        }

        public int CurrentLine
        {
            get { return m_currentLine; }
            // In a continuous section, a line past the end is reached by calling NextLine until
            // the buffer has it, so lines are appended on demand; on a fixed page the value is
            // checked against PageHeight instead.
            set
            {
                if (m_isContinuesBuffer)
                {
                    AllarenGuard.ArgumentNonNegative(value, "value");
                    while (value >= m_buffer.Count)
                        NextLine();
                    m_currentLine = value;
                }
                else
                {
                    AllarenGuard.ArgumentIndexInRange(value, "value", PageHeight, 0);
                    m_currentLine = value;
                }
            }
        }

        public int CurrentCharacter
        {
            get { return m_currentCharacter; }
            set
            {
                AllarenGuard.ArgumentIndexInRange(value, "value", PageWidth, 0);
                m_currentCharacter = value;
            }
        }

        /// <summary>
        /// Form feed and line feed by default; ResolvePageInfoMacro counts occurrences of
        /// NewPageString to number pages.
        /// </summary>
        public string NewPageString { get; set; } = "\x0c";
        public string NewLineString { get; set; } = "\n";

        /// <summary>
        /// Sizes in characters and lines; they apply to grids created afterwards, so changing them
        /// while a grid is open does not resize it.
        /// </summary>
        public int PageWidth { get; set; } = 127;
        public int PageHeight { get; set; } = 86;

        /// <summary>
        /// Reads or writes one cell of the open grid, column first; usable only while a grid is
        /// open, and cells never written hold '\0', which is printed as a space.
        /// </summary>
        public char this[int column, int line]
        {
            get { return m_buffer[line][column]; }
            set { m_buffer[line][column] = value; }
        }

        /// <summary>
        /// Finished output of every flushed page and section, across all documents begun on this
        /// builder.
        /// </summary>
        private StringBuilder m_result = new StringBuilder();
        /// <summary>
        /// Open grid, one char array of PageWidth per line; null between grids.
        /// </summary>
        private List<char[]> m_buffer;
        /// <summary>
        /// True for a continuous section, which grows in NextLine, false for a fixed page, which
        /// ends at PageHeight.
        /// </summary>
        private bool m_isContinuesBuffer;
        /// <summary>
        /// Position in m_result where the current document starts; ResolvePageInfoMacro searches
        /// only from here.
        /// </summary>
        private int m_documentStartIndex;
        /// <summary>
        /// Both page counters rise with every break NewPageToResult writes and are reset by
        /// BeginDocument.
        /// </summary>
        private int m_pageCount = 1;
        private int m_currentPage;
        private int m_currentLine;
        private int m_currentCharacter;

        /// <summary>
        /// Appends the other document's finished text after a page break, which is added only if
        /// this document already has text.
        /// </summary>
        public void MergeWith(MatrixPrinterDocumentBuilder otherDocument)
        {
            if (Creating || otherDocument.Creating)
                throw new InvalidOperationException("Con not merge not creted documents.");

            if (m_result.Length > 0)
                NewPageToResult();

            m_result.Append(otherDocument.m_result.ToString());
        }

        /// <summary>
        /// A finished continuous section detached from the builder, kept as header or footer or
        /// consumed as body.
        /// </summary>
        private class Section
        {
            public List<char[]> Buffer;
        }
        private Section m_header;
        private Section m_footer;

        /// <summary>
        /// Opens a growing grid with one empty line and the cursor at its top left; throws if any
        /// grid is already open.
        /// </summary>
        public void BeginContinuesSection()
        {
            if (m_buffer != null)
                throw new InvalidOperationException();
            m_buffer = new List<char[]> { new char[PageWidth] };
            m_isContinuesBuffer = true;
            m_currentLine = 0;
            m_currentCharacter = 0;
        }

        /// <summary>
        /// Detaches the open continuous grid and leaves no grid open, so a page or another section
        /// may be started.
        /// </summary>
        private Section EndContinuesSection()
        {
            if (m_buffer == null || !m_isContinuesBuffer)
                throw new InvalidOperationException("Call BeginContinuesSection() first.");

            Section section = new Section();
            section.Buffer = m_buffer;
            m_buffer = null;
            m_isContinuesBuffer = false;

            return section;
        }

        /// <summary>
        /// The stored header is repeated on the pages later produced by MoveContinuesSectionToBody
        /// until it is replaced.
        /// </summary>
        public void SaveContinuesSectionAsHeader()
        {
            m_header = EndContinuesSection();
        }

        public void SaveContinuesSectionAsFooter()
        {
            m_footer = EndContinuesSection();
        }

        /// <summary>
        /// Splits the open continuous section into pages appended to the result. The first page
        /// follows whatever the result already holds; each later one starts with a page break. Each
        /// page gets the header, reserves the footer's space, fills body lines up to PageHeight,
        /// then adds the footer.
        /// </summary>
        public void MoveContinuesSectionToBody(bool ignoreFirstPageHeader = false, bool ignoreLastPageFooter = false)
        {
            var body = EndContinuesSection();

            for (int i = 0; i < body.Buffer.Count;)
            {
                int currentHeight = 0;
                int restOfBody = body.Buffer.Count - i;
                // Header and footer each print at most a third of the page, so at least one body
                // line fits on every page and the loop advances; with PageHeight 86 the cap is 28
                // lines.
                int headerFooterMaxSize = PageHeight / 3;

                if (i > 0)
                    NewPageToResult();

                if (m_header != null && (i > 0 || !ignoreFirstPageHeader))
                {
                    foreach (var line in m_header.Buffer.Take(headerFooterMaxSize))
                        LineToResult(line);
                    // Only the printed header lines are reserved, as Take cuts a long header to
                    // headerFooterMaxSize.
                    currentHeight += Math.Min(m_header.Buffer.Count, headerFooterMaxSize);
                }

                // The footer is dropped only when ignoreLastPageFooter is set and the remaining
                // body fits beside header and full footer, meaning this is the last page. With
                // PageHeight 86, a 5-line header and a 3-line footer, 78 remaining lines give 78 >
                // 78, false, so the footer is dropped; 79 would keep it and carry one line to a
                // new page.
                bool pageIncludeFooter = m_footer != null && (
                            restOfBody > PageHeight - currentHeight - m_footer.Buffer.Count || !ignoreLastPageFooter);
                if (pageIncludeFooter)
                    currentHeight += Math.Min(m_footer.Buffer.Count, headerFooterMaxSize);

                // currentHeight is incremented after the comparison, so with 8 reserved lines and
                // PageHeight 86 exactly 78 body lines are taken.
                while (currentHeight++ < PageHeight && i < body.Buffer.Count)
                    LineToResult(body.Buffer[i++]);

                if (pageIncludeFooter)
                {
                    foreach (var line in m_footer.Buffer.Take(headerFooterMaxSize))
                        LineToResult(line);
                }
            }
        }

        /// <summary>
        /// Starts a new document inside the same result: a page break separates it from earlier
        /// text, then the counters are reset after NewPageToResult raised them, so PageCount is 1
        /// and CurrentPage 0.
        /// </summary>
        public void BeginDocument()
        {
            // Add page breake if needed.
            if (m_result.Length > 0)
                NewPageToResult();

            m_documentStartIndex = m_result.Length;
            m_pageCount = 1;
            m_currentPage = 0;
        }

        public void EndDocument()
        {
        }

        /// <summary>
        /// Receives the macro, the number of page breaks before it since BeginDocument (0 on the
        /// first page) and PageCount; its return replaces the macro, and null or empty just deletes
        /// it.
        /// </summary>
        public delegate string PageInfoResolveDelegate(string macro, int currentPage, int pageCount);
        /// <summary>
        /// Replaces each occurrence of macro in the current document, left to right. Search resumes
        /// after the inserted text, so resolver output that contains the macro is not expanded
        /// again.
        /// </summary>
        public void ResolvePageInfoMacro(string macro, PageInfoResolveDelegate macroResolver)
        {
            int currentPage = 0;
            for (int index = m_documentStartIndex; index < m_result.Length;)
            {
                int macroIndex = IndexOf(m_result, macro, index);
                if (macroIndex == -1)
                    break;

                // Count aditional page variable.
                int formFeedIndex = IndexOf(m_result, NewPageString, index);
                // Breaks are counted only between the previous position and this macro, while
                // currentPage keeps its total; with two breaks before the first macro and one more
                // before the second, the resolver gets 2 and then 3.
                while (formFeedIndex >= 0 && formFeedIndex < macroIndex)
                {
                    currentPage++;
                    formFeedIndex = IndexOf(m_result, NewPageString, formFeedIndex + NewPageString.Length);
                }

                // Remove a macro.
                m_result.Remove(macroIndex, macro.Length);

                // Next step must start after a place wher macro was.
                index = macroIndex;

                // Resolve a macro.
                string resolvedText = macroResolver(macro, currentPage, PageCount);
                if (!string.IsNullOrEmpty(resolvedText))
                {
                    // Insert resolved text.
                    m_result.Insert(macroIndex, resolvedText);

                    // Next step must start after a place where resolved text was added.
                    index += resolvedText.Length;
                }
            }
        }

        /// <summary>
        /// Opens a fixed grid of PageHeight blank lines, each PageWidth characters wide, after a
        /// page break when the result already has text; throws while another grid is open.
        /// </summary>
        public void BeginPage()
        {
            if (m_buffer != null)
                throw new InvalidOperationException("End continues section first.");

            // Add page breake if needed.
            if (m_result.Length > 0)
                NewPageToResult();

            // Create a page buffer.
            m_buffer = new List<char[]>(PageHeight);
            for (int i = 0; i < PageHeight; i++)
                m_buffer.Add(new char[PageWidth]);

            // Set a cursor on top left corner.
            m_isContinuesBuffer = false;
            m_currentLine = 0;
            m_currentCharacter = 0;
        }

        /// <summary>
        /// Flushes every line of the page, blank ones included; trailing blank lines are stripped
        /// by NewPageToResult if another page follows.
        /// </summary>
        public void EndPage()
        {
            if (m_buffer == null || m_isContinuesBuffer)
                throw new InvalidOperationException("Call BeginPage() first.");

            // Copy all lines to result buffer.
            foreach (var line in m_buffer)
                LineToResult(line);

            // End the page.
            m_buffer = null;
        }

        /// <summary>
        /// One wrapped line: StartIndex and Count cover its visible characters without trailing
        /// whitespace, and NextIndex is where the next line starts after the skipped whitespace.
        /// </summary>
        private struct StringSpan
        {
            public int StartIndex;
            public int Count;
            public int NextIndex;
            public StringSpan(int startIndex, int count, int nextIndex)
            {
                StartIndex = startIndex;
                Count = count;
                NextIndex = nextIndex;
            }
        }

        public int WriteColumn(string text, int columnFirstIndex, int columnLastIndex, StringAlignment alignment = StringAlignment.Near)
        {
            return WriteColumn(text, 0, text.Length, columnFirstIndex, columnLastIndex, alignment);
        }

        /// <summary>
        /// Wraps the range to the column width and writes one wrapped line per grid line from the
        /// current line. It returns how many characters were consumed, skipped whitespace included,
        /// so after a full fixed page a caller can continue on the next page from startIndex plus
        /// the result. Columns are inclusive, and columnLastIndex must be below PageWidth or the
        /// array write throws. Empty text writes nothing and returns 0.
        /// </summary>
        public int WriteColumn(string text, int startIndex, int count, int columnFirstIndex, int columnLastIndex, StringAlignment alignment = StringAlignment.Near)
        {
            if (m_buffer == null)
                throw new InvalidOperationException("There is section or page to write on.");

            int maxCellWidth = columnLastIndex - columnFirstIndex + 1;
            if (maxCellWidth <= 0)
                throw new ArgumentException();

            int nextTextIndex = startIndex;
            foreach (var c in GetTextLines(text, startIndex, count, maxCellWidth))
            {
                int lineWidth = c.Count;
                int lineIndex = columnFirstIndex;

                if (alignment != StringAlignment.Near && lineWidth < maxCellWidth)
                {
                    int lineSpace = maxCellWidth - lineWidth;
                    // Center shifts the line by half the free space rounded down, any other
                    // non-Near alignment by all of it; in a 10-wide column a 4-character line
                    // starts 3 in for Center and 6 for Far.
                    lineIndex += alignment == StringAlignment.Center ? lineSpace / 2 : lineSpace;
                }
                for (int i = 0; i < c.Count; i++)
                    m_buffer[m_currentLine][lineIndex + i] = text[c.StartIndex + i];

                nextTextIndex = c.NextIndex;
                // The cursor moves down after every written line, so it ends below the text; on a
                // full page it stays on the last line and the loop stops, with that line already
                // counted.
                if (!NextLine())
                    break;
            }
            return nextTextIndex - startIndex;
        }

        /// <summary>
        /// A continuous section appends a line when the cursor is on its last one; a fixed page
        /// returns false on its last line and leaves the cursor there.
        /// </summary>
        public bool NextLine()
        {
            if (m_isContinuesBuffer)
            {
                // Add more lines.
                if (m_currentLine + 1 == m_buffer.Count)
                    m_buffer.Add(new char[PageWidth]);
            }
            else if (m_currentLine + 1 == PageHeight)
            {
                // End of page.
                return false;
            }

            ++m_currentLine;
            return true;
        }

        private void LineToResult(char[] line)
        {
            LineToResult(line, m_result);
        }

        /// <summary>
        /// NewLineString is added only when the target already has text, so separators go between
        /// lines rather than after them. Trailing characters that char.IsWhiteSpace accepts are
        /// dropped, and '\0' cells before that point become spaces.
        /// </summary>
        private void LineToResult(char[] line, StringBuilder result)
        {
            if (result.Length > 0)
                result.Append(NewLineString);

            int endLineCharacter;
            for (endLineCharacter = line.Length - 1;
                endLineCharacter >= 0 && char.IsWhiteSpace(line[endLineCharacter]);
                endLineCharacter--)
            {
            }

            for (int i = 0; i <= endLineCharacter; i++)
            {
                if (line[i] == 0)
                    result.Append(' ');
                else
                    result.Append(line[i]);
            }
        }

        /// <summary>
        /// Stripping trailing whitespace removes line separators and space-filled blank lines, so
        /// each page ends at its last visible text before NewPageString.
        /// </summary>
        private void NewPageToResult()
        {
            while (m_result.Length > 0 && char.IsWhiteSpace(m_result[m_result.Length - 1]))
                m_result.Remove(m_result.Length - 1, 1);

            m_result.Append(NewPageString);
            m_currentPage++;
            m_pageCount++;
        }

        public Size CalculateColumnSize(string text, int maxColumnWidth)
        {
            return CalculateColumnSize(text, 0, text.Length, maxColumnWidth);
        }

        /// <summary>
        /// Returns the widest wrapped line's width in characters and the number of lines.
        /// </summary>
        public Size CalculateColumnSize(string text, int startIndex, int count, int maxColumnWidth)
        {
            // Quick path: text that is shorter than the column and has no newline fits on one
            // line. It checks only the requested range.
            if (count < maxColumnWidth && text.IndexOf('\n', startIndex, count) < 0)
                return new Size(count, 1);

            // Uses the same wrapping as WriteColumn, so the height equals the grid lines
            // WriteColumn would fill.
            int lines = 0;
            int maxLineWidth = 0;
            foreach (var c in GetTextLines(text, startIndex, count, maxColumnWidth))
            {
                lines++;
                maxLineWidth = Math.Max(maxLineWidth, c.Count);
            }
            return new Size(maxLineWidth, lines);
        }

        /// <summary>
        /// Lazily yields wrapped lines. Leading whitespace after a line is skipped, but at most one
        /// '\n' is consumed, so blank lines survive: a, two newlines, b yields a, an empty line and
        /// b.
        /// </summary>
        private IEnumerable<StringSpan> GetTextLines(string text, int startIndex, int count, int maxLineWidth)
        {
            while (count > 0)
            {
                int lineWidth = GetTextLineWidth(text, startIndex, count, maxLineWidth);
                int significantLineWidth = lineWidth;
                while (significantLineWidth > 0 && char.IsWhiteSpace(text[startIndex + significantLineWidth - 1]))
                    significantLineWidth--;

                var c = new StringSpan(startIndex, significantLineWidth, startIndex + lineWidth);
                count -= lineWidth;
                startIndex += lineWidth;

                // Each pass consumes at least one character when maxLineWidth is positive, because
                // a zero width occurs only at a '\n', which this skip consumes.
                while (count > 0 && char.IsWhiteSpace(text[startIndex]))
                {
                    startIndex++;
                    count--;
                    if (text[startIndex - 1] == '\n')
                        break;
                }

                c.NextIndex = startIndex;
                yield return c;
            }
        }

        /// <summary>
        /// Returns how many characters the next line takes, stopping before the first '\n'. If the
        /// rest is longer than maxLineWidth and the cut would split a word, it backs up to the last
        /// whitespace within the limit: for hello world and width 8, characters 7 and 8 are
        /// letters, the space at 5 is found, and the line is hello. A word longer than the width is
        /// cut at maxLineWidth.
        /// </summary>
        private int GetTextLineWidth(string text, int startIndex, int count, int maxLineWidth)
        {
            int invokingBreakeIndex = text.IndexOf('\n', startIndex, count);
            if (invokingBreakeIndex >= 0)
                count = invokingBreakeIndex - startIndex;

            if (count == 0)
                return 0;

            int lineWidth = maxLineWidth;
            if (count < maxLineWidth)
                lineWidth = count;

            if (count > maxLineWidth && !char.IsWhiteSpace(text[startIndex + maxLineWidth - 1]) && !char.IsWhiteSpace(text[startIndex + maxLineWidth]))
            {
                // Do break the line
                for (; lineWidth > 0; lineWidth--)
                {
                    if (char.IsWhiteSpace(text[startIndex + lineWidth]))
                        break;
                }

                // If line break is not found use the buffer width.
                if (lineWidth == 0)
                    lineWidth = maxLineWidth;
            }
            return lineWidth;
        }

        /// <summary>
        /// Naive search from startIndex returning the first match position or -1; the loop bound
        /// keeps a match from running past the end.
        /// </summary>
        private static int IndexOf(StringBuilder sb, string value, int startIndex)
        {
            int matchCount;
            int valueLength = value.Length;

            for (int index = startIndex, last = sb.Length - valueLength + 1; index < last; index++)
            {
                if (sb[index] == value[0])
                {
                    matchCount = 1;
                    while (matchCount < valueLength && sb[index + matchCount] == value[matchCount])
                        matchCount++;

                    if (matchCount == valueLength)
                        return index;
                }
            }
            return -1;
        }
    }
}
