/*
 * Keeps the image object exactly as given and shows its converted form, zoomed to fit the control.
 */
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// Shows an image (any image object the platform converts) scaled to fit.
    /// </summary>
    public class ImageViewControl : PictureBox, IImageViewControl
    {
        private object _image;

        public IControlVisualController VisualController { get; }

        public new object Image
        {
            get => _image;
            set
            {
                // The original object is kept so the getter returns what was set. Null clears the
                // picture without calling the converter.
                _image = value;
                base.Image = value == null ? null : WinFormsTypesConverter.ToImage(value);
            }
        }

        public ImageViewControl()
        {
            VisualController = new WinFormsControlInfo(this);
            SizeMode = PictureBoxSizeMode.Zoom;
        }
    }
}
