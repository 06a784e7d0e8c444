/*
 * Second command in its group, opening the menu from MUserWorkUIHelper.ShowNewWorkMenu. Like the
 * start command, it relies only on the base class checks for its status.
 */
using System;
using Zalledor.Modules.Users.Unmanaged;
using Zalledor.UI;

namespace Zalledor.App.Commands.UserWork
{
    [Attributes.AllarenAppCommandExport]
    internal class StartWorkOnNewTaskCommand : UserWorkCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Czasozliczarka;
        public override string Caption => Resources.Names.StartWorkOnNewTaskCommand_Caption_Praca_na_nowym_zdarzeniu;
        public override object Image => AllarenIcons.PlayPlus;
        public override float Order => 1;

        public override void Execute()
            => MUserWorkUIHelper.ShowNewWorkMenu();
    }
}
