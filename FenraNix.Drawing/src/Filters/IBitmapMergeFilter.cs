/*
 * Merge filter that combines a bitmap with a second, mask bitmap.
 */
namespace FenraNix.Drawing.Filters
{
    public interface IBitmapMergeFilter
    {
        void Apply(Bitmap<Rgb> bitmap, Bitmap<Rgb> maskBitmap);
    }
}
