/*
 * Opens the record that the user's current work belongs to. It is offered only while WorkManager
 * reports a current work for the logged-in user.
 */
using System;
using Zalledor.Data.DB;
using Zalledor.Modules.Users.Unmanaged;
using Zalledor.Modules.Users.Works;
using Zalledor.UI;

namespace Zalledor.App.Commands.UserWork
{
    [Attributes.AllarenAppCommandExport]
    internal class ShowCurrentWorkTaskCommand : UserWorkCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Czasozliczarka;
        public override string Caption => Resources.Names.ShowCurrentWorkTaskCommand_Caption_Obiekt_nadrzedny_pracy;
        public override object Image => AllarenIcons.Task;
        public override float Order => 4;

        protected override bool IsAvailale => WorkManager.GetUserCurrentWork(AllarenAppContext.UserID) != null;

        public override void Execute()
        {
            // This lookup uses a different helper from the availability check, so a null result is
            // still guarded.
            var record = MUserWorkHelper.GetCurrentWorkFor();
            if (record != null)
                AllarenUIManager.ShowRecord(record);
        }
    }
}
