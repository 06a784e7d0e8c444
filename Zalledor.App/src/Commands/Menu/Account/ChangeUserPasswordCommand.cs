/*
 * Account-menu command that opens the ZmianaHaslaPracownika dialog. It passes the current
 * AllarenAppContext.UserID, converted to a string, as the dialog argument.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;
using System;

namespace Zalledor.App.Commands.Menu.Account
{
    [AllarenAppCommandExport]
    internal class ChangeUserPasswordCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuKonto;
        public override string Caption => Names.ChangeUserPasswordCommand_Caption_Zmiana_hasla;
        public override object Image => null;
        public override float Order => 3;

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.ZmianaHaslaPracownika, AllarenAppContext.UserID.ToString());
        }
    }
}
