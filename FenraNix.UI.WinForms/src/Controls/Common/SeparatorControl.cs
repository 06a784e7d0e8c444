using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// A horizontal control that, in addition to the separation lines, can display text information.
    /// </summary>
    /// <seealso cref="Control" />
    /// <seealso cref="ISeparatorControl"/>
    public class SeparatorControl : Control, ISeparatorControl
    {
        /// <summary>
        /// Contains control visual properties.
        /// </summary>
        public IControlVisualController VisualController { get; }
        /// <summary>
        /// Gets or sets separator caption.
        /// </summary>
        /// <value>
        /// The caption.
        /// </value>
        public string Caption
        {
            get => Text;
            set
            {
                if (Text != value)
                {
                    Text = value;
                    Invalidate();
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorControl"/> class.
        /// </summary>
        public SeparatorControl()
        {
            VisualController = new WinFormsControlInfo(this);

            MinimumSize = new Size(0, 10);
            MaximumSize = new Size(0, 10);

            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }


        /// <summary>
        /// Raises the <see cref="Control.Paint" /> event.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs" /> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (var stringFormat = GetStringFormat())
            {
                var g = e.Graphics;
                var bounds = Bounds;
                var middle = bounds.Height / 2;

                if (string.IsNullOrEmpty(Caption) || bounds.Width < 100)
                {
                    g.DrawLine(Pens.Silver, 0, middle, bounds.Width, middle);
                }
                else
                {
                    var caption = new StringBuilder();

                    for (var i = 0; i < Caption.Length; i++)
                    {
                        if (i > 0)
                            caption.Append(' ');
                        caption.Append(char.ToUpper(Caption[i]));
                    }

                    using (var font = new Font("Tahoma", 6.25f))
                    using (var brush = new SolidBrush(Color.DimGray))
                    {
                        var text = caption.ToString();
                        var lineSpacing = 5;
                        var horizontalMargin = 60;
                        var textSize = g.MeasureString(text, font, bounds.Width - horizontalMargin, stringFormat);
                        var textBounds = new RectangleF((bounds.Width - textSize.Width) / 2, 0, textSize.Width, bounds.Height);

                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                        g.DrawString(text, font, brush, textBounds);

                        g.DrawLine(Pens.Silver, 0, middle, textBounds.Left - lineSpacing, middle);
                        g.DrawLine(Pens.Silver, textBounds.Right + lineSpacing, middle, bounds.Width, middle);
                    }
                }
            }
        }

        /// <summary>
        /// Determines the preferred size of this instance.
        /// </summary>
        /// <param name="proposedSize">The proposed size.</param>
        /// <returns></returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(proposedSize.Width, 10);
        }
        /// <summary>
        /// Gets text format.
        /// </summary>
        /// <returns></returns>
        private StringFormat GetStringFormat()
        {
            return new StringFormat(StringFormat.GenericDefault)
            {
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                Alignment = StringAlignment.Center,
            };
        }
    }
}
