/*
 * Merges pixel pairs after weighting each pixel by its own scale factor. Each factor is stored as
 * a fraction from 0 to 1, exposed as a byte from 0 to 255, and defaults to 0.5.
 */
using System.Runtime.CompilerServices;

namespace FenraNix.Drawing.Filters.Merge
{
    public class ScaleMerge : ModeMergeBitmap
    {
        private float m_scale1 = 0.5f;

        public byte Scale1
        {
            // The getter truncates, so the default 0.5 reads back as 127.
            get => (byte)(255 * m_scale1);
            set => m_scale1 = value / 255f;
        }

        private float m_scale2 = 0.5f;

        public byte Scale2
        {
            get => (byte)(255 * m_scale2);
            set => m_scale2 = value / 255f;
        }

        public ScaleMerge() { }
        public ScaleMerge(byte scale1, byte scale2)
        {
            Scale1 = scale1;
            Scale2 = scale2;
        }

        protected override Rgb Addition(Rgb a, Rgb b)
        {
            return a * m_scale1 + b * m_scale2;
        }
        protected override Rgb Subtraction(Rgb a, Rgb b)
        {
            return a * m_scale1 - b * m_scale2;
        }
        protected override Rgb Multiplication(Rgb a, Rgb b)
        {
            // Both weighted values are multiplied together: 200·0.5 times 100·0.5 gives 5000,
            // which is passed as an int to the Rgb constructor.
            return new Rgb((int)(a.Red * m_scale1 * (b.Red * m_scale2)), (int)(a.Green * m_scale1 * (b.Green * m_scale2)), (int)(a.Blue * m_scale1 * (b.Blue * m_scale2)));
        }
        protected override Rgb Division(Rgb a, Rgb b)
        {
            // A channel with a zero divisor gives 255. Otherwise, for example, 100·0.5 / (50·0.5)
            // gives 2.
            return new Rgb(
                b.Red == 0 ? 255 : (int)(a.Red * m_scale1 / (b.Red * m_scale2)),
                b.Green == 0 ? 255 : (int)(a.Green * m_scale1 / (b.Green * m_scale2)),
                b.Blue == 0 ? 255 : (int)(a.Blue * m_scale1 / (b.Blue * m_scale2)));
        }
    }
}
