/*
 * A command that lets the real logged-in user take on the permissions of a user who delegated to
 * them. Refresh enables it only when at least one user's delegation points at the real user.
 * Execute shows a dialog built from the nested view model, whose list holds the real user plus
 * those delegators. On confirmation it switches to the chosen user through
 * AllarenApp.TakeUserPermissions.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Identity;
using Zalledor.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.App.Commands.Permissions
{
    [AllarenAppCommandExport]
    internal class ShowDelegatedUserPermissionsCommand: AllarenAppCommand, IAllarenAppCommandWithAutoRefresh
    {
        #region Fields

        /// <summary>
        /// Unavailable until Refresh finds a user who delegated to the real user.
        /// </summary>
        private IUICommandStatus _status = UICommandStatus.Unavailable;

        #endregion


        #region Properties

        public override Guid GroupId => AllarenAppCommandGroupIds.Uprawnienia;

        public override string Caption => Names.ShowDelegatedUserPermissionsCommand;
        public override object Image => AllarenIcons.UserPermissionsTaken;
        public override float Order => 0;
        public override IUICommandStatus Status => this._status;

        #endregion


        #region Methods

        public void Refresh()
        {
            // Scans all users for one whose delegation target is the real user. The current user
            // ID plays no part, so the result does not change while another user's permissions are
            // active.
            var status = Zalledor.Identity.UserManager.Users.Any(x => x.DelegatedPermissionsForUserID == AllarenAppContext.RealUserID) ? UICommandStatus.Available : UICommandStatus.Unavailable;
            if (this._status != status)
            {
                this._status = status;
                this.OnCommandChanged();
            }
        }
        public override void Execute()
        {
            var model = new TakeUserPermissionsViewModel();
            // Any dialog result other than true, including null, ends the command without
            // switching.
            using (var window = AllarenUIManager.CreateDynamicWindow(model))
                if (window.ShowDialog() != true)
                    return;

            // Skips the switch when nothing was picked or the chosen user is already the current
            // one. Picking the real user while acting for a delegator switches back to the real
            // user's own permissions.
            if (model.UserId != null && model.UserId != AllarenAppContext.UserID)
                AllarenApp.TakeUserPermissions(model.UserId.Value);
        }

        #endregion


        [UIDisplay(typeof(Resources.Models))]
        [UIWindowLayout(MinWidth = 350, MinHeight = 115)]
        [UIController]
        class TakeUserPermissionsViewModel
        {
            #region Fields

            /// <summary>
            /// Filled on first read and then reused, so the user list is queried once per view
            /// model.
            /// </summary>
            private IList<User> _userDataSource;

            #endregion


            #region Properties

            [UILayout(0)]
            [UIDictionary("UserDataSource", DisplayMember = "FullName", ValueMember = "Id")]
            public int? UserId { get; set; }

            [Browsable(false)]
            public IList<User> UserDataSource => this._userDataSource ?? (this._userDataSource = (from x in Zalledor.Identity.UserManager.Users
                                                                                                  where x.Id == AllarenAppContext.RealUserID || x.DelegatedPermissionsForUserID == AllarenAppContext.RealUserID
                                                                                                  orderby x.FullName
                                                                                                  select x).ToList());

            #endregion


            #region Constructors

            public TakeUserPermissionsViewModel()
            {
                // When the user is on their own permissions, the first entry that is not the
                // current user is preselected; for example, with real and current both 5, it picks
                // the first Id other than 5. When acting for someone else, the real user is
                // preselected. With no match, UserId stays null.
                this.UserId = this.UserDataSource
                    .FirstOrDefault(x => AllarenAppContext.RealUserID == AllarenAppContext.UserID ? x.Id != AllarenAppContext.UserID : x.Id == AllarenAppContext.RealUserID)
                    ?.Id;
            }

            #endregion


            #region Methods

            /// <summary>
            /// Take and Cancel have empty bodies; Execute decides what happens from the dialog
            /// result alone.
            /// </summary>
            public void Take()
            {
            }
            [UIDisplay(typeof(Zalledor.UI.Core.Resources.Names))]
            public void Cancel()
            {
            }

            public override string ToString() => Names.ShowDelegatedUserPermissionsCommand;

            #endregion
        }
    }
}
