/*
 * Base class for shapes defined by a list of points; Apply skips a null or empty Points array, so
 * ApplyInner always receives at least one point.
 */
using FenraNix.Utils;

namespace FenraNix.Drawing.Filters.Paint
{
    public abstract class MultiPointsDrawObject : BitmapDrawObject
    {
        protected abstract void ApplyInner(Bitmap<Rgb> bitmap, Vector[] points);

        public Vector[] Points { get; set; }

        public sealed override void Apply(Bitmap<Rgb> bitmap)
        {
            if (Points == null || Points.Length == 0)
                return;

            ApplyInner(bitmap, Points);
        }
    }
}
