namespace FenraNix.Drawing.Filters.Binarization
{
    /// <summary>
    /// Based on the Otsu's method described in https://en.wikipedia.org/wiki/Otsu%27s_method
    /// </summary>
    public class OtsuBinarization : BinarizationBase
    {
        public override void Apply(Bitmap<Rgb> bitmap)
        {
            var threshold = GetOtsuThreshold(bitmap);
            // Pixels at or below the Otsu threshold become LowerColor and the rest UpperColor.
            bitmap.ProcessParallel((ref Rgb x) => x = x.Gray <= threshold ? LowerColor : UpperColor);
        }
    }
}
