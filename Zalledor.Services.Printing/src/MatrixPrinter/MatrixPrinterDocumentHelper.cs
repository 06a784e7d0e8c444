/*
 * Turns a builder's finished text into an A4 DevExpress report with 10 mm margins. The text is
 * split at form feeds, and each page is loaded as plain text into a Consolas 8 rich text control
 * in its own table row, with spacer rows forcing each page onto a new sheet.
 */
using System;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Drawing.Printing;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;

namespace Zalledor.Services.Printing.MatrixPrinter
{
    static class MatrixPrinterDocumentHelper
    {
        public static XtraReport CreateReport(MatrixPrinterDocumentBuilder document)
        {
            var report = new XtraReport();
            report.ReportUnit = ReportUnit.TenthsOfAMillimeter;
            report.PrintingSystem.PageSettings.PaperKind = PaperKind.A4;
            report.Margins = new Margins(100, 100, 100, 100);
            var detail = new DetailBand();
            report.Bands.Add(detail);

            // Text with no form feed gives a single page.
            string[] formPages = document.Result.Split('\x0c');
            int contentWidth = report.PageWidth - report.Margins.Left - report.Margins.Right;

            var table = new XRTable();
            detail.Controls.Add(table);
            table.WidthF = contentWidth;

            for (int i = 0; i < formPages.Length; i++)
            {
                if (i > 0)
                {
                    var breake = new XRTableRow();
                    table.Rows.Add(breake);
                    var breakeCell = new XRTableCell();
                    // Sized just before printing, when the row's position is known: the cell fills
                    // the rest of the current sheet, so the next page's text starts at a top. With
                    // content height 2770 and the row at 3000, 3000 % 2770 is 230, so the cell is
                    // 2540 high and ends at 5540.
                    breakeCell.BeforePrint += (sender, e) =>
                        {
                            XRTableCell senderCell = (XRTableCell)sender;
                            XRTableRow senderRow = (XRTableRow)senderCell.Parent;
                            float pageContentHeight = report.PageHeight - report.Margins.Top - report.Margins.Bottom;
                            float cellHeight = pageContentHeight - senderRow.LocationF.Y % pageContentHeight;
                            senderCell.HeightF = cellHeight;
                        };
                    breake.Cells.Add(breakeCell);
                }

                var row = new XRTableRow();
                table.Rows.Add(row);
                var cell = new XRTableCell();
                row.Cells.Add(cell);
                cell.WidthF = contentWidth;

                var rich = new XRRichText();
                cell.Controls.Add(rich);
                rich.Font = new Font("Consolas", 8);
                rich.WidthF = contentWidth;
                Stream resultStream = GenerateStreamFromString(formPages[i]);
                rich.LoadFile(resultStream, XRRichTextStreamType.PlainText);
            }
            return report;
        }

        /// <summary>
        /// Disposing the StreamWriter also closes the MemoryStream, so its bytes are copied into a
        /// new open stream for LoadFile; ToArray still works on a closed MemoryStream.
        /// </summary>
        private static Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(s);
                writer.Flush();
            }
            return new MemoryStream(stream.ToArray());
        }
    }
}
