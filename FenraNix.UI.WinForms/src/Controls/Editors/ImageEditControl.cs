/*
 * A bordered picture box that edits an image. A left click, when not read-only, asks UIManager for
 * a PNG or JPEG file and loads a copy of it. A right click on a shown image offers a menu item
 * that clears it. Value holds any object and is converted to the displayed Image by
 * WinFormsTypesConverter; only the Image setter raises ValueChanged, and setting Image directly
 * leaves Value unchanged. ForceImageSize drops a current image of another size, and RequiredSize
 * fixes the control's size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls.Panels;
using FenraNix.UI.WinForms.Resources;

namespace FenraNix.UI.WinForms.Controls.Editors
{
    [DefaultProperty("Image")]
    public class ImageEditControl : UserControl, IImageEditControl
    {
        #region Fields

        private readonly PictureBox PB_Image;
        private readonly FrameControl P_Border;

        private Size _forceImageSize;
        private int _requiredSize;
        private object _value;

        #endregion

        #region Events

        public event EventHandler ValueChanged;

        #endregion

        #region Properties

        public IControlVisualController VisualController { get; }

        public Image Image
        {
            get => PB_Image.Image;
            set
            {
                // Images are compared by reference: reassigning the same instance does nothing,
                // while a new instance with identical pixels still raises ValueChanged.
                if (!ReferenceEquals(PB_Image.Image, value))
                {
                    PB_Image.Image = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public object Value
        {
            get => _value;
            set
            {
                // object != compares references, so two separately boxed equal values still count
                // as a change and trigger a new conversion.
                if (_value != value)
                {
                    _value = value;
                    Image = WinFormsTypesConverter.ToImage(value);
                }
            }
        }
        public Size ForceImageSize
        {
            get => _forceImageSize;
            set
            {
                if (_forceImageSize != value)
                {
                    _forceImageSize = value;

                    // An empty size turns the check off. Otherwise a current image of another size
                    // is dropped; for example, forcing 16x16 clears a 32x32 image.
                    if (!value.IsEmpty && Image != null && Image.Size != value)
                        Image = null;
                }
            }
        }
        public bool ShowBorder
        {
            get => P_Border.ShowBorder;
            set => P_Border.ShowBorder = value;
        }
        public bool ReadOnly { get; set; }
        public int RequiredSize
        {
            get => _requiredSize;
            set
            {
                if (_requiredSize != value)
                {
                    _requiredSize = value;

                    // Zero or negative leaves the size alone. A positive value pins the minimum,
                    // maximum and actual size to a square 5 pixels larger; 32 gives 37x37.
                    if (_requiredSize > 0)
                        MinimumSize = MaximumSize = Size = new Size(_requiredSize + 5, _requiredSize + 5);
                }
            }
        }

        #endregion

        #region Constructors

        public ImageEditControl()
        {
            VisualController = new WinFormsControlInfo(this);

            SuspendLayout();
            // The control is fixed at 21x21 until RequiredSize changes it; equal minimum and
            // maximum keep layout from resizing it.
            MinimumSize = MaximumSize = Size = new Size(21, 21);

            P_Border = new FrameControl();
            P_Border.SuspendLayout();
            {
                P_Border.Dock = DockStyle.Fill;
                // CenterImage draws the bitmap at its own size, centred and cropped if larger than
                // the box.
                PB_Image = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.CenterImage };

                P_Border.Controls.Add(PB_Image);
            }
            Controls.Add(P_Border);
            P_Border.ResumeLayout();
            ResumeLayout();

            // Events
            PB_Image.Cursor = Cursors.Hand;
            PB_Image.MouseUp += PB_Image_MouseUp;
        }

        #endregion

        #region Events handlers

        /// <summary>
        /// As an async void event handler, it hands control back to the message loop at each await.
        /// Load errors are caught and shown through UIManager.
        /// </summary>
        private async void PB_Image_MouseUp(object sender, MouseEventArgs e)
        {
            if (ReadOnly)
                return;

            if (e.Button == MouseButtons.Left)
            {
                var path = await UIManager.SelectFileAsync("PNG (.png)|*.png|JPEG (.jpg, .jpeg, .jpe, .jfif)|*.jpg; *.jpeg; *.jpe; *.jfif");
                // A null or empty path leaves the current image unchanged.
                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        using (var fileImage = Bitmap.FromFile(path))
                        {
                            // The pixels are copied into a new Bitmap so the file-backed image can
                            // be disposed at once; an image from Image.FromFile keeps its file
                            // locked for as long as it lives.
                            var image = new Bitmap(fileImage);
                            Image = image;
                        }
                    }
                    catch (Exception exc)
                    {
                        await UIManager.ShowExceptionAsync(this, exc);
                    }
                }
            }
            else if (e.Button == MouseButtons.Right && Image != null)
            {
                // A new menu is built on each right click; its one item clears Image, which raises
                // ValueChanged.
                var cms = new ContextMenuStrip
                {
                    Items =
                    {
                        {
                            Strings.Remove, null, (s, e2) =>
                            {
                                Image = null;
                            }
                        }
                    }
                };
                // Disposal is posted with BeginInvoke, so it runs after the Closed event finishes
                // rather than inside the menu's own handler.
                cms.Closed += (s3, e3) => cms.BeginInvoke(new Action(cms.Dispose));
                cms.Show(Cursor.Position);
            }
        }

        #endregion
    }
}
