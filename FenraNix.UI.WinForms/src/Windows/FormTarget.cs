/*
 * A form hosting a FormControllerBase as its proxy and handing it ShowWithoutActivation and
 * command keys. A key goes to the controller first, then to normal form handling, then to the
 * controller's after-hook; the first one that returns true stops the chain.
 */
using System.Windows.Forms;
using FenraNix.UI.Controls;

namespace FenraNix.UI.WinForms.Windows
{
    internal class FormTarget : Form, IControlTarget
    {
        public FormControllerBase FormController { get; private set; }
        IControl IControlTarget.Proxy { get => FormController; set => FormController = (FormControllerBase)value; }

        protected override bool ShowWithoutActivation => FormController.ShowWithoutActivation;
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return FormController.ProcessWindowCmdKey(this, keyData)
                   || base.ProcessCmdKey(ref msg, keyData)
                   || FormController.ProcessWindowCmdKeyAfter(this, keyData);
        }
    }
}
