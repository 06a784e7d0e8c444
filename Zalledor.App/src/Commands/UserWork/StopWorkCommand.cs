/*
 * Ends the user's current work by calling MUserWorkUIHelper.Stop with false. On top of the base
 * class checks, it is available only while WorkManager reports a current work for the logged-in
 * user.
 */
using System;
using Zalledor.Modules.Users.Unmanaged;
using Zalledor.Modules.Users.Works;
using Zalledor.UI;

namespace Zalledor.App.Commands.UserWork
{
    [Attributes.AllarenAppCommandExport]
    internal class StopWorkCommand : UserWorkCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Czasozliczarka;
        public override string Caption => Resources.Names.StopWorkCommand_Caption_Zakonczenie_pracy;
        public override object Image => AllarenIcons.Stop;
        public override float Order => 2;

        protected override bool IsAvailale => WorkManager.GetUserCurrentWork(AllarenAppContext.UserID) != null;

        public override void Execute()
            => MUserWorkUIHelper.Stop(false);
    }
}
