/*
 * Mirrors an Rgb bitmap top to bottom in place by swapping row y with row height - 1 - y.
 */
namespace FenraNix.Drawing.Filters.Transform
{
    public class FlipVertical : IFilter<Rgb>
    {
        #region Apply

        public void Apply(Bitmap<Rgb> bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            // Only the top half is walked so each pair swaps once; with height 5, rows 0 and 4 and
            // rows 1 and 3 swap, and middle row 2 stays.
            int half = height / 2;
            int offset = height - 1;

            for (int y = 0; y < half; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var c1 = bitmap.GetPixelUnsafe(x, y);
                    bitmap.SetPixelUnsafe(x, y, bitmap.GetPixelUnsafe(x, offset - y));
                    bitmap.SetPixelUnsafe(x, offset - y, c1);
                }
            }
        }

        #endregion
    }
}
