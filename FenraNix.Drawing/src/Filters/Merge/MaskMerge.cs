/*
 * Returns the second pixel unless it equals MaskColor; in that case it keeps the first pixel.
 */
using System.Runtime.CompilerServices;

namespace FenraNix.Drawing.Filters.Merge
{
    public class MaskMerge : MergeBitmap
    {
        public Rgb MaskColor { get; set; } = RgbColors.White;

        protected override Rgb Combine(Rgb a, Rgb b)
        {
            return b != MaskColor ? b : a;
        }
    }
}
