/*
 * Settings command at order 6 that opens a named dialog through DialogManager.ShowDialog. It is
 * hidden when the license check HasWielowalutowosc fails.
 */
using System;

using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings
{
    [AllarenAppCommandExport]
    internal class ShowExchangeRatesCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawienia;
        public override string Caption => Names.ShowExchangeRatesCommand_Caption_Kursy_walut;
        public override object Image => null;
        public override float Order => 6f;

        public override IUICommandStatus Status
        {
            get
            {
                // A false result makes the command UnavailableHidden. Otherwise it is Available,
                // with no permission check on top.
                if (ApplicationInfo.License.HasWielowalutowosc() == false)
                    return UICommandStatus.UnavailableHidden;
                return UICommandStatus.Available;
            }
        }

        public override void Execute() => DialogManager.ShowDialog("KursyWalutD");
    }
}
