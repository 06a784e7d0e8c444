/*
 * Status-bar command that mirrors the first registered DbPingService. While that service is
 * running, the command is shown with the service's summary as its caption; otherwise it is hidden
 * with no caption. Executing the command resets the service's collected info.
 */
using System;
using System.Linq;
using Zalledor.App.Attributes;
using Zalledor.Services.Net;
using Zalledor.UI;
using ELMEVEX.Threading;
using FenraNix.UI;

namespace Zalledor.App.Commands.StatusBar
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Status)]
    class PingCommand : AllarenAppCommand, IAllarenAppCommandWithAutoRefresh
    {
        IUICommandStatus m_status = UICommandStatus.UnavailableHidden;
        string m_caption;

        public override Guid GroupId => AllarenAppCommandGroupIds.Status;
        public override string Caption => m_caption;
        public override object Image => null;

        public override float Order => 2;
        public override IUICommandStatus Status => m_status;

        public void Refresh()
        {
            var status = (IUICommandStatus)UICommandStatus.UnavailableHidden;
            string caption = null;

            var service = Service.Services.FirstOrDefault(x => x is DbPingService) as DbPingService;
            if (service != null && service.IsRunning)
            {
                status = UICommandStatus.Available;
                caption = service.Info.Summary;
            }

            // Notifies only when the status or the caption actually changed, so identical
            // refreshes raise nothing.
            if (m_status != status || m_caption != caption)
            {
                m_status = status;
                m_caption = caption;
                OnCommandChanged();
            }
        }

        public override void Execute()
        {
            // Does nothing when no DbPingService is registered. Unlike Refresh, it does not check
            // whether the service is running.
            if (Service.Services.FirstOrDefault(x => x is DbPingService) is DbPingService service)
                service.ResetInfo();
        }
    }
}
