/*
 * Draws a rectangle on the sorted corners, with a border PenSize thick and an optional FillColor
 * interior.
 */
namespace FenraNix.Drawing.Filters.Paint
{
    public class DrawRectangle : TwoPointsDrawObject
    {
        protected override void ApplyInner(Bitmap<Rgb> bitmap, int x0, int y0, int x1, int y1)
        {
            // With PenSize 1, x0 = 0 and x1 = 1 give a solid fill, while x1 = 2 leaves a one-pixel
            // interior inside the border.
            if (x0 + 2 * PenSize - 1 >= x1 || y0 + 2 * PenSize - 1 >= y1)
            {
                // To small rectangle to add border
                DrawRectangle(bitmap, PenColor, x0, y0, x1 - x0 + 1, y1 - y0 + 1);
                return;
            }

            var width = x1 - x0 + 1;
            var height = y1 - y0 + 1;

            DrawRectangle(bitmap, PenColor, x0, y0, width, PenSize);
            DrawRectangle(bitmap, PenColor, x0, y1 - PenSize + 1, width, PenSize);
            DrawRectangle(bitmap, PenColor, x0, y0, PenSize, height);
            DrawRectangle(bitmap, PenColor, x1 - PenSize + 1, y0, PenSize, height);

            if (FillColor.HasValue)
                DrawRectangle(bitmap, FillColor.Value, x0 + PenSize, y0 + PenSize, width - 2 * PenSize, height - 2 * PenSize);
        }
    }
}
