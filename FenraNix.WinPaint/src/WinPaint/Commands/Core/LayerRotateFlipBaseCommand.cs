/*
 * Base for rotate and flip commands on the active image. Subclasses only choose a RotateFlipType.
 * The sealed Execute applies it to a clone of the image through ProcessActiveImage, passing the
 * command's Text along.
 */
using System.Drawing;

namespace FenraNix.WinPaint.Commands.Core
{
    public abstract class LayerRotateFlipBaseCommand : PaintCommand
    {
        protected LayerRotateFlipBaseCommand()
        {
        }

        public override bool CanExecute(PaintControl control)
        {
            return control.Document != null && !control.Document.IsReadOnly;
        }
        public sealed override void Execute(PaintControl control)
        {
            if (!CanExecute(control))
                return;

            control.ProcessActiveImage(x =>
            {
                var newImage = (Bitmap)x.Clone();
                newImage.RotateFlip(this.GetRotateFlipType());
                return newImage;
            }, this.Text);
        }

        protected abstract RotateFlipType GetRotateFlipType();
    }
}
