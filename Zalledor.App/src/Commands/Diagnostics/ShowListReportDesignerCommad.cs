/*
 * Service-only command that opens the designer for company list reports.
 */
using Zalledor.App.Attributes;
using Zalledor.UI.Reports;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    /// <summary>
    /// Exported with the list-report export attribute rather than the general command export most
    /// siblings use.
    /// </summary>
    [AllarenAppListReportCommandExport]
    public class ShowListReportDesignerCommad : AllarenAppListReportCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => Resources.Names.ManageCompanyReportsUnit;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        /// <summary>
        /// CompanyUnitManager must be a ListReportUnitManagerWithDesigner; any other type throws
        /// InvalidCastException.
        /// </summary>
        public override void Execute()
            => ((ListReportUnitManagerWithDesigner)ListReportManager.CompanyUnitManager).ShowDesigner();
    }
}
