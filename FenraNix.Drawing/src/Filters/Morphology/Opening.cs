/*
 * Opening erodes and then dilates the bitmap in place with the same structural element, which
 * removes small bright specks.
 */
namespace FenraNix.Drawing.Filters.Morphology
{
    public class Opening : MorphologyBaseCore
    {
        public override void Apply(Bitmap<Rgb> bitmap)
        {
            new Erosion { SE = SE }.Apply(bitmap);
            new Dilitation { SE = SE }.Apply(bitmap);
        }
    }
}
