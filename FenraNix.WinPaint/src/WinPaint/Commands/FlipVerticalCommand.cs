/*
 * Supplies a top-to-bottom mirror to LayerRotateFlipBaseCommand.
 */
using System.Drawing;
using FenraNix.WinPaint.Commands.Core;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class FlipVerticalCommand : LayerRotateFlipBaseCommand
    {
        // Properties

        public override string Text => Names.FlipVertical;

        // Methods

        protected override RotateFlipType GetRotateFlipType()
        {
            // A 180 degree turn followed by a flip on X equals a flip on Y alone.
            return RotateFlipType.Rotate180FlipX;
        }
    }
}
