/*
 * First command in its group, opening the start-work dialog. It has no availability rule of its
 * own, so it shows whenever the base class checks pass.
 */
using System;
using Zalledor.Modules.Users.Unmanaged;
using Zalledor.UI;

namespace Zalledor.App.Commands.UserWork
{
    [Attributes.AllarenAppCommandExport]
    internal class StartWorkCommand : UserWorkCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Czasozliczarka;
        public override string Caption => Resources.Names.StartWorkCommand_Caption_Rozpoczecie_pracy;
        public override object Image => AllarenIcons.Play;
        public override float Order => 0;

        public override void Execute()
            => MUserWorkUIHelper.ShowStartWorkDialog();
    }
}
