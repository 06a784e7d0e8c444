/*
 * Image sizing modes, with fixed numeric values from 0 to 4.
 */
namespace FenraNix.UI.WinForms.Drawing
{
    internal enum ImageSizeMode
    {
        Normal = 0,
        CenterImage = 1,
        Stretch = 2,
        Zoom = 3,
        Fill = 4,
    }
}
