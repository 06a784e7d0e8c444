/*
 * Developer command, exported to both the main area and the control panel, that hands off to the
 * settings UI manager to show the general settings designer. It keeps no state of its own.
 */
using System;
using FenraNix.UI;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.Services.Settings;
using Zalledor.UI;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.ControlPanel)]
    class ShowSettingsDesignerCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => Names.SettingsDesigner;
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        public override void Execute() => SettingsUIManager.ShowGeneralSettingsDesigner();
    }
}
