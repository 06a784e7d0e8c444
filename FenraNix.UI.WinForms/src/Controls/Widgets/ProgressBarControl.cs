/*
 * Maps a fractional progress from 0 to 1 onto a WinForms progress bar that runs from 0 to 10000.
 */
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Widgets;

namespace FenraNix.UI.WinForms.Controls.Widgets
{
    public class ProgressBarControl : ProgressBar, IProgressBarControl
    {
        private double _position;
        
        public IControlVisualController VisualController { get; }
        public double Value
        {
            get { return _position; }
            set
            {
                // Values outside 0..1 are clamped, so 1.5 becomes 1 and -0.2 becomes 0.
                if (value < 0)
                    value = 0;
                else if (value > 1)
                    value = 1;

                if (_position != value)
                {
                    _position = value;
                    // Scales to the bar's range and truncates, so 0.12345 with Maximum 10000 gives
                    // 1234.
                    base.Value = (int)(_position * Maximum);
                }
            }
        }
        
        public ProgressBarControl()
        {
            this.VisualController = new WinFormsControlInfo(this);

            this.Minimum = 0;
            this.Maximum = 10000;
        }
    }
}
