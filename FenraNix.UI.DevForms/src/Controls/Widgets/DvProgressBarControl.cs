/*
 * Drives the DevExpress progress bar from a fractional Value between 0 and 1, scaled onto a fixed
 * maximum of 10000 position steps.
 */
using System.Windows.Forms;
using FenraNix.UI.Controls.Widgets;
using DevExpress.XtraEditors;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.DevForms;
using FenraNix.UI.DevForms.Controls.Widgets;
using FenraNix.UI.Controls;

namespace FenraNix.UI.DevForms.Controls.Widgets
{
    class DvProgressBarControl : ProgressBarControl, IProgressBarControl
    {
        private double _position;

        public IControlVisualController VisualController { get; }

        /// <summary>
        /// Out-of-range values are clamped first. The fraction is stored and the bar position is
        /// truncated, so 0.12345 gives Position 1234 and 1.5 gives 10000.
        /// </summary>
        public double Value
        {
            get => _position;
            set
            {
                if (value < 0)
                    value = 0;
                if (value > 1)
                    value = 1;

                if (_position != value)
                {
                    _position = value;
                    Position = (int)(_position * Properties.Maximum);
                }
            }
        }

        public DvProgressBarControl()
        {
            VisualController = new WinFormsControlInfo(this);

            Properties.Maximum = 10000;
        }
    }
}
