/*
 * Base for small icon nodes: a fixed 40x40 rectangle, with minimum and maximum size equal, an
 * input handle at the top centre and an output at the bottom centre. Draw lets Element paint the
 * box first, then places Image centred over it and scaled to ImageSize.
 */
using Zalledor.Controls.Flowchart.Controllers;
using Zalledor.Internal.Enums;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalledor.Controls.Flowchart.Elements
{
    /// <summary>
    /// Image element with text.
    /// </summary>
    [Element(typeof(DefaultController))]
    public abstract class ImageElement : Element
    {
        public ElementConnectorHandler InConnectHandle { get; private set; }
        public ElementConnectorHandler OutConnectHandle { get; private set; }

        public Image Image { get; private set; }
        /// <summary>
        /// Defaults to 24x24; subclasses may change it, and Draw both centres and scales the image
        /// to this size.
        /// </summary>
        public Size ImageSize { get; protected set; }

        public ImageElement(Image image)
        {
            Image = image;
            ImageSize = new Size(24, 24);
            InConnectHandle = new ElementConnectorHandler(null, this, true, new PointF(0.5f, 0));
            OutConnectHandle = new ElementConnectorHandler(null, this, false, new PointF(0.5f, 1f));


            TopFillColor = Color.White;
            BottomFillColor = Color.FromArgb(245, 245, 245);
            BorderPen = Pens.Silver;
            Rectangle = new Rectangle(0, 0, 40, 40);
            MinimumSize = Rectangle.Size;
            MaximumSize = Rectangle.Size;
        }

        public override IEnumerable<ElementConnectorHandler> GetConnectors()
        {
            // A new array is built on each call, but it always holds the same two handler objects.
            return new[] { InConnectHandle, OutConnectHandle };
        }
        public override GraphicsPath GetDrawPath(Rectangle rec)
        {
            var gp = new GraphicsPath();
            gp.AddRectangle(rec);

            return gp;
        }

        protected override void Draw(Graphics graphics, Rectangle rec, bool vidmoMode, bool drawText)
        {
            base.Draw(graphics, rec, vidmoMode, drawText);
            // With the default sizes, (40 - 24) / 2 gives an 8-pixel inset on each side.
            var point = new Rectangle(
                rec.Left + (rec.Width - ImageSize.Width) / 2,
                rec.Top + (rec.Height - ImageSize.Height) / 2,
                ImageSize.Width,
                ImageSize.Height
            );

            graphics.DrawImage(Image, point);
        }
    }
}
