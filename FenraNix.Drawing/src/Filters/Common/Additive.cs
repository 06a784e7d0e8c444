/*
 * Adds a fixed Color to pixels, either in place with Apply or from the read bitmap into the write
 * bitmap with ApplyTo.
 */
namespace FenraNix.Drawing.Filters.Common
{
    public class Additive : IFilter<Rgb>
    {
        public Rgb Color { get; set; }

        public Additive() { }
        public Additive(byte red, byte green, byte blue) : this(new Rgb(red, green, blue)) { }
        public Additive(Rgb color)
        {
            Color = color;
        }

        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.ProcessParallel((ref Rgb x) => x += Color);
        }
        public void ApplyTo(Bitmap<Rgb> read, Bitmap<Rgb> write)
        {
            read.MomentProcessParallel(write, x => x.B = x.A + Color);
        }
    }
}
