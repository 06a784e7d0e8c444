/*
 * Combines pixel pairs into black where they differ and white where they match.
 */
using System.Runtime.CompilerServices;

namespace FenraNix.Drawing.Filters.Merge
{
    public class Differences : MergeBitmap
    {
        protected override Rgb Combine(Rgb a, Rgb b)
        {
            return a != b ? RgbColors.Black : RgbColors.White;
        }
    }
}
