/*
 * Runs a subclass's per-pixel kernel. Reads come from a clone, and writes go to a view inset by
 * the element's radius, so border pixels within that radius keep their values.
 */
using System;

namespace FenraNix.Drawing.Filters.Morphology
{
    public abstract class MorphologyBase : MorphologyBaseCore
    {
        protected abstract void ApplyInner(Bitmap<Rgb> read, ref Rgb px, int x, int y);

        public sealed override void Apply(Bitmap<Rgb> bitmap)
        {
            if (SE == null)
                throw new InvalidOperationException("SE == null");
            if (SE.Size > bitmap.Width || SE.Size > bitmap.Height)
                return;

            ApplyInner(bitmap);
        }

        private void ApplyInner(Bitmap<Rgb> bitmap)
        {
            // A kernel reads read[x + column, y + row], a window that starts at (x, y); because
            // writes are inset by Radius, that window is centred on the written pixel.
            using (var read = bitmap.Clone())
            using (var write = bitmap.CreateViewUnsafe(SE.Radius, SE.Radius, bitmap.Width - SE.Radius * 2, bitmap.Height - SE.Radius * 2))
                write.ProcessParallel((ref Rgb px, int x, int y) => ApplyInner(read, ref px, x, y));
        }
    }
}
