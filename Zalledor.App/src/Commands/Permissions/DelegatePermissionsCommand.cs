/*
 * A command in the permissions group that opens the permission-delegation dialog. Its icon shows
 * whether the real logged-in user has delegated their permissions to someone.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Identity;
using Zalledor.UI;
using FenraNix.UI;
using FenraNix.UI.Drawing;

namespace Zalledor.App.Commands.Permissions
{
    [AllarenAppCommandExport]
    internal class DelegatePermissionsCommand: AllarenAppCommand, IAllarenAppCommandWithAutoRefresh
    {
        /// <summary>
        /// Starts with the no-delegation icon until Refresh has run.
        /// </summary>
        private object _icon = AllarenIcons.UserPermissionsNone;


        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.Uprawnienia;

        public override string Caption => Names.DelegatePermissionsCommand_Caption_Delegowane_uprawnien;
        public override object Image => this._icon;

        public override float Order => 1;

        #endregion


        #region Methods

        public void Refresh()
        {
            // Looks up the real user rather than the current one, so the icon shows that person's
            // delegation even while another user's permissions are taken. Any ID above zero counts
            // as delegated.
            var icon = UserManager.GetUser(AllarenAppContext.RealUserID).DelegatedPermissionsForUserID > 0 ? AllarenIcons.UserPermissionsGiven : AllarenIcons.UserPermissionsNone;
            if (this._icon != icon)
            {
                this._icon = icon;
                // The change notification is raised only when the icon actually switches, so
                // repeated refreshes with no change raise nothing.
                this.OnCommandChanged();
            }
        }
        public override void Execute() => DialogManager.ShowDialog("DelegujUprawnieniaD", null);

        #endregion
    }
}
