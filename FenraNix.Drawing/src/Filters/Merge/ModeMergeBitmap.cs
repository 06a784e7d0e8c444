/*
 * Defines the four merge operations and a base class that applies the one chosen by Mode across
 * two bitmaps of equal size. Subclasses supply only the per-pixel arithmetic. The base checks that
 * the sizes match, then runs the selected operation through MomentProcessParallel.
 */
using System;
using System.Runtime.CompilerServices;

namespace FenraNix.Drawing.Filters.Merge
{
    public enum MergeMode
    {
        Addition,
        Subtraction,
        Multiplication,
        Division
    }

    public abstract class ModeMergeBitmap : IBitmapMergeFilter
    {
        /// <summary>
        /// Left unset, it holds 0, which is MergeMode.Addition.
        /// </summary>
        private MergeMode _mode;

        protected abstract Rgb Addition(Rgb a, Rgb b);
        protected abstract Rgb Subtraction(Rgb a, Rgb b);
        protected abstract Rgb Multiplication(Rgb a, Rgb b);
        protected abstract Rgb Division(Rgb a, Rgb b);

        public MergeMode Mode
        {
            get => _mode;
            set => _mode = value;
        }

        public void Apply(Bitmap<Rgb> bitmap, Bitmap<Rgb> maskBitmap)
        {
            // Mismatched sizes throw before any pixel is touched.
            if (bitmap.Width != maskBitmap.Width || bitmap.Height != maskBitmap.Height)
                throw new InvalidOperationException();

            switch (Mode)
            {
                case MergeMode.Addition:
                    bitmap.MomentProcessParallel(maskBitmap, x => x.A = Addition(x.A, x.B));
                    return;

                case MergeMode.Subtraction:
                    bitmap.MomentProcessParallel(maskBitmap, x => x.A = Subtraction(x.A, x.B));
                    return;

                case MergeMode.Multiplication:
                    bitmap.MomentProcessParallel(maskBitmap, x => x.A = Multiplication(x.A, x.B));
                    return;

                case MergeMode.Division:
                    bitmap.MomentProcessParallel(maskBitmap, x => x.A = Division(x.A, x.B));
                    return;

                // Reached only for a Mode value outside the four named members.
                default: throw new NotSupportedException();
            }
        }
    }
}
