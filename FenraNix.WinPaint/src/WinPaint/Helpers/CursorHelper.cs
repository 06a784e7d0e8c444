/*
 * Supplies cursors for selecting, moving, color picking and resizing; the color picker cursor is
 * built once from resource bytes and cached, and GetResizeCursor maps a resize vector with
 * components -1, 0 or 1 to a double-arrow cursor, or null for (0,0).
 */
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace FenraNix.WinPaint.Helpers
{
    internal static class CursorHelper
    {
        private static Cursor _colorPicker;

        public static Cursor SelectCursor
        {
            get { return Cursors.Cross; }
        }
        public static Cursor MoveCursor
        {
            get { return Cursors.SizeAll; }
        }
        public static Cursor ColorPicker
        {
            get
            {
                if (_colorPicker == null)
                {
                    using (var stream = new MemoryStream(Resources.Icons.colorpicker_cursor))
                        _colorPicker = new Cursor(stream);
                }

                return _colorPicker;
            }
        }

        public static Cursor GetResizeCursor(Point vector)
        {
            if (vector.X == 0)
            {
                if (vector.Y == 0) return null;
                return Cursors.SizeNS;
            }
            if (vector.Y == 0) return Cursors.SizeWE;
            // Equal signs mean the top-left or bottom-right corner, (-1,-1) or (1,1), giving the
            // NW-SE arrow; (1,-1) and (-1,1) fall through to NE-SW.
            if (vector.X == vector.Y) return Cursors.SizeNWSE;
            return Cursors.SizeNESW;
        }
    }
}
