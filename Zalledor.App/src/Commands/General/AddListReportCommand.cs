/*
 * Menu command that opens the report page list as a view dialog. It is registered twice, once by
 * default and once for AllarenAppElementUsage.AccessOption.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;
using Zalledor.UI.Reports.ViewModels;
using System;

namespace Zalledor.App.Commands.General
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.AccessOption)]
    internal class AddListReportCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Podstawowe;
        public override string Caption => Names.ReportsPages;
        public override object Image => AllarenIcons.ListReport;
        /// <summary>
        /// Siblings in the same group use Order 1 and 3, so this value sets its place among them.
        /// </summary>
        public override float Order => 2;

        public override void Execute()
        {
            AllarenUIManager.ShowViewDialog<ReportPageListViewModel>();
        }
    }
}
