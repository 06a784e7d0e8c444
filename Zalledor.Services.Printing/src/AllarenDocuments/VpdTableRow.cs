/*
 * Holds a row's cells in column order, each covering ColSpan columns, plus the amounts the row
 * adds to named running totals. Cells are found by subtracting spans from a column index until it
 * reaches zero.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Zalledor.Services.Printing.AllarenDocuments
{
    [DebuggerDisplay("{Cells.Count} cells")]
    public class VpdTableRow
    {
        public VpdStyle Style { get; } = new VpdStyle();
        public List<VpdTableCell> Cells { get; } = new List<VpdTableCell>();
        public List<VpdTableRowSummaryValue> SummaryValues { get; } = new List<VpdTableRowSummaryValue>();
        public bool KeepTogether { get; set; } = true;

        /// <summary>
        /// Returns the cell starting at the column, or with includeMerged also one whose span
        /// covers it, else null. Example: spans 2 and 1 give the second cell for column 2, and for
        /// column 1 null without merging but the first cell with it.
        /// </summary>
        public VpdTableCell GetCell(int columnIndex, bool includeMerged = false)
        {
            for (int i = 0; i < Cells.Count; i++)
            {
                if (columnIndex < 0)
                {
                    return null;
                }

                if (columnIndex == 0)
                {
                    return Cells[i];
                }

                columnIndex -= Cells[i].ColSpan;
                if (columnIndex < 0 && includeMerged)
                {
                    return Cells[i];
                }
            }

            return null;
        }

        public void RemoveCell(int columnIndex, int columnCount)
        {
            for (int i = 0; i < Cells.Count; i++)
            {
                if (columnIndex < 0)
                {
                    return;
                }

                if (columnIndex == 0)
                {
                    if (i + 1 == Cells.Count && Cells[i].ColSpan == -1 && Cells.Count < columnCount)
                    {
                        //pokud je v řádce jen jedna sloučená buňka, tak ji nemůžu vymazat, sloučí se to s tou buňkou u které jsem
                        return;
                    }
                    else
                    {
                        Cells.RemoveAt(i);
                        return;
                    }
                }

                columnIndex -= Cells[i].ColSpan;
                if (columnIndex < 0)
                {
                    // A column inside a span shrinks that cell's span by one instead of removing
                    // it; the next pass sees a negative index and returns.
                    Cells[i].ColSpan--;
                }
            }
        }
    }
}
