/*
 * Replaces the document image with a copy of the selected region, recorded through
 * ExecuteOperation under the command's Text.
 */
using System.Drawing;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class CropToSelectionCommand : PaintCommand
    {
        // Properties

        public override string Text => Names.CropToSelection;

        // Methods

        public override bool CanExecute(PaintControl control)
        {
            // Needs a non-empty selection that is not the whole document; a selection of exactly
            // Point.Empty and the document size would leave the image unchanged.
            if (control.Document != null && !control.Document.IsReadOnly && !control.SelectedRegion.IsEmpty)
                return control.SelectedRegion != new Rectangle(Point.Empty, control.Document.Size);
            return false;
        }

        public override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            // Execute
            var image = control.CloneSelectedRegionImage();
            control.Document.ExecuteOperation(image, Rectangle.Empty, Text);
        }
    }
}
