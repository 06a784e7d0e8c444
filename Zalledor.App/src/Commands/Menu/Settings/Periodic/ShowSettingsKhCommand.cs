/*
 * Periodic settings command at order 1 that opens a named dialog through DialogManager.ShowDialog.
 * It has no Status override, so it relies on the base command's default.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.Settings.Periodic
{
    [AllarenAppCommandExport]
    internal class ShowSettingsKhCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaOkresowe;
        public override string Caption => Names.ShowSettingsKhCommand_Caption_Parametry_pracy_KH;
        public override object Image => null;
        public override float Order => 1f;

        public override void Execute() => DialogManager.ShowDialog("UstawieniaKHD");
    }
}
