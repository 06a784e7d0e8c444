/*
 * Mirrors an Rgb bitmap left to right in place by swapping column x with column width - 1 - x.
 */
namespace FenraNix.Drawing.Filters.Transform
{
    public class FlipHorizontal : IFilter<Rgb>
    {
        #region Apply

        public void Apply(Bitmap<Rgb> bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            // Only the left half is walked so each pair swaps once; with width 5, columns 0 and 4
            // and columns 1 and 3 swap, and middle column 2 stays.
            int half = width / 2;
            int offset = width - 1;

            for (int x = 0; x < half; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    var c1 = bitmap.GetPixelUnsafe(x, y);
                    bitmap.SetPixelUnsafe(x, y, bitmap.GetPixelUnsafe(offset - x, y));
                    bitmap.SetPixelUnsafe(offset - x, y, c1);
                }
            }
        }

        #endregion
    }
}
