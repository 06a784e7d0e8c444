/*
 * Tints every pixel sepia by mixing its channels with fixed weights. A white pixel sums to about
 * 344, 306 and 238, so bright inputs pass red and green values above 255 to the Rgb constructor.
 */
namespace FenraNix.Drawing.Filters.Common
{
    public class Sepia : IFilter<Rgb>
    {
        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.ProcessParallel((ref Rgb x) => x = new Rgb(
                (int)(x.Red * 0.393 + x.Green * 0.769 + x.Blue * 0.189),
                (int)(x.Red * 0.349 + x.Green * 0.686 + x.Blue * 0.168),
                (int)(x.Red * 0.272 + x.Green * 0.534 + x.Blue * 0.131)));
        }
    }
}
