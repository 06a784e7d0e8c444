using System.Drawing;

namespace FenraNix.WinPaint
{
    /// <summary>
    /// An image placed at Location over the document, in bitmap coordinates.
    /// </summary>
    public class PaintLayer
    {
        public Bitmap Image { get; set; }
        public Point Location { get; set; }
        /// <summary>
        /// True when the image was made for this layer alone (a clone, a loaded file), false when
        /// it belongs to someone else (the document background, a work layer's drawing).
        /// </summary>
        public bool OwnsImage { get; }
        public Rectangle Rectangle => new Rectangle(Location, Image?.Size ?? Size.Empty);

        public PaintLayer(Bitmap image, bool ownsImage, Point location)
        {
            Image = image;
            OwnsImage = ownsImage;
            Location = location;
        }

        /// <summary>
        /// The part of rectangle covered by the layer, in the layer image's own coordinates: a
        /// layer at (10,10) joined with (0,0,15,15) gives (0,0,5,5).
        /// </summary>
        public Rectangle GetJoinRectangle(Rectangle rectangle)
        {
            var result = Rectangle.Intersect(Rectangle, rectangle);
            result.Offset(-Location.X, -Location.Y);
            return result;
        }
    }
}
