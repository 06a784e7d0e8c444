/*
 * Settings command at order 3 that opens the users permissions dialog through PermissionUIManager.
 * Its status is derived by the base class from a single employee permission value.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.Internal.Enums;
using Zalledor.Security;
using Zalledor.UI;
using Zalledor.UI.Security;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.General
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    internal class ShowPermissionsCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        public override string Caption => Names.Permissions;
        public override object Image => AllarenIcons.Settings;
        public override float Order => 3f;

        /// <summary>
        /// This uses the same helper and true flag as the other gated settings commands, but with
        /// this dialog's own permission constant.
        /// </summary>
        public override IUICommandStatus Status => GetStatusFromPermission(ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_0_UZYTKOWNIKI_I_UPRAWNIENIA, true);

        public override void Execute() => PermissionUIManager.ShowUsersPermissionsDialog();
    }
}
