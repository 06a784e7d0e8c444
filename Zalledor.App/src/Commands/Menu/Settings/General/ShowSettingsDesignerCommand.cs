/*
 * Settings command at order 2 that opens the designer for the general settings. It pairs with the
 * settings command at order 1 in the same way the permissions designer pairs with the permissions
 * dialog.
 */
using Zalledor.App.Attributes;
using Zalledor.Services.Settings;
using Zalledor.UI;
using System;
using Zalledor.ResourcesClasses;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.General
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    internal class ShowSettingsDesignerCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawieniaGlowne;
        public override string Caption => Names.WorkParametersDesigner;
        public override object Image => AllarenIcons.Settings;
        public override float Order => 2f;
        /// <summary>
        /// The status comes from the developers helper rather than from a permission value.
        /// </summary>
        public override IUICommandStatus Status => GetStatusForAllarenDevelopers();
        public override void Execute() => SettingsUIManager.ShowGeneralSettingsDesigner();
    }
}
