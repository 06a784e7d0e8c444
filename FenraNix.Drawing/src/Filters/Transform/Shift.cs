/*
 * Moves the image by a fraction of its size with wrap-around, so pixels pushed past one edge
 * reappear at the opposite edge. Each source pixel is copied in parallel to its target in a
 * separate buffer, which is then copied back, because shifting in place would overwrite pixels not
 * yet read.
 */
using System.Threading.Tasks;
using FenraNix.Utils;

namespace FenraNix.Drawing.Filters.Transform
{
    public class Shift : IFilter<Rgb>
    {
        #region Fields

        private float _shiftX;
        private float _shifty;

        #endregion

        #region Properties

        public float ShiftX
        {
            get { return _shiftX; }
            set { _shiftX = DataHelper.ValueToRange(value, -1, 1); }
        }
        public float ShiftY
        {
            get { return _shifty; }
            set { _shifty = DataHelper.ValueToRange(value, -1, 1); }
        }

        #endregion

        #region Constructors

        public Shift()
        {
        }
        public Shift(float shifX, float shifY)
        {
            ShiftX = shifX;
            ShiftY = shifY;
        }

        #endregion

        #region Apply

        public void Apply(Bitmap<Rgb> bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;

            // Fraction times size, truncated: ShiftX 0.25 on width 100 moves 25 columns.
            int shiftX = (int)(ShiftX * width);
            int shiftY = (int)(ShiftY * height);

            using (var buffer = new BitmapRgb(bitmap.Width, bitmap.Height))
            {
                // Copy data
                void action(int i)
                {
                    int sourceX = i % width;
                    int sourceY = i / width;

                    // Adding width after the first % turns a negative remainder into a valid
                    // column: source 10 with shift -25 on width 100 gives -15, then 85. The
                    // mapping is one-to-one, so parallel writes never share a target.
                    int targetX = ((sourceX + shiftX) % width + width) % width;
                    int targetY = ((sourceY + shiftY) % height + height) % height;

                    buffer[targetX, targetY] = bitmap[sourceX, sourceY];
                }
                Parallel.For(0, bitmap.PixelCount, action);

                // Save
                buffer.CopyTo(bitmap);
            }
        }

        #endregion
    }
}
