/*
 * Periodic settings command at order 6 that opens a named dialog through DialogManager.ShowDialog.
 * Its status comes from the base helper for one eUPRAWNIENIA value rather than an
 * ePracownikUprawnienie one.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.Periodic
{
    /// <summary>
    /// The command is exported without the Menu and Toolbar usage flags.
    /// </summary>
    [AllarenAppCommandExport]
    internal class ClosePeriodCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaOkresowe;
        public override string Caption => Names.ClosePeriodCommand_Caption_Zamykanie_okresu_magazyn_platnosci;
        public override object Image => null;
        public override float Order => 6f;
        public override IUICommandStatus Status => GetStatusFromPermission(eUPRAWNIENIA.ZAMYKANIE_MIESIAC, true);
        public override void Execute() => DialogManager.ShowDialog("ZamykanieOkresuMagD");
    }
}
