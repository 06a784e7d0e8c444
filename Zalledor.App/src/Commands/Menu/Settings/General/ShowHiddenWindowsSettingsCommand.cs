/*
 * Settings command at order 5 that opens the hidden-pages settings with false. It is the
 * counterpart of the client-specific command at order 6, which passes true.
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
    /// <summary>
    /// Only the plain export attribute is applied here, without the Menu and Toolbar usage variant
    /// that most sibling commands add.
    /// </summary>
    [AllarenAppCommandExport]
    internal class ShowHiddenWindowsSettingsCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        public override string Caption => Names.ShowHiddenWindowsSettingsCommand_Caption_Uzywane_zakladki_w_programie;
        public override object Image => AllarenIcons.WindowEdit;
        public override float Order => 5f;

        public override IUICommandStatus Status => GetStatusFromPermission(ePracownikUprawnienie.PRACOWNIK_UPRAWNIENIE_USTAWIENIA_WYGLAD_FORM, true);
        
        public override void Execute() => SettingsUIManager.ShowHiddenPagesSettings(false);
    }
}
