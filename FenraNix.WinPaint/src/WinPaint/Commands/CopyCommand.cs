/*
 * Copies the floating work layer, or failing that the selected region of the current document, to
 * the clipboard; the work layer wins when both exist, and Execute repeats the CanExecute test so a
 * direct call without a document does nothing.
 */
using System.Drawing;
using FenraNix.WinPaint.Helpers;

namespace FenraNix.WinPaint.Commands
{
    public class CopyCommand : PaintCommand
    {
        public override string Text { get { return Resources.Names.Copy; } }
        public override Image Icon { get { return Resources.Icons.copy_16x16; } }

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && (!control.SelectedRegion.IsEmpty || control.WorkLayer != null);
        }
        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            ClipboardHelper.SetImage(control.WorkLayer != null ? control.WorkLayer.Copy(control) : control.CloneSelectedRegionImage());
        }
    }
}
