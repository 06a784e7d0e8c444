/*
 * Opens the icon selector over the icons of two icon classes. It is offered to developers both in
 * the main command area and in the control panel, and it keeps no state between runs.
 */
using System;
using FenraNix.UI;
using Zalledor.App.Attributes;
using Zalledor.UI;

namespace Zalledor.App.Commands.Developers
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.ControlPanel)]
    class ShowIconsManagerCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Programisci;
        public override string Caption => "Manager ikon";

        public override IUICommandStatus Status => this.GetStatusForAllarenDevelopers();
        public override object Image => AllarenIcons.ViewSettings;


        public override void Execute()
        {
            var lastResult = String.Empty;

            AllarenIconManager.OpenIconsSelector(ref lastResult, new[] { typeof(AllarenIcons), typeof(AllarenAwesomeIcons) }, true);
        }
    }
}
