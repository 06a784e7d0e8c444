/*
 * Supplies Rotate180FlipNone to LayerRotateFlipBaseCommand: a half turn with no mirroring, so
 * width and height stay the same.
 */
using System.Drawing;
using FenraNix.WinPaint.Commands.Core;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class Rotate180Command : LayerRotateFlipBaseCommand
    {
        // Properties

        public override string Text => Names.Rotate_180;

        // Methods

        protected override RotateFlipType GetRotateFlipType()
        {
            return RotateFlipType.Rotate180FlipNone;
        }
    }
}
