/*
 * Hands out a fixed cycle of five light RGB colors by index.
 */
using System.Drawing;

namespace FenraNix.UI.WinForms.Drawing
{
    internal static class ColorPalette
    {
        private static readonly byte[] s_colors = new byte[]
        {
            226, 244, 251,
            237, 255, 213,
            245, 234, 250,
            255, 246, 223,
            240, 248, 219,
        };

        /// <summary>
        /// Wraps the index over the five triples and turns it into a byte offset: 7 gives 7 % 5 =
        /// 2, offset 6, color (245,234,250).
        /// </summary>
        public static Color GetNext(int index)
        {
            index = (index % (s_colors.Length / 3)) * 3;
            return Color.FromArgb(s_colors[index], s_colors[index + 1], s_colors[index + 2]);
        }
    }
}
