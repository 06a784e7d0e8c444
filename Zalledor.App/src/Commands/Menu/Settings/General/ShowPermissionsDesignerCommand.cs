/*
 * Settings command at order 4 that opens the permissions designer. The permissions dialog at order
 * 3 checks an employee permission, but this command takes its status from the base helper
 * GetStatusForAllarenDevelopers.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using Zalledor.UI.Security;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.General
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    internal class ShowPermissionsDesignerCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        public override string Caption => Names.PermissionsDesigner;
        public override object Image => AllarenIcons.Settings;
        public override float Order => 4f;
        /// <summary>
        /// The settings designer command uses this same status helper.
        /// </summary>
        public override IUICommandStatus Status => GetStatusForAllarenDevelopers();
        public override void Execute() => PermissionUIManager.ShowUserPermissionsDesigner();
    }
}
