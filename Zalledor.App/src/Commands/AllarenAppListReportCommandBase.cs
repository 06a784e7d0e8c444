/*
 * Command base that builds list-report info from the report component shown in the owning desktop
 * window, or else from the owner itself when that is a report component. A result is cached once
 * found, while null is not cached and is retried on the next read.
 */
using Zalledor.UI.Reports.Commands;
using FenraNix.Reports.UI;

namespace Zalledor.App.Commands
{
    public abstract class AllarenAppListReportCommandBase : AllarenAppCommand
    {
        private ListReportControlInfo _reportInfo;
        protected ListReportControlInfo ReportInfo
        {
            get
            {
                if (_reportInfo == null)
                {
                    if (DesktopWindow?.Content is ReportComponent c)
                        _reportInfo = new ListReportControlInfo(c, c);
                    else if (Owner is ReportComponent c2)
                        _reportInfo = new ListReportControlInfo(c2, c2);
                }
                return _reportInfo;
            }
        }
    }
}
