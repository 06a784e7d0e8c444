/*
 * Callback shapes for per-pixel work. The ref parameter lets a callback rewrite the pixel in
 * place, optionally with its index or coordinates.
 */
namespace FenraNix.Drawing
{
    public delegate void PixelAction<T>(ref T pixel);
    public delegate void PixelWithIndexAction<T>(ref T pixel, int i);
    public delegate void PixelWithLocationAction<T>(ref T pixel, int x, int y);
}
