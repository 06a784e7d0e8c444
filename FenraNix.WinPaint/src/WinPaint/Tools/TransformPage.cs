/*
 * Builds a dialog where each property edit in the grid runs the filter again on a new copy of the
 * image and shows that copy as a zoomed preview. Result holds the newest copy and is what remains
 * when the form closes with OK or Cancel.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.Drawing;
using FenraNix.Drawing.Filters;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.WinPaint.Tools
{
    /// <summary>
    /// Shows a filter's settings next to a preview of the image it gives; Result is the filtered
    /// copy for the settings last shown.
    /// </summary>
    internal class TransformPage : Form
    {
        private readonly IFilter<Rgb> m_filter;
        private readonly Bitmap m_image;
        private readonly PictureBox m_preview;

        public Bitmap Result { get; private set; }

        public TransformPage(IFilter<Rgb> filter, Bitmap image)
        {
            Guard.ArgumentNotNull(filter, nameof(filter));
            Guard.ArgumentNotNull(image, nameof(image));

            m_filter = filter;
            m_image = image;

            // The title is the last dot-separated segment of the filter's display name, so
            // "Effects.Blur" gives "Blur"; a null display name leaves the title null.
            Text = UIMemberDescriptor.Create(filter.GetType()).DisplayName?.Split('.').Last();
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(640, 480);

            m_preview = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            var grid = new PropertyGrid { Dock = DockStyle.Right, Width = 220, SelectedObject = filter, ToolbarVisible = false };
            // The grid edits the filter object itself, so m_filter already carries the new value
            // when the preview is rebuilt.
            grid.PropertyValueChanged += (s, e) => RefreshPreview();

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            // Docking is laid out from the last-added control back to the first, so adding the
            // Fill preview first lets the grid and buttons take their edges before it fills the
            // rest.
            Controls.Add(m_preview);
            Controls.Add(grid);
            Controls.Add(buttons);

            // The first preview is built here, so Result is set even if no property is ever
            // edited.
            RefreshPreview();
        }

        private void RefreshPreview()
        {
            // The old bitmap is disposed only after the PictureBox has been pointed at the new
            // one, so the control is not left showing a disposed image.
            var previous = Result;
            Result = m_image.ApplyFiltersToClone(m_filter);
            m_preview.Image = Result;
            previous?.Dispose();
        }
    }
}
