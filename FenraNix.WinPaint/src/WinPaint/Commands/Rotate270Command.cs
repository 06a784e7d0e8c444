/*
 * Supplies Rotate270FlipNone to LayerRotateFlipBaseCommand: a three-quarter clockwise turn, which
 * swaps width and height, e.g. 200×100 becomes 100×200.
 */
using System.Drawing;
using FenraNix.WinPaint.Commands.Core;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class Rotate270Command : LayerRotateFlipBaseCommand
    {
        // Properties

        public override string Text => Names.Rotate_270;

        // Methods

        protected override RotateFlipType GetRotateFlipType()
        {
            return RotateFlipType.Rotate270FlipNone;
        }
    }
}
