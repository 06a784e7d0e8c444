/*
 * Enlarges a Size so its longer side equals max while keeping the aspect ratio, and returns sizes
 * already larger than max unchanged.
 */
using System.Drawing;

namespace FenraNix.UI.WinForms.Drawing
{
    internal static class SizeExtensions
    {
        public static Size Scale(this Size size, int max)
        {
            var ratio = 0.0f;

            if (size.Width > size.Height)
            {
                ratio = (float)max / size.Width;

                // For example, 50x25 with max 100 gives ratio 2 and a result of 100x50, while
                // 200x100 gives ratio 0.5 and is returned as is. A square size goes to the height
                // branch.
                if (ratio < 1)
                    return size;

                return new Size(max, (int)(size.Height * ratio));
            }
            else
            {
                ratio = (float)max / size.Height;

                if (ratio < 1)
                    return size;

                return new Size((int)(size.Width * ratio), max);
            }
        }
    }
}
