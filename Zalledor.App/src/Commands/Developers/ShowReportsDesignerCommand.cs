/*
 * Opens the report designer for developers, from both the main area and the control panel. Execute
 * casts the primary unit manager to the designer-capable type, so it throws InvalidCastException
 * when that manager is of any other type.
 */
using System;
using FenraNix.UI;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using Zalledor.UI.Reports;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.ControlPanel)]
    class ShowReportsDesignerCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => Names.ReportsDesigner;
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        public override void Execute() => ((ListReportUnitManagerWithDesigner)ListReportManager.PrimaryUnitManager).ShowDesigner();
    }
}
