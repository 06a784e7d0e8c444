/*
 * Hit-or-miss transform on the red channel of a BitmapRgb. A pixel is a hit when every in-bounds
 * neighbour under a 0 element has red 0 and every one under a 1 element has red 255; -1 elements
 * are ignored. Mode 0 writes 255 on a hit and 0 on a miss. Mode 1 writes 0 on a hit, and mode 2
 * writes 255 on a hit; on a miss, both copy the pixel's own red. Reads come from a clone, so
 * pixels already written never affect later ones.
 */
using System;

namespace FenraNix.Drawing.Filters.Morphology
{
    public class HitAndMiss : MorphologyBaseCore
    {
        private readonly byte[] m_hitValues = { byte.MaxValue, byte.MinValue, byte.MaxValue };

        private byte m_mode;
        public HitAndMissMode Mode
        {
            get { return (HitAndMissMode)m_mode; }
            set { m_mode = (byte)value; }
        }

        public sealed override void Apply(Bitmap<Rgb> bitmap)
        {
            if (SE == null)
                throw new InvalidOperationException("SE == null");
            // An element larger than the bitmap leaves the bitmap unchanged.
            if (SE.Size > bitmap.Width || SE.Size > bitmap.Height)
                return;

            ApplyInner((BitmapRgb)bitmap);
        }

        private void ApplyInner(BitmapRgb bitmap)
        {
            using (var read = (BitmapRgb)bitmap.Clone())
                bitmap.ProcessParallel((ref Rgb px, int x, int y) => ApplyInner(read, ref px, x, y));
        }
        private unsafe void ApplyInner(BitmapRgb read, ref Rgb px, int x, int y)
        {
            var width = read.Width;
            var height = read.Height;

            var size = SE.Size;
            var radius = SE.Radius;

            for (var xEl = 0; xEl < size; xEl++)
            {
                for (var yEl = 0; yEl < size; yEl++)
                {
                    var xIndex = xEl + x - radius;
                    var yIndex = yEl + y - radius;

                    // Neighbours outside the bitmap are skipped, so they count as matching the
                    // pattern.
                    if (xIndex < 0 || yIndex < 0 || xIndex >= width || yIndex >= height)
                        continue;

                    var elValue = SE[xEl, yEl];
                    if (elValue == -1)
                        continue;

                    var pxVal = read.GetPixelPointer(xIndex, yIndex)->Red;
                    if (elValue == 0 && pxVal == byte.MinValue
                        || elValue == 1 && pxVal == byte.MaxValue)
                        continue;

                    var color2 = m_mode == 0 ? byte.MinValue : read.GetPixelPointer(x, y)->Red;
                    px.Blue = px.Green = px.Red = color2;

                    return;
                }
            }

            // This line is reached only when no neighbour broke the pattern.
            px.Blue = px.Green = px.Red = m_hitValues[m_mode];
        }
    }
}
