/*
 * Holds the structural element shared by the morphology filters; every filter starts with one
 * shared radius-1 circle, which is a 3×3 cross.
 */
namespace FenraNix.Drawing.Filters.Morphology
{
    public abstract class MorphologyBaseCore : IFilter<Rgb>
    {
        private static readonly StructuralElement DefaultSE = StructuralElement.CreateCircle(1);

        public StructuralElement SE { get; set; } = DefaultSE;

        public abstract void Apply(Bitmap<Rgb> bitmap);
    }
}
