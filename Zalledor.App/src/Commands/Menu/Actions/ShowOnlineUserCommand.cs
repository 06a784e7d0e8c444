/*
 * Actions-menu command that opens the ZalogowaniUzytkownicyD dialog. It derives from
 * AllarenAppCommandWithAutoRefresh and takes its Status from
 * eUPRAWNIENIA.PracownikMonitorowanieUzytkownikow, where the other commands use
 * ePracownikUprawnienie values.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Actions
{
    [AllarenAppCommandExport]
    internal class ShowOnlineUserCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuDzialania;
        public override string Caption => Names.ShowOnlineUserCommand_Caption_Zalogowani_uzytkownicy;
        public override object Image => AllarenIcons.Users;
        public override float Order => 0;
        public override IUICommandStatus Status => base.GetStatusFromPermission(eUPRAWNIENIA.PracownikMonitorowanieUzytkownikow, true);

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ZalogowaniUzytkownicyD);
        }
    }
}
