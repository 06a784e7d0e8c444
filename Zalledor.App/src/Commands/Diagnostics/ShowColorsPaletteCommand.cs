/*
 * Service-only command that opens the color palette form and waits until it closes.
 */
using Zalledor.App.Attributes;
using Zalledor.UI;
using Zalledor.UI.Forms.CommonDialogs;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    /// <summary>
    /// Only the default export is declared, so unlike most sibling commands it is not registered
    /// for Debugging usage.
    /// </summary>
    [AllarenAppCommandExport]
    class ShowColorsPaletteCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => "Color Palette";
        public override object Image => AllarenIcons.Boxes;
        public override float Order => 1;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            // using var disposes the form when Execute returns, and that happens only after the
            // blocking ShowDialog call returns.
            using var frm = new AllarenColorPaletteForm();
            frm.ShowDialog();
        }
    }
}
