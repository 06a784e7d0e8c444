/*
 * Shifts every color channel by Level for Rgb and Argb bitmaps, either in place or from one bitmap
 * into another. The Argb versions carry alpha through unchanged.
 */
namespace FenraNix.Drawing.Filters.Common
{
    /// <summary>
    /// Modifies brightness of image by specified offset (-255, 255).
    /// </summary>
    public class Brightness : IFilter<Rgb>, IFilter<Argb>
    {
        public int Level { get; set; }

        public Brightness() { }
        /// <summary>
        /// This constructor takes a byte, so it can only set levels 0–255; a negative offset has to
        /// be assigned through Level.
        /// </summary>
        public Brightness(byte level)
        {
            Level = level;
        }

        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.ProcessParallel((ref Rgb x) => x += Level);
        }
        public void ApplyTo(Bitmap<Rgb> read, Bitmap<Rgb> write)
        {
            read.MomentProcessParallel(write, x => x.B = x.A + Level);
        }

        public void Apply(Bitmap<Argb> bitmap)
        {
            bitmap.ProcessParallel((ref Argb x) => x.SetRgb(x.Red + Level, x.Green + Level, x.Blue + Level));
        }
        public void ApplyTo(Bitmap<Argb> read, Bitmap<Argb> write)
        {
            read.MomentProcessParallel(write, x => x.B = new Argb(x.A.Alpha, x.A.Red + Level, x.A.Green + Level, x.A.Blue + Level));
        }
    }
}
