/*
 * Service-only command that opens the dialog listing every default print template, using a printer
 * icon.
 */
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowAllDefaultPrintTemplatesCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => Names.ShowAllDefaultPrintTemplatesCommand;
        public override object Image => AllarenIcons.Printer;
        /// <summary>
        /// Highest Order among the shown Diagnostyka commands, which otherwise use 1 to 4; the menu
        /// host decides how Order is applied.
        /// </summary>
        public override float Order => 20;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            // String dialog key; it must match the registered dialog name exactly.
            DialogManager.Show("PrintSourceVariantsAllD");
        }
    }
}
