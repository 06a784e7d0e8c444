using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using FenraNix.Reports.Data;
using FenraNix.Reports.Settings;
using FenraNix.Reports.UI;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;
using Zalledor.Services.Printing;
using Zalledor.Services.Printing.AllarenDocuments;
using Zalledor.UI.Reports.Commands;

namespace Zalledor.Services.Reports
{
    /// <summary>
    /// What a list gives to print: the list as it is shown (its columns over all its rows), or its
    /// records for a print template.
    /// </summary>
    public static class ListReportPrintingManager
    {
        private const int FontSize = 10;

        /// <summary>
        /// A document with one table: a header row of the list's column captions, then a row per
        /// record with the values as the list holds them.
        /// </summary>
        public static PrintDocument CreatePrintSourceFromControl(ListReportControlInfo info)
        {
            // A list with no column of its own takes the columns of its view, as its grid does.
            var list = info.Component.List;
            if (list.Context.SectionData.Count == 0)
                foreach (var column in ((ICustomItemTypeColumnsDescriptorProvider)list).GetTypeColumnsDescriptor().Columns.Where(x => x.Column.CustomColumnProvider == null))
                    column.Column.PrepareContext(new DataSourceContext(list));
            var data = info.Component.GetDataSource();
            data.LoadAll();
            var columns = ((ITypedList)data).GetItemProperties(null).Cast<PropertyDescriptor>()
                .Where(x => x.Attributes[typeof(ObsoleteAttribute)] == null)
                .ToList();

            var table = new VpdTable { Title = info.Component.ToString() };
            foreach (var column in columns)
                table.Columns.Add(new VpdTableColumn { OrginName = column.Name, OrginIndex = table.Columns.Count, HasData = true });

            var header = new VpdTableRow();
            foreach (var column in columns)
                header.Cells.Add(CreateCell(column.DisplayName, FontStyle.Bold));
            table.Rows.Add(header);

            foreach (var record in data)
            {
                var row = new VpdTableRow();
                foreach (var column in columns)
                    row.Cells.Add(CreateCell(Convert.ToString(column.GetValue(record)) ?? string.Empty, FontStyle.Regular));
                table.Rows.Add(row);
            }

            // Margins in millimetres.
            var document = new VpdDocument { PageMargin = new System.Drawing.Printing.Margins(10, 10, 10, 10) };
            document.Style.FontSize = FontSize;
            document.Content.Tables.Add(table);
            return PrintDocument.CreateAllarenDocument(document);
        }

        /// <summary>
        /// The list as it is shown (see CreatePrintSourceFromControl), to print.
        /// </summary>
        public static PrintSource CreatePrintSource(ListReportView list) => new PrintSource(CreatePrintSourceFromControl(new ListReportControlInfo(new ReportComponent(list.Context), list)));

        /// <summary>
        /// The list as it is shown, written as an Excel sheet.
        /// </summary>
        public static void ExportToXlsx(ListReportView list, string fileName)
        {
            using (var document = CreatePrintSourceFromControl(new ListReportControlInfo(new ReportComponent(list.Context), list)))
                document.Export(PrintDocumentExportFormat.Xlsx, fileName);
        }

        private static VpdTableCell CreateCell(string value, FontStyle fontStyle)
        {
            var cell = new VpdTableCell { ElementType = VpdElementType.String, Value = value, AllowBreakLine = true };
            cell.Style.FontSize = FontSize;
            cell.Style.FontStyle = fontStyle;
            return cell;
        }

        /// <summary>
        /// The records of the list the context describes, loaded whole: the source a print
        /// template binds its fields to.
        /// </summary>
        public static ListReportDataSource CreateTemplatePrintSource(ListReportContext context)
        {
            var data = new ReportComponent(context).GetDataSource();
            data.LoadAll();
            return data;
        }
    }
}
