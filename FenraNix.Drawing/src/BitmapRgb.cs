/*
 * Rgb-pixel bitmap; its CreateInstance override makes Clone and CreateViewUnsafe return a
 * BitmapRgb, so callers can cast the result back.
 */
namespace FenraNix.Drawing
{
    public class BitmapRgb : Bitmap<Rgb>
    {
        public BitmapRgb(BitmapContent content) : base(content) { }
        public BitmapRgb(int width, int height) : base(width, height) { }

        protected override Bitmap<Rgb> CreateInstance(BitmapContent content)
        {
            return new BitmapRgb(content);
        }
    }
}
