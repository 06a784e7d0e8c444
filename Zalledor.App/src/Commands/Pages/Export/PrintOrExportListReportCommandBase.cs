/*
 * Four list-report commands for the export tab: two export the current report to a spreadsheet and
 * two open a print preview. Each acts on the ReportInfo supplied by its base class. The two
 * spreadsheet commands differ in the flag passed to ListReportManager.ExportReportControl, and the
 * plain one also swaps the thread cultures around the call. The two print commands differ in
 * whether the print source is built from the on-screen control or from the grid context with a
 * template. The print pair use order 0 and the export pair order 1, so printing sorts ahead of
 * export within the group.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Services.Printing;
using Zalledor.Services.Reports;
using Zalledor.UI;
using Zalledor.UI.Reports;
using System.Drawing;

namespace Zalledor.App.Commands.Pages.Export
{
    [AllarenAppListReportCommandExport]
    public class ExportListReportToExcelAsWysiwygCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.ZakladkaEksport;

        public override string Caption => Names.ExportListReportToExcelCommand_Caption_Export_do_Arkusza + " (WYSIWYG)";
        public override object Image => AllarenIcons.ExortExcel;

        public override float Order => 1;

        #endregion


        #region Methods

        /// <summary>
        /// Passes true to ExportReportControl, while the plain export passes false, and runs with
        /// the current cultures unchanged.
        /// </summary>
        public override void Execute() => ListReportManager.ExportReportControl(this.ReportInfo, true);

        #endregion
    }

    [AllarenAppListReportCommandExport]
    public class ExportListReportToExcelCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.ZakladkaEksport;

        public override string Caption => Names.ExportListReportToExcelCommand_Caption_Export_do_Arkusza;
        public override object Image => AllarenIcons.ExortExcel;

        public override float Order => 1;

        #endregion


        #region Methods

        public override void Execute()
        {
            // Both cultures are captured before they are replaced, so the finally block can put
            // back the exact same objects even when the export throws.
            var cultureSaved = System.Globalization.CultureInfo.CurrentCulture;
            var cultureUiSaved = System.Globalization.CultureInfo.CurrentUICulture;

            try
            {
                // Replaces both cultures with new objects created from the same names, so the
                // export runs on the culture's standard settings instead of any property changes
                // made on the saved objects; for example, pl-PL stays pl-PL.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(cultureSaved.Name);
                System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo(cultureUiSaved.Name);

                ListReportManager.ExportReportControl(this.ReportInfo, false);
            }
            finally
            {
                // Restores the original culture objects whether or not the export succeeded.
                System.Globalization.CultureInfo.CurrentCulture = cultureSaved;
                System.Globalization.CultureInfo.CurrentUICulture = cultureUiSaved;
            }
        }

        #endregion
    }

    [AllarenAppListReportCommandExport]
    public class PrintOrExportListReportCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.ZakladkaEksport;

        public override string Caption => Names.PrintOrExportListReportCommand_Caption_Drukuj_lub_eksportuj;
        public override object Image => AllarenIcons.Printer;

        public override float Order => 0;

        #endregion


        #region Methods

        /// <summary>
        /// Builds the print source from the report control in its current state and hands it to the
        /// print preview.
        /// </summary>
        public override void Execute() => PrintingUIManager.ShowPrintPreview(ListReportPrintingManager.CreatePrintSourceFromControl(this.ReportInfo));

        #endregion
    }

    [AllarenAppListReportCommandExport]
    public class PrintOrExportListReportWithTemplateCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.ZakladkaEksport;

        public override string Caption => Names.PrintOrExportListReportWithTemplateCommand_Caption_Drukuj_lub_eksportuj_z_szablonu;
        public override object Image => AllarenIcons.Printer;

        public override float Order => 0;

        #endregion


        #region Methods

        /// <summary>
        /// Builds a template-based print source from only the grid context of ReportInfo, instead
        /// of from the report control.
        /// </summary>
        public override void Execute() => PrintingUIManager.ShowPrintPreview(ListReportPrintingManager.CreateTemplatePrintSource(this.ReportInfo.GridContext));

        #endregion
    }
}
