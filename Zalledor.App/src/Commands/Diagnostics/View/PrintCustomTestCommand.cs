/*
 * Developer command that previews several print tasks at once, each built from a different kind of
 * print source. GetTests lazily yields four tasks: a record source with a second record attached,
 * an object source from an in-memory model, a list-report source, and a PDF file made by exporting
 * a list report to XLSX and converting it. ToArray in Execute runs all of that work, including
 * writing the temp files, before the preview opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Services.Office;
using Zalledor.Services.Printing;
using Zalledor.Services.Reports;
using Zalledor.UI;
using Zalledor.UI.Reports;
using FenraNix.Reports.UI;
using FenraNix.UI;
using PathHelper = Zalledor.AllarenPathHelper;

namespace Zalledor.App.Commands.Diagnostics.View
{
    [AllarenAppCommandExport]
    class PrintCustomTestCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => Names.PrintCustomTestCommand_Caption_Print_Custom;
        public override object Image => AllarenIcons.Printer;
        public override float Order => 0F;
        public override IUICommandStatus Status => base.GetStatusForAllarenDevelopers();

        public override void Execute()
        {
            // ToArray runs the whole iterator first, so an exception while building any task stops
            // the command before the preview opens.
            PrintingUIManager.ShowPrintPreview(GetTests().ToArray());
        }

        private IEnumerable<PrintTask> GetTests()
        {
            var id1 = 109;
            var id2 = 110;

            var task = new PrintTask(PrintSource.CreateRecordSource(Internal.Enums.eDataType.Kartotekowe, id1));
            var subtask = new PrintTask(PrintSource.CreateRecordSource(Internal.Enums.eDataType.Kartotekowe, id2));

            // The second record is attached to the first task instead of being yielded, so only
            // one record task reaches the preview.
            task.Attachments.Add(subtask);

            yield return task;

            // An in-memory object with test values; creating it also creates its List view of
            // "Zdarzenia" through the property initializer.
            var model = new Model
            {
                Kod = "Testowy kod",
                Nazwa = "Testowa nazwa"
            };

            var source2 = PrintSource.CreateObjectSource(model);
            yield return new PrintTask(source2);

            // Two separate views of "Zlecenia" are created: this one is printed as a list report,
            // and the next one is only exported.
            var list1 = ListReportManager.CreateListReportView("Zlecenia");
            var source3 = ListReportPrintingManager.CreatePrintSource(list1);
            yield return new PrintTask(source3);

            var list2 = ListReportManager.CreateListReportView("Zlecenia");
            // Each temp name carries the extension its step expects: the XLSX export writes path1,
            // and the PDF conversion reads it and writes path2.
            var path1 = PathHelper.GetTempFileName(".xlsx");
            ListReportPrintingManager.ExportToXlsx(list2, path1);

            var path2 = PathHelper.GetTempFileName(".pdf");
            PdfManager.ExportToPdf(path1, path2);

            // The last task prints the converted PDF file from disk.
            var source4 = PrintSource.CreateFilePrintSource(path2);
            yield return new PrintTask(source4);
        }

        private class Model
        {
            public string Kod { get; set; }
            public string Nazwa { get; set; }

            /// <summary>
            /// Get-only and initialized once per Model instance when the object is constructed.
            /// </summary>
            public ListReportView List { get; } = ListReportManager.CreateListReportView("Zdarzenia");
        }
    }
}
