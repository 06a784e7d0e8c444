/*
 * Quick-access command with a white globe icon that opens the settings dialog of the first
 * registered ApiService. Its status comes from the base class's service-status helper.
 */
using System;
using System.Linq;
using Zalledor.App.Attributes;
using Zalledor.Services.Web.API;
using Zalledor.UI;
using ELMEVEX.Threading;
using FenraNix.UI;
using FenraNix.UI.Drawing;

namespace Zalledor.App.Commands.QuickAccess
{
    [AllarenAppCommandExport]
    class ApiQuickCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.SzybkiDostep;
        public override string Caption => "API";
        public override object Image => new UIIconWithColor(AllarenAwesomeIcons.Globe, UIColors.White);
        public override IUICommandStatus Status => base.GetStatusForAllarenService();
        public override float Order => 25;

        public override void Execute()
        {
            // If no ApiService is registered, service is null and the null-conditional call makes
            // Execute do nothing.
            var service = Service.Services.OfType<ApiService>().FirstOrDefault();

            service?.ShowSettingsDialog();
        }
    }
}
