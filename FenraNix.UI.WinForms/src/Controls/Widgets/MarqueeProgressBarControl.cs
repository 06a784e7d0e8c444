/*
 * A standard progress bar fixed to the marquee style, an indeterminate animation, that exposes a
 * WinForms visual controller for the framework's control interface.
 */
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Widgets;

namespace FenraNix.UI.WinForms.Controls.Widgets
{
    public class MarqueeProgressBarControl : System.Windows.Forms.ProgressBar, IMarqueeProgressBarControl
    {
        private readonly IControlVisualController m_controlInfo;

        public IControlVisualController VisualController => m_controlInfo;

        public MarqueeProgressBarControl()
        {
            this.m_controlInfo = new WinFormsControlInfo(this);
            this.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        }
    }
}
