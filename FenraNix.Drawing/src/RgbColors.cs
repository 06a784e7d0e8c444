/*
 * Shared named colors, each built once into a static readonly field; because Rgb is a struct, each
 * property returns a copy, so changing the value a caller gets back leaves the shared color
 * unchanged.
 */
namespace FenraNix.Drawing
{
    public static class RgbColors
    {
        #region Static fields

        private static readonly Rgb _black = new Rgb(0, 0, 0);
        private static readonly Rgb _white = new Rgb(255, 255, 255);
        private static readonly Rgb _red = new Rgb(255, 0, 0);
        private static readonly Rgb _green = new Rgb(0, 255, 0);
        private static readonly Rgb _blue = new Rgb(0, 0, 255);

        #endregion

        #region Static properties

        public static Rgb Black => _black;
        public static Rgb White => _white;
        public static Rgb Red => _red;
        public static Rgb Green => _green;
        public static Rgb Blue => _blue;

        #endregion
    }
}
