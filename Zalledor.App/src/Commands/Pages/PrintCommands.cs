/*
 * Two list-report commands in the functions tab. One reloads the report's list through its
 * ReportInfo, and the other opens the charts view for that report through ListReportManager.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using Zalledor.UI.Reports;
using Zalledor.Services.Reports;
using Zalledor.Services.Printing;

namespace Zalledor.App.Commands.Pages
{
    [AllarenAppListReportCommandExport]
    public class RefreshListReportCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.ZakladkaFunkcje;

        public override string Caption => Names.Refresh;
        public override object Image => AllarenIcons.Refresh;

        /// <summary>
        /// Orders 999 and 998 place refresh last in the group and charts just before it.
        /// </summary>
        public override float Order => 999;

        #endregion


        #region Methods

        /// <summary>
        /// Delegates to ReportInfo, which holds the list this command acts on.
        /// </summary>
        public override void Execute() => this.ReportInfo.RefreshList();

        #endregion
    }

    [AllarenAppListReportCommandExport]
    public class ShowListReportChartsCommand: AllarenAppListReportCommandBase
    {
        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.ZakladkaFunkcje;

        public override string Caption => Names.Charts;
        public override object Image => AllarenIcons.Chart;

        public override float Order => 998;

        #endregion


        #region Methods

        public override void Execute() => ListReportManager.ShowReportControlCharts(this.ReportInfo);

        #endregion
    }
}
