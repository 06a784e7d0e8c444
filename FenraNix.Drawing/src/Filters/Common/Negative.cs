/*
 * Inverts every pixel in place, in parallel, through Rgb.SetToNegative.
 */
namespace FenraNix.Drawing.Filters.Common
{
    public class Negative : IFilter<Rgb>
    {
        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.ProcessParallel((ref Rgb x) => x.SetToNegative());
        }
    }
}
