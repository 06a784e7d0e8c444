/*
 * Supplies RotateNoneFlipX to LayerRotateFlipBaseCommand, a left-to-right mirror across the
 * vertical axis with no rotation.
 */
using System.Drawing;
using FenraNix.WinPaint.Commands.Core;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint.Commands
{
    public class FlipHorizontalCommand : LayerRotateFlipBaseCommand
    {
        // Properties

        public override string Text => Names.FlipHorizontal;

        // Methods

        protected override RotateFlipType GetRotateFlipType()
        {
            return RotateFlipType.RotateNoneFlipX;
        }
    }
}
