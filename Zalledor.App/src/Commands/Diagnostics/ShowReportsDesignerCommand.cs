/*
 * Opens the designer for the company list-report unit, making the same call as the list-report
 * designer command but under the general command export.
 */
using Zalledor.App.Attributes;
using Zalledor.UI.Reports;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowReportsDesignerCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => ResourcesClasses.Names.ReportsDesigner;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        /// <summary>
        /// The cast requires CompanyUnitManager to be a ListReportUnitManagerWithDesigner;
        /// otherwise InvalidCastException is thrown.
        /// </summary>
        public override void Execute() => ((ListReportUnitManagerWithDesigner)ListReportManager.CompanyUnitManager).ShowDesigner();
    }
}
