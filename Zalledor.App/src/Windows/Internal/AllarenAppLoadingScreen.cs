using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.UI;

namespace Zalledor.App.Windows.Internal
{
    /// <summary>
    /// The screen shown while the program loads: once shown it runs Action (the load plan) in the
    /// background, with the steps marked InvokeEnabled run on the screen's thread, and closes when
    /// the plan ends. Title is its caption; Parameters (the extra start switches) are shown on it.
    /// </summary>
    internal sealed class AllarenAppLoadingScreen : Form
    {
        private readonly Label m_parameters;

        public UIBackgroundAction Action { get; set; }
        public string Title
        {
            get => Text;
            set => Text = value;
        }
        public string Parameters
        {
            get => m_parameters.Text;
            set => m_parameters.Text = value;
        }

        public AllarenAppLoadingScreen()
        {
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ClientSize = new Size(420, 80);
            m_parameters = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(m_parameters);
        }

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);

            var plan = Action?.ToExecutionPlan();
            if (plan != null)
            {
                var context = SynchronizationContext.Current;
                await Task.Run(() => plan.ExecuteAsync(context, CancellationToken.None));
            }
            Close();
        }
    }
}
