/*
 * Icon images for the editor's commands and the colour picker cursor.
 */
using System.Drawing;
using System.IO;

namespace FenraNix.WinPaint.Resources
{
    /// <summary>
    /// Icons of the editor. The images are not shipped: each is a blank 16x16 placeholder, and the
    /// colour picker cursor is a blank cursor.
    /// </summary>
    internal static class Icons
    {
        /// <summary>
        /// Every read builds a new transparent 16x16 Bitmap, so each caller gets its own instance,
        /// which it must dispose itself.
        /// </summary>
        public static Bitmap copy_16x16 => new Bitmap(16, 16);
        public static Bitmap cut_16x16 => new Bitmap(16, 16);
        public static Bitmap ellipse_16x16 => new Bitmap(16, 16);
        public static Bitmap export_16x16 => new Bitmap(16, 16);
        public static Bitmap fill_16_16 => new Bitmap(16, 16);
        public static Bitmap font_16x16 => new Bitmap(16, 16);
        public static Bitmap import_16x16 => new Bitmap(16, 16);
        public static Bitmap line_16x16 => new Bitmap(16, 16);
        public static Bitmap paste_16x16 => new Bitmap(16, 16);
        public static Bitmap pen_16x16 => new Bitmap(16, 16);
        public static Bitmap pen_size_16x16 => new Bitmap(16, 16);
        public static Bitmap rectangle_16x16 => new Bitmap(16, 16);
        public static Bitmap redo_16x16 => new Bitmap(16, 16);
        public static Bitmap resize_16x16 => new Bitmap(16, 16);
        public static Bitmap select_rectangular_16x16 => new Bitmap(16, 16);
        public static Bitmap switch_16x16 => new Bitmap(16, 16);
        public static Bitmap text_16x16 => new Bitmap(16, 16);
        public static Bitmap undo_16x16 => new Bitmap(16, 16);
        public static Bitmap zoom_16x16 => new Bitmap(16, 16);
        public static Bitmap zoom_in_16x16 => new Bitmap(16, 16);
        public static Bitmap zoom_out_16x16 => new Bitmap(16, 16);

        /// <summary>
        /// This returns raw .cur file bytes, not a Cursor object, and each access reads the
        /// embedded resource again through ResourceBytes.Read.
        /// </summary>
        public static byte[] colorpicker_cursor => ResourceBytes.Read("colorpicker_cursor.cur");
    }
}
