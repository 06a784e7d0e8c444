/*
 * An XtraForm that holds a FormControllerBase as its proxy. A keystroke goes first to the
 * controller, then to the default form handling, then to the controller's after hook, and stops at
 * the first that reports it handled.
 */
using DevExpress.XtraEditors;
using FenraNix.UI.WinForms.Windows;
using System.Windows.Forms;

namespace FenraNix.UI.DevForms.Windows
{
    class DvFormTarget : XtraForm, FenraNix.UI.Controls.IControlTarget
    {
        public FormControllerBase FormController { get; private set; }

        FenraNix.UI.Controls.IControl FenraNix.UI.Controls.IControlTarget.Proxy
        {
            get => FormController;
            // The cast throws if the proxy is not a FormControllerBase.
            set => FormController = (FormControllerBase) value;
        }

        /// <summary>
        /// Reads the controller, so the proxy must be set before the form is shown.
        /// </summary>
        protected override bool ShowWithoutActivation => FormController.ShowWithoutActivation;

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return FormController.ProcessWindowCmdKey(this, keyData) || base.ProcessCmdKey(ref msg, keyData) || FormController.ProcessWindowCmdKeyAfter(this, keyData);
        }
    }
}
