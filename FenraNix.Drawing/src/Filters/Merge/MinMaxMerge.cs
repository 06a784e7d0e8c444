/*
 * Merges pixel pairs channel by channel with plain integer arithmetic and clamps each result into
 * MinPixelValue–MaxPixelValue, which default to the full 0–255 range.
 */
using System;

namespace FenraNix.Drawing.Filters.Merge
{
    public class MinMaxMerge : ModeMergeBitmap
    {
        public byte MinPixelValue { get; set; } = 0;
        public byte MaxPixelValue { get; set; } = 255;

        protected override Rgb Addition(Rgb a, Rgb b)
        {
            // 200 + 100 = 300 clamps to 255. Raising MinPixelValue to 30 would lift a sum of 10 to
            // 30.
            return new Rgb(
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Red + b.Red)),
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Green + b.Green)),
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Blue + b.Blue)));
        }
        protected override Rgb Subtraction(Rgb a, Rgb b)
        {
            // 50 − 80 = −30 clamps to MinPixelValue.
            return new Rgb(
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Red - b.Red)),
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Green - b.Green)),
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Blue - b.Blue)));
        }
        protected override Rgb Multiplication(Rgb a, Rgb b)
        {
            return new Rgb(
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Red * b.Red)),
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Green * b.Green)),
                Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Blue * b.Blue)));
        }
        protected override Rgb Division(Rgb a, Rgb b)
        {
            // Integer division truncates, so 7 / 2 gives 3. A channel with a zero divisor yields
            // MaxPixelValue.
            return new Rgb(
                b.Red == 0 ? MaxPixelValue : Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Red / b.Red)),
                b.Green == 0 ? MaxPixelValue : Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Green / b.Green)),
                b.Blue == 0 ? MaxPixelValue : Math.Min(MaxPixelValue, Math.Max(MinPixelValue, a.Blue / b.Blue)));
        }
    }
}
