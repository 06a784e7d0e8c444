/*
 * Wraps the DevExpress marquee progress bar and adds only a WinForms visual controller built over
 * the control itself.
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
    class DvMarqueeProgressBarControl : MarqueeProgressBarControl, IMarqueeProgressBarControl
    {
        public IControlVisualController VisualController { get; }

        public DvMarqueeProgressBarControl()
        {
            VisualController = new WinFormsControlInfo(this);   
        }
    }
}
