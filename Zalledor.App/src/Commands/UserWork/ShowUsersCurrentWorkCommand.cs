/*
 * Opens the dialog named "AktualnePraceD". Its availability comes only from the base class license
 * and setting checks.
 */
using System;
using Zalledor.UI;

namespace Zalledor.App.Commands.UserWork
{
    [Attributes.AllarenAppCommandExport]
    internal class ShowUsersCurrentWorkCommand : UserWorkCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Czasozliczarka;
        public override string Caption => Resources.Names.ShowUsersCurrentWorkCommand_Caption_Aktualnie_wykonywane_prace;
        public override object Image => AllarenIcons.CurrentWorks;
        public override float Order => 5;

        public override void Execute()
            => DialogManager.ShowDialog("AktualnePraceD");
    }
}
