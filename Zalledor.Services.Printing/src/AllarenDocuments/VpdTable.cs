/*
 * Holds a printable table as column definitions, rows of cells that each cover ColSpan columns,
 * and a style, and prepares it for layout. Empty rows and columns not flagged as having data can
 * be dropped, with each row removing or shrinking whatever covers the removed column so the cells
 * stay aligned with the column list. Unsized columns can be given default maximums, touching
 * borders reduced to one side, and summary-format cells replaced with text built from running
 * totals accumulated down the rows. GetTableColumnsWidths then turns the column sizes and measured
 * cell content into one width per column that fits the available length.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Zalledor.Services.Printing.AllarenDocuments
{
    [DebuggerDisplay("{Title}")]
    public class VpdTable
    {
        public int ID { get; set; }
        /// <summary>
        /// Each row's cells are laid out against these columns in order, a cell taking ColSpan of
        /// them from where it starts.
        /// </summary>
        public List<VpdTableColumn> Columns { get; } = new List<VpdTableColumn>();
        public List<VpdTableRow> Rows { get; } = new List<VpdTableRow>();
        public int RelatedToID { get; set; } = -1;
        public bool RelatedToTop { get; set; } = false;
        public int ShiftXInMillimeters { get; set; } = 0;
        public int ShiftYInMillimeters { get; set; } = 0;
        public VpdLength? Width { get; set; }
        public string Title { get; set; }
        public VpdStyle Style { get; } = new VpdStyle();

        public void RemoveEmptyRows()
        {
            // Walks backwards so RemoveAt does not shift rows not yet visited; a row with no cells
            // counts as empty, since All is true for an empty sequence.
            for (int i = Rows.Count - 1; i >= 0; i--)
            {
                if (Rows[i].Cells.All(x => x.IsEmpty))
                {
                    Rows.RemoveAt(i);
                }
            }
        }

        public void RemoveEmptyColumns()
        {
            // Goes by the HasData flag rather than by cell contents, and walks backwards so each
            // removal leaves the remaining indices valid.
            for (int i = Columns.Count - 1; i >= 0; i--)
            {
                if (!Columns[i].HasData)
                {
                    RemoveColumn(i);
                }
            }
        }

        public void RemoveColumn(int columnIndex)
        {
            // Rows are trimmed first, while Columns.Count still includes the column being removed,
            // because RemoveCell compares against that count.
            foreach (VpdTableRow row in Rows)
            {
                row.RemoveCell(columnIndex, Columns.Count);
            }

            Columns.RemoveAt(columnIndex);
        }

        /// <summary>
        /// When no column has any size, every column gets a 100 percent maximum; otherwise the
        /// rightmost column with neither Width nor MaximumWidth gets Star and the unsized ones to
        /// its left get 100 percent. Example: columns A with a Width, then B and C unsized, give C
        /// Star and B 100 percent.
        /// </summary>
        public void FillColumnsWidths()
        {
            bool hadRow = false;
            bool noSizes = Columns.All(x => x.MaximumWidth == null && x.Width == null);

            // Iterating from the last column is what makes the rightmost unsized column receive
            // Star; columns with a Width keep a null MaximumWidth.
            for (int i = Columns.Count - 1; i >= 0; i--)
            {
                VpdTableColumn column = Columns[i];
                if (column.Width == null)
                {
                    if (column.MaximumWidth == null)
                    {
                        if (noSizes || hadRow)
                        {
                            column.MaximumWidth = new VpdLength(VpdSizeUnit.Percent, 100);
                        }
                        else
                        {
                            column.MaximumWidth = VpdLength.Star;
                            hadRow = true;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Doplni v hranici mezery mezi buňkami pro nastavení které se slučuje do jedné čáry
        /// </summary>
        public void FixBorders()
        {
            for (int i = 0; i < Rows.Count; i++)
            {
                for (int j = 0; j < Columns.Count; j++)
                {
                    // Only a cell that starts at column j is checked, so positions covered by a
                    // span return null and are skipped.
                    VpdTableCell cell = Rows[i].GetCell(j, false);
                    if (cell != null)
                    {
                        if ((cell.Style.Border & VpdBorder.Right) == VpdBorder.Right)
                        {
                            // The neighbour is the cell starting right after this cell's span;
                            // when the span reaches past the last column GetCell returns null and
                            // the border stays.
                            VpdTableCell nextCell = j + 1 < Columns.Count ? Rows[i].GetCell(j + cell.ColSpan, false) : null;
                            if (nextCell != null && (nextCell.Style.Border & VpdBorder.Left) == VpdBorder.Left)
                            {
                                // The neighbour keeps its left border and this cell loses its
                                // right one, so the shared edge is drawn once.
                                cell.Style.Border &= ~VpdBorder.Right;
                            }
                        }

                        if ((cell.Style.Border & VpdBorder.Bottom) == VpdBorder.Bottom)
                        {
                            // With includeMerged the cell below covering column j is used even if
                            // it starts further left; only the column where this cell starts is
                            // compared, even when it spans several.
                            VpdTableCell nextRow = i + 1 < Rows.Count ? Rows[i + 1].GetCell(j, true) : null;
                            if (nextRow != null && (nextRow.Style.Border & VpdBorder.Top) == VpdBorder.Top)
                            {
                                cell.Style.Border &= ~VpdBorder.Bottom;
                            }
                        }
                    }
                }
            }
        }

        public void CalculateInnerSummaries()
        {
            // Runs only when some cell has a summary format whose parts all lack a page shift;
            // then every summary-format cell in the table is resolved, shifted parts included.
            if (Rows.SelectMany(x => x.Cells).Any(x => x.HasSummaryFormat && x.SummaryFormatInfo.All(y => y.PageIndexShift == null)))
            {
                Dictionary<string, decimal> summary = new Dictionary<string, decimal>();
                // Totals accumulate in row order and a row's own values are added before its cells
                // are evaluated, so a cell shows the total up to and including its row. Example:
                // rows adding 10 and 5 to one name make the second row's cells read 15.
                foreach (VpdTableRow row in Rows)
                {
                    foreach (VpdTableRowSummaryValue rowValue in row.SummaryValues)
                    {
                        if (!summary.TryGetValue(rowValue.SummaryName, out decimal value))
                        {
                            value = 0;
                        }

                        summary[rowValue.SummaryName] = value + rowValue.SummaryValue;
                    }

                    foreach (VpdTableCell cell in row.Cells)
                    {
                        if (cell.HasSummaryFormat)
                        {
                            // The callback ignores the page argument and returns the running
                            // total, or 0 for a name not seen yet.
                            cell.Value = cell.GetSummary((n, p) =>
                            {
                                if (!summary.TryGetValue(n, out decimal v))
                                {
                                    v = 0;
                                }

                                return v;
                            });
                            // Clearing the format leaves the computed text as a plain value, so
                            // HasSummaryFormat turns false and later passes do not recompute it.
                            cell.SummaryFormatInfo = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns one width per column, indexed like Columns, in the units unitConverter produces,
        /// built in stages: fixed and maximum sizes, content widths, widening for spanned cells,
        /// shrinking to maxLength, then an equal share of the rest for unsized columns.
        /// </summary>
        public float[] GetTableColumnsWidths(float maxLength, Func<VpdLength, float, float> unitConverter, Func<VpdTableCell, string, float, float> measureStringWidth)
        {
            int columnsCount = Columns.Count;
            if (columnsCount == 0)
            {
                return new float[0];
            }

            float[] columnsMaximalWidth = new float[columnsCount];
            // A preferred width of -1 marks a column with no usable size, and missingWidthCount
            // counts those columns.
            float[] columnsPrefferedWidth = new float[columnsCount];
            int missingWidthCount = 0;
            float totalWidth = 0;

            //3) zjištění šířky řádek pokud jsou zadané
            for (int i = 0; i < columnsCount; i++)
            {
                VpdTableColumn column = Columns[i];
                if (column.MaximumWidth != null)
                {
                    //1) pevná šířka
                    //2) procenta
                    if (column.MaximumWidth.Value.Unit != VpdSizeUnit.Auto)
                    {
                        // An Auto maximum stays 0 here; a column left with 0 for both values is
                        // counted as missing below.
                        columnsMaximalWidth[i] = unitConverter(column.MaximumWidth.Value, maxLength);
                    }
                }

                if (column.Width != null)
                {
                    if (column.Width.Value.Unit != VpdSizeUnit.Auto)
                    {
                        float colWidth = unitConverter(column.Width.Value, maxLength);
                        // A fixed width larger than the maximum is cut down to it; a result of 0
                        // or less is ignored and the column behaves as if it had no Width.
                        if (columnsMaximalWidth[i] > 0 && colWidth > columnsMaximalWidth[i])
                        {
                            colWidth = columnsMaximalWidth[i];
                        }

                        if (colWidth > 0)
                        {
                            columnsPrefferedWidth[i] = colWidth;
                            // With the maximum equal to the preferred width, the spanned-cell pass
                            // cannot widen this column.
                            columnsMaximalWidth[i] = colWidth;
                        }
                    }
                }

                if (columnsPrefferedWidth[i] == 0 && columnsMaximalWidth[i] == 0)
                {
                    columnsPrefferedWidth[i] = -1;
                    missingWidthCount++;
                }
            }

            //vypočítat šířky pro nezadané
            if (missingWidthCount < columnsCount)
            {
                //4) Auto - podle obsahu
                for (int i = 0; i < columnsCount; i++)
                {
                    // Only columns with a nonzero maximum but no fixed width reach here, and their
                    // width comes from the cells that start in the column.
                    if (columnsPrefferedWidth[i] == 0)
                    {
                        // Without merging GetCell returns only cells starting in column i; if none
                        // do, the preferred width stays 0.
                        List<VpdTableCell> cells = Rows.Select(x => x.GetCell(i, false)).Where(x => x != null).ToList();
                        if (cells.Count > 0)
                        {
                            float maxWidth = columnsMaximalWidth[i];
                            // A single-column cell that is neither a value nor a barcode takes the
                            // full maximum without any measuring.
                            if (cells.Any(x => x.ColSpan == 1 && x.ElementType != VpdElementType.Value && x.ElementType != VpdElementType.BarCode))
                            {
                                //Pokud splývá, budu jí počítat až v 5ti
                                columnsPrefferedWidth[i] = maxWidth;
                            }
                            else
                            {
                                float minWidth = 0;
                                foreach (VpdTableCell cell in cells)
                                {
                                    if (cell.ElementType == VpdElementType.BarCode)
                                    {
                                        (string symbology, bool isVertical, int width, int height, _) = VpdBarCodeHelper.FromKind(cell.ElementTypeKind, false);
                                        // A barcode cell raises minWidth to the barcode width if
                                        // that is larger.
                                        minWidth = Math.Max(minWidth, isVertical ? height : width);
                                    }
                                    else
                                    {
                                        string cellText = cell.Value;
                                        if (!string.IsNullOrEmpty(cellText))
                                        {
                                            // Text in a cell spanning several columns adds nothing
                                            // here; such cells are handled in the spanned-cell
                                            // pass.
                                            if (cell.ColSpan == 1)
                                            {
                                                float cellWidth = measureStringWidth(cell, cellText, maxWidth);
                                                minWidth = Math.Max(minWidth, cellWidth);
                                            }
                                        }
                                        else
                                        {
                                            // Skipping here also bypasses the clamp check below.
                                            continue;
                                        }
                                    }

                                    // Once the content needs the whole maximum, further cells
                                    // cannot change the result, so the loop stops. Example:
                                    // maximum 40 and texts measuring 25 then 45 give 40.
                                    if (minWidth >= maxWidth)
                                    {
                                        minWidth = maxWidth;
                                        break;
                                    }
                                }

                                columnsPrefferedWidth[i] = minWidth;
                            }
                        }
                    }
                }

                //5) Slučovaný sloupec
                if (columnsCount > 1)
                {
                    for (int i = 0; i < columnsCount; i++)
                    {
                        // Columns marked -1 are skipped, and a spanned cell is looked at only from
                        // the column it starts in.
                        if (columnsPrefferedWidth[i] >= 0)
                        {
                            List<VpdTableCell> cells = Rows.Select(x => x.GetCell(i, false)).Where(x => x != null && x.ColSpan > 1).ToList();
                            if (cells.Count > 0)
                            {
                                foreach (VpdTableCell cell in cells)
                                {
                                    string cellText = cell.Value;
                                    if (!string.IsNullOrEmpty(cellText))
                                    {
                                        float width = columnsPrefferedWidth[i];
                                        float maxWidth = columnsMaximalWidth[i];
                                        // Sums current and maximum widths over the spanned
                                        // columns, cut off at the last column; an unsized column
                                        // in the span sets -1 and the cell is skipped, as that
                                        // column gets a share of the leftover later.
                                        for (int j = 1; j < cell.ColSpan && i + j < columnsCount; j++)
                                        {
                                            if (columnsPrefferedWidth[i + j] >= 0)
                                            {
                                                width += columnsPrefferedWidth[i + j];
                                                maxWidth += columnsMaximalWidth[i + j];
                                            }
                                            else
                                            {
                                                width = -1;
                                                break;
                                            }
                                        }

                                        if (width >= 0 && width < maxWidth)
                                        {
                                            // Non-value cells ask for the combined maximum; value
                                            // cells are measured against the current combined
                                            // width.
                                            float cellWidth = cell.ElementType == VpdElementType.Value ? measureStringWidth(cell, cellText, width) : maxWidth;
                                            if (cellWidth > width)
                                            {
                                                //přiblížit ke cílové šířce co se bude dát
                                                float lackWidth = cellWidth - width;
                                                // Example: a cell spanning two columns at 30 and 20
                                                // with maximums 50 and 40 that measures 80 lacks 30,
                                                // so the first column grows by 20 to 50 and the
                                                // second by 10 to 30.
                                                for (int j = 0; j < cell.ColSpan && i + j < columnsCount && lackWidth > 0; j++)
                                                {
                                                    // Each spanned column in turn is widened, up to
                                                    // its own maximum, until the lack is covered.
                                                    if (columnsPrefferedWidth[i + j] < columnsMaximalWidth[i + j])
                                                    {
                                                        float changeWidth = Math.Min(lackWidth, columnsMaximalWidth[i + j] - columnsPrefferedWidth[i + j]);
                                                        lackWidth -= changeWidth;
                                                        columnsPrefferedWidth[i + j] += changeWidth;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Only sized columns count toward the total; the -1 markers are left out.
                for (int i = 0; i < columnsPrefferedWidth.Length; i++)
                {
                    if (columnsPrefferedWidth[i] >= 0)
                    {
                        totalWidth += columnsPrefferedWidth[i];
                    }
                }

                if (totalWidth > maxLength)
                {
                    //Pokud to přesahuje maximum snižím ty nad průměr
                    float lack = totalWidth - maxLength;
                    // The average is over sized columns only, and each column above it gives up
                    // part of the excess in proportion to its width. Example: maxLength 100 with
                    // widths 90 and 30 gives excess 20 and average 50, so 90 drops to 70 and 30 is
                    // untouched.
                    float avgLength = maxLength / (columnsCount - missingWidthCount);
                    float sum = columnsPrefferedWidth.Where(x => x > avgLength).Sum();
                    for (int i = 0; i < columnsPrefferedWidth.Length; i++)
                    {
                        if (columnsPrefferedWidth[i] > avgLength)
                        {
                            columnsPrefferedWidth[i] -= (columnsPrefferedWidth[i] / sum) * lack;
                        }
                    }
                    // With the total set to maxLength nothing remains, so unsized columns then get
                    // 0.
                    totalWidth = maxLength;
                }
            }

            //zbývající sloupce dopočítat
            if (missingWidthCount > 0)
            {
                for (int i = 0; i < columnsPrefferedWidth.Length; i++)
                {
                    if (columnsPrefferedWidth[i] < 0)
                    {
                        // Each unsized column gets an equal share of the remaining length, never
                        // below 0. Example: maxLength 100, sized columns totalling 70 and two
                        // unsized columns give 15 each; with no sized column the total is 0 and
                        // each gets maxLength divided by the column count.
                        columnsPrefferedWidth[i] = Math.Max(0, (maxLength - totalWidth) / missingWidthCount);
                    }
                }
            }

            return columnsPrefferedWidth;
        }
    }
}
