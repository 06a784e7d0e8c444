/*
 * Replaces every pixel with its luma, 0.299 R + 0.587 G + 0.114 B truncated to a byte, written to
 * all three channels.
 */
namespace FenraNix.Drawing.Filters.Common
{
    public class Gray : IFilter<Rgb>
    {
        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.ProcessParallel((ref Rgb px) =>
            {
                var val = (byte)(0.299 * px.Red + 0.587 * px.Green + 0.114 * px.Blue);
                px.Red = val;
                px.Green = val;
                px.Blue = val;
            });
        }
    }
}
