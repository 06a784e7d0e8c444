/*
 * Moves image content to the clipboard: the floating work layer when one exists, otherwise the
 * selected region.
 */
using System.Drawing;
using FenraNix.WinPaint.Helpers;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class CutCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.Cut;
        public override Image Icon => Icons.cut_16x16;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            // Either a selection or a work layer enables the command; when both exist, Execute
            // cuts the work layer.
            return control.Document != null && !control.Document.IsReadOnly && (!control.SelectedRegion.IsEmpty || control.WorkLayer != null);
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            // Cut
            ClipboardHelper.SetImage(control.WorkLayer != null ? control.CutWorkLayer() : control.CutSelectedRegion());
        }
    }
}
