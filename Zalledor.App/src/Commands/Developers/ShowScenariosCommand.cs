/*
 * Opens a modal dialog over a new scenario dictionary view model, for developers, from the main
 * area and the control panel. Each run creates a fresh view model, so nothing carries over between
 * openings.
 */
using System;
using FenraNix.UI;
using Zalledor.UI;
using Zalledor.UI.ViewProcedures;
using Zalledor.App.Attributes;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.ControlPanel)]
    class ShowScenariosCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => "Scenariusze";
        public override object Image => AllarenIcons.Chat;
        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();


        public override void Execute() => AllarenUIManager.ShowViewDialog(new ViewProcedureScenarioDictionaryVM());
    }
}
