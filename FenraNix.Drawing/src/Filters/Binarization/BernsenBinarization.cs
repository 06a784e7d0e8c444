/*
 * Sets each pixel to LowerColor when its gray is at most the midpoint of the darkest and brightest
 * gray in its ThresholdDistance window, otherwise UpperColor.
 */
namespace FenraNix.Drawing.Filters.Binarization
{
    public class BernsenBinarization : BinarizationBase
    {
        public int ThresholdDistance { get; set; } = 3;

        public override void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.StateSafeTransformParallel((b, i, x) => x.Gray <= GetMinMaxAverageGray(b, i, ThresholdDistance) ? LowerColor : UpperColor);
        }
    }
}
