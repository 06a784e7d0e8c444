/*
 * Pulls every channel toward the mid value 127 through one lookup table built from Level.
 */
namespace FenraNix.Drawing.Filters.Common
{
    public class Contrast : IFilter<Rgb>
    {
        public byte Level { get; set; }

        public Contrast() { Level = 60; }
        public Contrast(byte level)
        {
            Level = level;
        }

        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.Data.ApplyLut(GetLut());
        }

        byte[] GetLut()
        {
            // The factor is Level / 255, at most 1 because Level is a byte, so Level 255 gives the
            // identity. With Level 60, 0 maps to 97 and 255 maps to 157.
            double contrast = (Level / 255.0f);
            var lut = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                double index = contrast * (i - 127) + 127;
                if (index > 255)
                    lut[i] = 255;
                else if (index < 0)
                    lut[i] = 0;
                else
                    lut[i] = (byte)index;
            }

            return lut;
        }
    }
}
