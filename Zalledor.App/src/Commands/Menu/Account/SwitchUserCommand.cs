/*
 * Asks for a login and password and switches the session to the user they identify. Execute shows
 * SelectUserViewModel in a dynamic window. SignIn stores the result of LoginUser in UserId, which
 * Execute reads after the window closes.
 */
using Zalledor.App.Attributes;
using Zalledor.Attributes;
using Zalledor.UI;
using FenraNix.UI.Annotations;
using System;
using ELMEVEX.ComponentModel;

namespace Zalledor.App.Commands.Menu.Account
{
    [AllarenAppCommandExport]
    internal class SwitchUserCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuKonto;
        public override string Caption => App.Resources.Names.SwitchUserCommand;
        public override object Image => null;
        public override float Order => 0;

        public override void Execute()
        {
            var vm = new SelectUserViewModel();
            // A non-true result or a null UserId closes the application with the SwitchUser end
            // reason instead of returning to the current session.
            using (var dialog = AllarenUIManager.CreateDynamicWindow(vm))
                if (dialog.ShowDialog() != true || vm.UserId == null)
                    AllarenAppInfo.CloseApp(true, endReason: AllarenSessionEndReason.SwitchUser, endReasonDetails: "switch user canceled");

            // The switch runs when the chosen ID differs from either RealUserID or UserID. It
            // still runs when the ID matches only one of them and is skipped only when it matches
            // both.
            if (vm.UserId != null && (vm.UserId != AllarenAppContext.RealUserID || vm.UserId != AllarenAppContext.UserID))
                AllarenApp.SwitchUser(vm.UserId.Value);
        }

        [UIWindowLayout(MinWidth = 350, MinHeight = 140)]
        [UIDisplay(typeof(Resources.Models))]
        [UIController]
        private class SelectUserViewModel
        {
            /// <summary>
            /// Set only by SignIn, so it stays null until a sign-in attempt has run.
            /// </summary>
            internal int? UserId { get; private set; }

            [UILayout(0)]
            [ELMEVEX.ComponentModel.DataAnnotations.NotNullOrEmpty]
            public string Login { get; set; }

            [UILayout(1)]
            [UIString(UIStringType.Password)]
            public string Password { get; set; }


            public void SignIn()
            {
                UserId = AllarenAppContext.Manager.LoginUser(Login, Password, false, false);
            }

            public override string ToString()
            {
                return Resources.Names.SwitchUserCommand_SwitchUser;
            }
        }
    }
}
