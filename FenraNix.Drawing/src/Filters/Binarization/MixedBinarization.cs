/*
 * Binarizes each pixel against the midpoint of its local gray range. Where that local threshold
 * strays too far from the whole-image Otsu threshold, the global one is used instead.
 */
using System;

namespace FenraNix.Drawing.Filters.Binarization
{
    public class MixedBinarization : BinarizationBase
    {
        public byte ThresholdDistance { get; set; } = 3;
        public byte ThresholdTolerance { get; set; } = 40;

        public override void Apply(Bitmap<Rgb> bitmap)
        {
            var globalThreshold = GetOtsuThreshold(bitmap);

            // Thresholds are measured on an unmodified copy, so pixels already written as Lower or
            // Upper never feed into later windows. The copy is disposed at the end.
            using (var sourceBitmap = bitmap.Clone())
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        var pValue = sourceBitmap[x, y].Gray;

                        var localThreshold = GetMinMaxAverageGray(sourceBitmap, x, y, ThresholdDistance);
                        // With global 120, local 50 and tolerance 40, the gap is 70, so 120 is
                        // used; a local value of 100 would be kept.
                        if (Math.Abs(globalThreshold - localThreshold) > ThresholdTolerance)
                            localThreshold = globalThreshold;

                        bitmap[x, y] = pValue <= localThreshold ? LowerColor : UpperColor;
                    }
                }
            }
        }
    }
}
