/*
 * Turns pixels whose gray lies inside an inclusive band into LowerColor and all others into
 * UpperColor; the band defaults to 76–153.
 */
namespace FenraNix.Drawing.Filters.Binarization
{
    /// <summary>
    /// Binarization by dual thresholding
    /// </summary>
    public class DoubleThresholdBinarization : BinarizationBase
    {
        public byte ThresholdBegin { get; set; }
        public byte ThresholdEnd { get; set; }

        public DoubleThresholdBinarization()
        {
            ThresholdBegin = 76;
            ThresholdEnd = 153;
        }
        public DoubleThresholdBinarization(byte thresholdBegin, byte thresholdEnd)
        {
            ThresholdBegin = thresholdBegin;
            ThresholdEnd = thresholdEnd;
        }

        public override void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.Process((ref Rgb x) =>
            {
                var value = x.Gray;
                // With the defaults, gray 100 becomes LowerColor while 40 or 200 becomes
                // UpperColor. If ThresholdBegin exceeds ThresholdEnd, no pixel matches.
                x = value >= ThresholdBegin && value <= ThresholdEnd ? LowerColor : UpperColor;
            });
        }
    }
}
