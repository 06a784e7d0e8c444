/*
 * Zeroes any chosen subset of the red, green and blue channels in place. The static presets are
 * named for the channels they keep, not the ones they remove: Red clears green and blue, and
 * RedGreen clears only blue. Each preset getter builds a new instance, so changing one preset's
 * flags affects no other caller.
 */
namespace FenraNix.Drawing.Filters.Common
{
    public class ColorFilter : IFilter<Rgb>
    {
        #region Properties

        public static ColorFilter Red => new ColorFilter(false, true, true);
        public static ColorFilter Green => new ColorFilter(true, false, true);
        public static ColorFilter Blue => new ColorFilter(true, true, false);
        public static ColorFilter RedGreen => new ColorFilter(false, false, true);
        public static ColorFilter RedBlue => new ColorFilter(false, true, false);
        public static ColorFilter GreenBlue => new ColorFilter(true, false, false);

        public bool RemoveRed { get; set; }
        public bool RemoveGreen { get; set; }
        public bool RemoveBlue { get; set; }

        #endregion
        #region Ctors

        /// <summary>
        /// With all flags false, Apply leaves every pixel as it was.
        /// </summary>
        public ColorFilter()
        {
            RemoveRed = false;
            RemoveGreen = false;
            RemoveBlue = false;
        }
        public ColorFilter(bool removeRed, bool removeGreen, bool removeBlue)
        {
            RemoveRed = removeRed;
            RemoveGreen = removeGreen;
            RemoveBlue = removeBlue;
        }

        #endregion

        #region Methods

        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.Process((ref Rgb x) =>
            {
                if (RemoveRed)
                    x.Red = 0;
                if (RemoveGreen)
                    x.Green = 0;
                if (RemoveBlue)
                    x.Blue = 0;
            });
        }

        #endregion
    }
}
