/*
 * Developer-only command, exported to the main area and the control panel, that opens the user
 * permissions designer through the permission UI manager. Its caption comes from the application's
 * resources.
 */
using System;
using FenraNix.UI;
using Zalledor.App.Attributes;
using Zalledor.UI;
using Zalledor.UI.Security;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.ControlPanel)]
    class ShowUserPermissionsDesignerCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => Resources.Names.ShowUserPermissionsDesignerCommand_Caption_Uprawnienia_Designer;
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        public override void Execute() => PermissionUIManager.ShowUserPermissionsDesigner();
    }
}
