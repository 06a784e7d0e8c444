/*
 * Filter that passes ClearColor to the bitmap's Clear method; ClearColor starts as white.
 */
namespace FenraNix.Drawing.Filters.Paint
{
    public class Clear : IFilter<Rgb>
    {
        #region Properties

        public Rgb ClearColor { get; set; }

        #endregion

        #region Constructors

        public Clear()
        {
            ClearColor = RgbColors.White;
        }

        #endregion

        #region Processing

        public void Apply(Bitmap<Rgb> bitmap)
        {
            bitmap.Clear(ClearColor);
        }

        #endregion
    }
}
