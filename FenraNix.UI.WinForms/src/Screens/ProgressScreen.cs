/*
 * Builds the progress dialog from three stacked docked rows (title, progress bar, state) and a
 * Cancel button anchored bottom-right. The base class supplies ProgressControl, AllowCancel and
 * Cancel, and calls the two Set overrides to update the labels. The progress bar is added and
 * Cancel's visibility is set only once the window handle is created.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Screens;

namespace FenraNix.UI.WinForms.Screens
{
    /// <summary>
    /// The platform's progress window: the step title, the progress bar, the step state and a
    /// Cancel button when the action can be cancelled.
    /// </summary>
    public class ProgressScreen : ProgressScreenBase, IExecutionPlanProgressScreen
    {
        private readonly Label _title;
        private readonly Label _state;
        private readonly Button _cancel;

        public ProgressScreen()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 110);
            Padding = new Padding(12);

            _title = new Label { Dock = DockStyle.Top, Height = 20, AutoEllipsis = true };
            _state = new Label { Dock = DockStyle.Top, Height = 20, AutoEllipsis = true, ForeColor = SystemColors.GrayText };
            _cancel = new Button { Text = "Cancel", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Visible = false };
            // The button sits inside the padding at the bottom-right corner. With the default
            // 75x23 button, that puts it at (313, 75).
            _cancel.Location = new Point(ClientSize.Width - Padding.Right - _cancel.Width, ClientSize.Height - Padding.Bottom - _cancel.Height);
            _cancel.Click += (s, e) =>
            {
                // The button is disabled on its first click, so Cancel runs once.
                _cancel.Enabled = false;
                Cancel();
            };

            Controls.Add(_cancel);
            Controls.Add(_state);
            Controls.Add(_title);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            ProgressControl.Dock = DockStyle.Top;
            ProgressControl.Height = 20;
            // ProgressControl is added here rather than in the constructor, and then moved in the
            // child order so it docks among the label rows.
            Controls.Add(ProgressControl);
            // Below the title: docking goes from the last added control.
            Controls.SetChildIndex(ProgressControl, 1);
            // AllowCancel is read once, when the handle is created.
            _cancel.Visible = AllowCancel;
        }

        protected override void SetStepTitle(string title)
        {
            _title.Text = title;
        }
        protected override void SetStepState(string state)
        {
            _state.Text = state;
        }
    }
}
