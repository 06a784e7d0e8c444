/*
 * Byte-pixel bitmap; its CreateInstance override makes Clone and CreateViewUnsafe return a
 * BitmapByte, so callers can cast the result back.
 */
namespace FenraNix.Drawing
{
    public class BitmapByte : Bitmap<byte>
    {
        public BitmapByte(BitmapContent content) : base(content) { }
        public BitmapByte(int width, int height) : base(width, height) { }

        protected override Bitmap<byte> CreateInstance(BitmapContent content)
        {
            return new BitmapByte(content);
        }
    }
}
