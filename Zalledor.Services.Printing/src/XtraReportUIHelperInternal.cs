/*
 * Edits a report layout held as a string by round-tripping it through a temporary layout file, and
 * previews an image as a one-page report. The public ShowReportDesigner writes any existing
 * content to the temp file, runs the private overload with a save callback that writes the
 * designer's report back to that same file, then reads the file into the ref argument and deletes
 * it. The private overload arranges dock panels, hooks the save command handler as each design
 * panel loads, opens the report modally and disposes the form and report afterwards.
 * ShowImagePreview wraps the image in a report with a single detail band.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Zalledor.Services.Printing.Commands;

namespace Zalledor.Services.Printing
{
    /// <summary>
    /// DevExpress Printing helper class
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class XtraReportUIHelperInternal
    {
        #region Public Methods

        /// <summary>
        /// Show a <see cref="DevExpress.XtraReports.UserDesigner.XRDesignForm"/> to edit a report template
        /// </summary>
        /// <param name="dataSource">Data source of the report to edit</param>
        /// <param name="templateContent">Content of the template to edit. <see cref="string.Empty"/> for new template.</param>
        public static void ShowReportDesigner(object dataSource, ref string templateContent)
        {
            // One path is shared by the initial write, the save callback and the final read, so
            // all three must use this same variable.
            var tmp = AllarenPathHelper.GetTempFileName("repx");
            try
            {
                // The local function captures tmp, so each Save in the designer overwrites the
                // file with the current layout and the read below picks up the last save.
                void sv(object s, ReportDesignerSaveEventArgs e) => e.SaveTemplate(tmp);
                if (string.IsNullOrEmpty(templateContent))
                    ShowReportDesigner(dataSource, null, sv);
                else
                {
                    // The private overload loads layouts only from a path, so existing content has
                    // to be on disk first.
                    System.IO.File.WriteAllText(tmp, templateContent);
                    ShowReportDesigner(dataSource, tmp, sv);
                }
                // If the user never saves an existing template, the file still holds the input and
                // templateContent comes back unchanged.
                if (System.IO.File.Exists(tmp))
                    templateContent = System.IO.File.ReadAllText(tmp);
            }
            finally
            {
                // Deletion errors are swallowed so cleanup cannot hide the result or replace an
                // exception from the try block.
                try { if (System.IO.File.Exists(tmp)) System.IO.File.Delete(tmp); }
                catch { }//nevermind
            }
        }
        private static void ShowReportDesigner(object dataSource, string templateFilePath, ReportDesignerSaveEventHandler onSaveReport)
        {
            var designer = new DevExpress.XtraReports.UserDesigner.XRDesignForm();
            designer.SetWindowVisibility(DevExpress.XtraReports.UserDesigner.DesignDockPanelType.FieldList, false);
            designer.SetWindowVisibility(DevExpress.XtraReports.UserDesigner.DesignDockPanelType.FieldList, true);
            // Error list and group-and-sort panels collapse to auto-hide, while the field list and
            // property grid are placed first and second by Index.
            var panel = designer.DesignDockManager.Panels.FirstOrDefault(x => x is DevExpress.XtraReports.UserDesigner.ErrorListDockPanel);
            if (panel != null)
                panel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
            panel = designer.DesignDockManager.Panels.FirstOrDefault(x => x is DevExpress.XtraReports.UserDesigner.GroupAndSortDockPanel);
            if (panel != null)
                panel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
            panel = designer.DesignDockManager.Panels.FirstOrDefault(x => x is DevExpress.XtraReports.UserDesigner.FieldListDockPanel);
            if (panel != null)
                panel.Index = 0;
            panel = designer.DesignDockManager.Panels.FirstOrDefault(x => x is DevExpress.XtraReports.UserDesigner.PropertyGridDockPanel);
            if (panel != null)
                panel.Index = 1;
            // Runs for each loaded design panel; it fills DataSource only when the loaded report
            // has none, and registers the handler so Save goes to onSaveReport instead of the
            // panel's own save.
            designer.DesignMdiController.DesignPanelLoaded += (sender, e) =>
            {
                if (!(e.DesignerHost.GetService(typeof(DevExpress.XtraReports.UserDesigner.XRDesignPanel)) is DevExpress.XtraReports.UserDesigner.XRDesignPanel designerService))
                    return;//not required
                if (designerService.Report != null && designerService.Report.DataSource == null)
                    designerService.Report.DataSource = dataSource;//use panel data source in case it's not set
                if (onSaveReport != null)
                {
                    var cmdManager = new Zalledor.Services.Printing.Commands.ReportDesignerSaveCommandHandler(designerService, onSaveReport);
                    designerService.AddCommandHandler(cmdManager);
                }
            };
            var report = new DevExpress.XtraReports.UI.XtraReport();
            if (!string.IsNullOrWhiteSpace(templateFilePath))
            {//load template
                report.LoadLayout(templateFilePath);
                // Assigned after LoadLayout so the given data source replaces any data source
                // restored from the layout.
                report.DataSource = dataSource;//after load template
            }
            else
            {//set parameters for new template
                // New templates start in tenths of a millimetre on A4 paper, with the print
                // margins warning turned off.
                report.ReportUnit = DevExpress.XtraReports.UI.ReportUnit.TenthsOfAMillimeter;
                report.ShowPrintMarginsWarning = false;
                report.PaperKind = System.Drawing.Printing.PaperKind.A4;
                report.DataSource = dataSource;//before show report designer gui
            }
            designer.OpenReport(report);
            // When saving goes through the callback, the report wizard, band editing, variables
            // and scripts commands are hidden.
            if (onSaveReport != null)
            {
                designer.ActiveDesignPanel.SetCommandVisibility(DevExpress.XtraReports.UserDesigner.ReportCommand.VerbReportWizard, DevExpress.XtraReports.UserDesigner.CommandVisibility.None);
                designer.ActiveDesignPanel.SetCommandVisibility(DevExpress.XtraReports.UserDesigner.ReportCommand.VerbEditBands, DevExpress.XtraReports.UserDesigner.CommandVisibility.None);
                designer.ActiveDesignPanel.SetCommandVisibility(DevExpress.XtraReports.UserDesigner.ReportCommand.VariablesItem, DevExpress.XtraReports.UserDesigner.CommandVisibility.None);
                designer.ActiveDesignPanel.SetCommandVisibility(DevExpress.XtraReports.UserDesigner.ReportCommand.ScriptsItem, DevExpress.XtraReports.UserDesigner.CommandVisibility.None);
            }
            // The form and report are disposed even if the dialog throws.
            try
            {
                designer.ShowDialog();
            }
            finally
            {
                designer.Dispose();
                report.Dispose();
            }
        }

        /// <summary>
        /// Show image preview window
        /// </summary>
        /// <param name="image">Image to show</param>
        public static void ShowImagePreview(Image image)
        {
            var report = new ImageReport(image);
            report.ShowPreviewDialog();
        } 
        #endregion Public Methods

        #region Private Classes

        /// <summary>
        /// Page size minus the margins gives the picture box the whole printable area, and Squeeze
        /// shrinks larger images to fit without enlarging smaller ones.
        /// </summary>
        private class ImageReport : DevExpress.XtraReports.UI.XtraReport
        {
            private DevExpress.XtraReports.UI.DetailBand Detail { get; set; }
            public ImageReport(Image image)
            {
                Detail = new DevExpress.XtraReports.UI.DetailBand();
                Bands.Add(Detail);
                var picture = new DevExpress.XtraReports.UI.XRPictureBox
                {
                    Image = image,
                    LocationF = PointF.Empty,
                    SizeF = new SizeF(PageSize.Width - Margins.Left - Margins.Right, PageSize.Height - Margins.Top - Margins.Bottom),
                    Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze
                };
                Detail.Controls.Add(picture);
            }
        }//helper class
        #endregion Private Classes
    }
}
