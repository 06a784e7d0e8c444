/*
 * Settings command at order 6 that opens the hidden-pages settings with the flag set to true. The
 * command at order 5 passes false to the same method, and both take their status from the same
 * permission value.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.Internal.Enums;
using Zalledor.Security;
using Zalledor.Services.Settings;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.General
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    internal class ShowHiddenClientSpecificWindowsSettingsCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        public override string Caption => Names.ShowHiddenClientSpecificWindowsSettingsCommand_Caption;
        public override object Image => AllarenIcons.WindowEdit;
        public override float Order => 6f;

        /// <summary>
        /// Status comes from the base helper for the form-appearance permission value. The second
        /// argument is true, as in the other permission-gated commands here.
        /// </summary>
        public override IUICommandStatus Status => GetStatusFromPermission(ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_USTAWIENIA_WYGLAD_FORM, true);
        
        public override void Execute() => SettingsUIManager.ShowHiddenPagesSettings(true);
    }
}
