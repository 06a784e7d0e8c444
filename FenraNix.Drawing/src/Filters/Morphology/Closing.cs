/*
 * Closing dilates and then erodes the bitmap in place with the same structural element, which
 * fills small dark gaps.
 */
namespace FenraNix.Drawing.Filters.Morphology
{
    public class Closing : MorphologyBaseCore
    {
        public override void Apply(Bitmap<Rgb> bitmap)
        {
            new Dilitation { SE = SE }.Apply(bitmap);
            new Erosion { SE = SE }.Apply(bitmap);
        }
    }
}
