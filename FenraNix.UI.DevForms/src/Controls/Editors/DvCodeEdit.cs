/*
 * Code text box that registers each new instance with DevFormsStyleController in its constructor.
 */
namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvCodeEdit : FenraNix.UI.WinForms.Controls.Editors.CodeTextBox
    {
        public DvCodeEdit()
        {
            DevFormsStyleController.Register(this);
        }
    }
}
