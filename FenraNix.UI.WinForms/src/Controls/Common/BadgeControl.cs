/*
 * Shows a short caption as an auto-sized label with white text on a coloured background. Caption
 * maps onto the label text, and Color onto BackColor.
 */
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// A short caption on a coloured background.
    /// </summary>
    public class BadgeControl : Label, IBadgeControl
    {
        private UIColor _color;

        public IControlVisualController VisualController { get; }

        public string Caption
        {
            get => Text;
            set => Text = value;
        }
        public UIColor Color
        {
            get => _color;
            set
            {
                _color = value;
                // The second argument is the fallback colour, the same ControlDark the constructor
                // starts with.
                BackColor = WinFormsTypesConverter.ToColor(value, SystemColors.ControlDark);
            }
        }

        public BadgeControl()
        {
            VisualController = new WinFormsControlInfo(this);
            AutoSize = true;
            // Keeps the text 4 pixels from the sides and 1 from top and bottom; with AutoSize the
            // label grows by these amounts.
            Padding = new Padding(4, 1, 4, 1);
            ForeColor = System.Drawing.Color.White;
            BackColor = SystemColors.ControlDark;
        }
    }
}
