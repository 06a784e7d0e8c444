/*
 * Erosion kernel for MorphologyBase: each written pixel becomes the per-channel minimum over the
 * neighbours that the structural element marks 1.
 */
namespace FenraNix.Drawing.Filters.Morphology
{
    public class Erosion : MorphologyBase
    {
        protected override void ApplyInner(Bitmap<Rgb> read, ref Rgb px, int x, int y)
        {
            // Starting at white lets any marked neighbour lower the value. Each channel is
            // minimised on its own, so the result can mix channels taken from different
            // neighbours.
            var color = new Rgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);
            for (var i = 0; i < SE.Count; i++)
            {
                if (SE[i] == 1)
                {
                    var xIndex = x + i % SE.Size;
                    var yIndex = y + i / SE.Size;
                    var pixel = read[xIndex, yIndex];

                    if (pixel.Red < color.Red)
                        color.Red = pixel.Red;
                    if (pixel.Green < color.Green)
                        color.Green = pixel.Green;
                    if (pixel.Blue < color.Blue)
                        color.Blue = pixel.Blue;
                }
            }

            px = color;
        }
    }
}
