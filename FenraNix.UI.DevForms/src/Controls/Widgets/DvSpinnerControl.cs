/*
 * Sets up the DevExpress wait panel as a centred spinner with a line animation, no caption or
 * description and a minimum size of 100 by 100 pixels, with a WinForms visual controller built
 * over itself.
 */
using System.Windows.Forms;
using FenraNix.UI.Controls.Widgets;
using DevExpress.XtraEditors;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms;
using System.Drawing;
using FenraNix.UI.DevForms;
using DevExpress.Utils.Animation;
using DevExpress.XtraWaitForm;
using FenraNix.UI.DevForms.Controls.Widgets;
using FenraNix.UI.Controls;

namespace FenraNix.UI.DevForms.Controls.Widgets
{
    class DvSpinnerControl : ProgressPanel, ISpinnerControl
    {
        public IControlVisualController VisualController { get; }

        protected override bool UseBaseBackColor => false;

        public DvSpinnerControl()
        {
            VisualController = new WinFormsControlInfo(this);

            ContentAlignment = ContentAlignment.MiddleCenter;
            WaitAnimationType = WaitingAnimatorType.Line;
            ShowCaption = false;
            ShowDescription = false;
            MinimumSize = new Size(100, 100);
        }
    }
}
