/*
 * Argb-pixel bitmap; its CreateInstance override makes Clone and CreateViewUnsafe return a
 * BitmapArgb, so callers can cast the result back.
 */
namespace FenraNix.Drawing
{
    public class BitmapArgb : Bitmap<Argb>
    {
        public BitmapArgb(BitmapContent content) : base(content) { }
        public BitmapArgb(int width, int height) : base(width, height) { }

        protected override Bitmap<Argb> CreateInstance(BitmapContent content)
        {
            return new BitmapArgb(content);
        }
    }
}
