namespace Zalledor.Services.Printing.Commands
{
    internal class ReportDesignerSaveEventArgs
    {
        private DevExpress.XtraReports.UI.XtraReport m_report;

        internal ReportDesignerSaveEventArgs(DevExpress.XtraReports.UI.XtraReport report)
        {
            // A report is required because SaveTemplate writes its layout.
            AllarenGuard.ArgumentNotNull(report, nameof(report));
            m_report = report;
        }

        public void SaveTemplate(string fileName)
        {
            m_report.SaveLayoutToXml(fileName);
        }
    }

    /// <summary>
    /// Takes over only SaveFile and SaveFileAs; every other command falls through to the
    /// next handler.
    /// </summary>
    internal class ReportDesignerSaveCommandHandler : DevExpress.XtraReports.UserDesigner.ICommandHandler
    {
        public DevExpress.XtraReports.UserDesigner.XRDesignPanel Panel { get; private set; }
        public ReportDesignerSaveEventHandler OnSaveReport { get; private set; }
        public ReportDesignerSaveCommandHandler(DevExpress.XtraReports.UserDesigner.XRDesignPanel AXRDesignPanel, ReportDesignerSaveEventHandler onSaveReport)
        {
            Panel = AXRDesignPanel;
            OnSaveReport = onSaveReport;
        }
        public bool CanHandleCommand(DevExpress.XtraReports.UserDesigner.ReportCommand command, ref bool useNextHandler)
        {
            // useNextHandler is true for all other commands, so this handler claims exactly the
            // two listed ones.
            useNextHandler = command != DevExpress.XtraReports.UserDesigner.ReportCommand.SaveFile && command != DevExpress.XtraReports.UserDesigner.ReportCommand.SaveFileAs;
            return !useNextHandler;
        }
        public void HandleCommand(DevExpress.XtraReports.UserDesigner.ReportCommand command, object[] args)
        {
            // Save As still writes to a user-chosen file through the panel; Save is routed to
            // the host callback.
            if (command == DevExpress.XtraReports.UserDesigner.ReportCommand.SaveFileAs)
                Panel.SaveReportAs();
            else
            {
                OnSaveReport.Invoke(this, new ReportDesignerSaveEventArgs(Panel.Report));
                // Marking the report saved keeps the designer from prompting about unsaved changes
                // on close.
                Panel.ReportState = DevExpress.XtraReports.UserDesigner.ReportState.Saved;
            }
        }
    }

    internal delegate void ReportDesignerSaveEventHandler(object sender, ReportDesignerSaveEventArgs e);
}
