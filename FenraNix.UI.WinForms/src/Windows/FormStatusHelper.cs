/*
 * Shows a UIMessage as a single status strip inside a container. The first call creates and adds a
 * FormStatusControl, later calls reuse it; each call sets its icon, text and colors from the
 * message type. SetBonds places the strip just above a visible FormNavigationMenuControl, or at
 * the container's bottom, and runs again on every container resize. After 2.5 s the strip hides
 * unless the pointer is over it, and a newer call cancels the older pending hide.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Windows
{
    internal static class FormStatusHelper
    {
        public static void Show(Control container, UIMessage message)
        {
            var status = container.Controls.OfType<FormStatusControl>().FirstOrDefault();
            var added = false;
            if (status == null)
            {
                // A new strip stays hidden until it has been added and positioned.
                status = new FormStatusControl
                {
                    Visible = false,
                };
                added = true;
            }

            container.SuspendLayout();
            status.SuspendLayout();

            var icon = WinFormsPlatform.Instance.Icons.GetMessageIcon(message.Type);
            status.Icon = icon != null ? WinFormsTypesConverter.ToIcon(icon) : null;

            var text = new StringBuilder();
            // Title and message are trimmed and joined by a line break; parts that are empty or
            // white space are skipped.
            if (!string.IsNullOrWhiteSpace(message.Title))
                text.Append(message.Title.Trim());
            if (!string.IsNullOrWhiteSpace(message.Message))
            {
                if (text.Length > 0)
                    text.AppendLine();
                text.Append(message.Message.Trim());
            }
            status.Text = text.ToString();

            var color = UIColors.DataStateColor(message.Type);
            // The message type's color is brightened for the background and darkened for the text.
            status.BackColor = WinFormsTypesConverter.ToColor(color.Brightness(0.80), status.BackColor);
            status.ForeColor = WinFormsTypesConverter.ToColor(color.Brightness(-0.48), status.ForeColor);

            var baseControl = container.Controls.Cast<Control>().FirstOrDefault(x => x is FormNavigationMenuControl);

            if (added)
            {
                // Resize is hooked only for a newly added strip, and unhooked when its handle is
                // destroyed.
                status.HandleDestroyed += (sender, e) => container.Resize -= ContainerResize;
                container.Resize += ContainerResize;

                container.Controls.Add(status);
                // Brought to the front so it overlays the container's other controls.
                status.BringToFront();
            }

            SetBonds();

            status.ResumeLayout();
            container.ResumeLayout(false);

            status.Visible = true;
            HideGraduallyAsync(status);

            void SetBonds()
            {
                var cr = container.ClientRectangle;
                var baseTop = baseControl?.Visible == true ? baseControl.Location.Y : cr.Bottom;
                var size = status.GetPreferredSize(new Size(cr.Width, 0));
                // The strip is at least 23 px high and ends exactly at baseTop.
                var h = Math.Max(23, size.Height);
                status.SetBounds(0, baseTop - h, cr.Width, h);
            }

            void ContainerResize(object sender, EventArgs e) => SetBonds();


            async void HideGraduallyAsync(Control statusPanel)
            {
                // Each call stores a fresh tag, so an older loop sees a different tag and stops;
                // after Show at 0 s and 1 s, the first loop exits at 2.5 s and the second hides at
                // 3.5 s.
                var hideTag = new object();
                status.Tag = hideTag;
                await Task.Delay(TimeSpan.FromSeconds(2.5));
                while (status.Tag == hideTag && !statusPanel.IsDisposed)
                {
                    // While the pointer is inside the strip, it checks again every 0.2 s.
                    if (statusPanel.ClientRectangle.Contains(statusPanel.PointToClient(Control.MousePosition)))
                    {
                        await Task.Delay(TimeSpan.FromSeconds(0.2));
                        continue;
                    }

                    statusPanel.Visible = false;
                    break;
                }
            }
        }
    }
}
