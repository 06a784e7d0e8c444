/*
 * Supplies Rotate90FlipNone to LayerRotateFlipBaseCommand: a quarter turn clockwise, which swaps
 * width and height, so 640×480 becomes 480×640.
 */
using System.Drawing;
using FenraNix.WinPaint.Commands.Core;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class Rotate90Command : LayerRotateFlipBaseCommand
    {
        // Properties

        public override string Text => Names.Rotate_90;

        // Methods

        protected override RotateFlipType GetRotateFlipType()
        {
            return RotateFlipType.Rotate90FlipNone;
        }
    }
}
