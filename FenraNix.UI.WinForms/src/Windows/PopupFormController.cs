/*
 * Form controller for popups whose Content reads and writes the form's control collection through
 * the WinForms type converter.
 */
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Windows
{
    internal class PopupFormController : FormControllerBase
    {
        public override object Content
        {
            get => WinFormsTypesConverter.GetContentFormControlCollection(Form.Controls);
            set => WinFormsTypesConverter.SetContentFormControlCollection(Form.Controls, value);
        }

        public PopupFormController(Form form) : base(form) { }
    }
}
