/*
 * Shows one UIColor as a filled, outlined swatch. A left click, when not read-only, builds a menu
 * with ColorEditMenuBuilder and hands it to SectionController. The menu's callbacks draw 16x16
 * previews, assign a picked color to Value, or open a ColorDialog whose result is also assigned to
 * Value. Every change goes through the Value setter, which repaints once a handle exists and
 * raises ValueChanged. SectionController has to be set before the first left click reaches
 * OnMouseClick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms.Drawing;

namespace FenraNix.UI.WinForms.Controls.Editors
{
    public class ColorEditControl : Panel, IColorEditControl
    {
        #region Fields

        private UIColor _value;
        private bool _readOnly;

        #endregion

        #region Events

        public event EventHandler ValueChanged;

        #endregion

        #region Properties

        public IControlVisualController VisualController { get; }

        public ISectionController SectionController { get; set; }

        #region IColorEditControl

        /// <summary>
        /// An assigned null is stored as UIColor.Default, so the untyped view never holds null.
        /// </summary>
        object IEditControl.Value { get => Value; set => Value = (UIColor?)value ?? UIColor.Default; }

        public UIColor Value
        {
            get => _value;
            set
            {
                // Assigning an equal color does nothing: there is no repaint and no ValueChanged.
                if (_value != value)
                {
                    _value = value;

                    // Before the handle exists there is nothing on screen to repaint, and the
                    // first paint reads the new value.
                    if (IsHandleCreated)
                        Invalidate();

                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                if (_readOnly != value)
                {
                    _readOnly = value;

                    if (IsHandleCreated)
                        Invalidate();

                    // The cursor follows the same rule as OnMouseClick: a hand while editable, the
                    // default arrow while read-only.
                    Cursor = ReadOnly ? Cursors.Default : Cursors.Hand;
                }
            }
        }

        #endregion

        #endregion

        #region Constructors

        public ColorEditControl()
        {
            // The minimum is a 21-pixel square scaled by the display factor; a factor of 1.5 gives
            // (int)31.5 = 31.
            var fs = this.GetScaleFactor();
            var size = (int)(21 * fs);

            // ResizeRedraw repaints the whole swatch on resize, and double buffering with
            // AllPaintingInWmPaint avoids flicker.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            VisualController = new WinFormsControlInfo(this);
            MinimumSize = new Size(size, size);
            Cursor = Cursors.Hand;
        }

        #endregion

        #region Overrides

        protected override void OnPaint(PaintEventArgs e)
        {
            Color color;
            Color backColor;

            // The value is resolved through the style manager first; a default result paints the
            // control's own BackColor with a silver outline.
            var c = WinFormsPlatform.Instance.StyleManager.ResolveColor(Value);
            if (c.IsDefault)
            {
                color = Color.Silver;
                backColor = BackColor;
            }
            else
            {
                backColor = c.ToColor();
                // The outline is the fill shifted against its HSL brightness: fills at 0.48 or
                // above get -0.48 (darker), darker fills get +0.48 (lighter).
                var brightness = backColor.GetBrightness() >= 0.48 ? -0.48f : 0.48f;
                color = c.Brightness(brightness).ToColor();
            }

            using var pn = new Pen(color);
            using var br = new SolidBrush(backColor);

            // Width - 1 and Height - 1 keep the outline's right and bottom edges inside the client
            // area, because DrawRectangle covers one pixel beyond the given size.
            var rect = new Rectangle(0, 0, Width - 1, Height - 1);
            e.Graphics.FillRectangle(br, rect);
            e.Graphics.DrawRectangle(pn, rect);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // ExecuteLinkAsync is started without awaiting, so the handler returns at once.
            if (e.Button == MouseButtons.Left && !ReadOnly)
                SectionController.ExecuteLinkAsync(CreateColorMenu(), this);
        }

        #endregion

        #region Menu

        private UIMenu CreateColorMenu()
        {
            // The builder receives three callbacks: a 16x16 solid preview image for a color, an
            // action that assigns a chosen color to Value, and a custom-color handler that opens
            // the system ColorDialog.
            return ColorEditMenuBuilder.Build(
                color =>
                {
                    var c = color.ToColor();
                    return ImageHelper.CreateSolidImage(16, 16, c, c);
                },
                color => Value = color,
                () =>
                {
                    // When the current value converts to Color.Empty, the dialog keeps its own
                    // starting color.
                    var fromColor = Value.ToColor(Color.Empty);

                    using (var cd = new ColorDialog())
                    {
                        if (!fromColor.IsEmpty)
                            cd.Color = fromColor;
                        cd.AnyColor = true;
                        cd.SolidColorOnly = false;
                        cd.FullOpen = true;

                        if (cd.ShowDialog() == DialogResult.OK)
                            Value = UIColor.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);

                        // The color is already applied here, so the callback returns null whether
                        // or not the dialog was confirmed.
                        return null;
                    }
                });
        }

        #endregion
    }
}
