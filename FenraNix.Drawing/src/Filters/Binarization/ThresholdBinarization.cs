/*
 * Maps each pixel to LowerColor or UpperColor by comparing its gray, or its raw value for byte
 * bitmaps, to one Threshold that defaults to 128.
 */
namespace FenraNix.Drawing.Filters.Binarization
{
    /// <summary>
    /// Fixed thresholding; all values above 128 are converted to white.
    /// </summary>
    public class ThresholdBinarization : BinarizationBase, IFilter<byte>
    {
        public byte Threshold { get; set; }

        public ThresholdBinarization() { Threshold = 128; }
        public ThresholdBinarization(byte threshold)
        {
            Threshold = threshold;
        }

        public override void Apply(Bitmap<Rgb> bitmap)
        {
            // A gray equal to Threshold counts as lower: 128 becomes LowerColor and 129 becomes
            // UpperColor.
            bitmap.ProcessParallel((ref Rgb x) => x = x.Gray <= Threshold ? LowerColor : UpperColor);
        }
        public void Apply(Bitmap<byte> bitmap)
        {
            // A byte bitmap has no Rgb pixels, so each output color is reduced to its gray value
            // once before the parallel pass.
            var lowerColor = LowerColor.Gray;
            var upperColor = UpperColor.Gray;
            bitmap.ProcessParallel((ref byte x) => x = x <= Threshold ? lowerColor : upperColor);
        }
    }
}
