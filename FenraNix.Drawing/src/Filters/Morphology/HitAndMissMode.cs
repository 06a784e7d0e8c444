/*
 * Lists three morphology modes (hit-and-miss, thinning and thickening), stored in one byte.
 */
namespace FenraNix.Drawing.Filters.Morphology
{
    public enum HitAndMissMode : byte
    {
        HitAndMiss,
        Thinning,
        Thickening
    }
}
