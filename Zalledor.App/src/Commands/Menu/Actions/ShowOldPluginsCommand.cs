/*
 * Actions-menu command that opens the PluginsCheckD dialog with no argument. It has no image and
 * no Status override, so its availability comes from the base command.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using System;

namespace Zalledor.App.Commands.Menu.Actions
{
    [AllarenAppCommandExport]
    internal class ShowOldPluginsCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuDzialania;
        public override string Caption => Names.ShowOldPluginsCommand_Caption_Pokaz_stare_pluginy;
        public override object Image => null;
        public override float Order => 2;

        public override void Execute()
        {
            DialogManager.ShowDialog(ViewName.PluginsCheckD);
        }
    }
}
