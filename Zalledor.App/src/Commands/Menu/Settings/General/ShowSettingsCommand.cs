/*
 * Settings command at order 1 that opens the general settings through SettingsUIManager. It has no
 * Status override, so it keeps whatever status the base command class gives.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.Services.Settings;
using Zalledor.UI;

namespace Zalledor.App.Commands.Menu.Settings.General
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    internal class ShowSettingsCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        public override string Caption => Names.WorkParameters;
        public override object Image => AllarenIcons.Settings;
        /// <summary>
        /// Order 1 sorts it after the dictionaries command at 0 and before the settings designer at
        /// 2.
        /// </summary>
        public override float Order => 1f;
        public override void Execute() => SettingsUIManager.ShowGeneralSettings();
    }
}
