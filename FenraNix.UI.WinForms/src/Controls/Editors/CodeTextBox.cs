using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.Editors
{
    /// <summary>
    /// A multiline text box for source code: fixed-width font, tabs kept, no word wrap.
    /// </summary>
    public class CodeTextBox : TextBox
    {
        public CodeTextBox()
        {
            Multiline = true;
            AcceptsTab = true;
            AcceptsReturn = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            Font = new Font(FontFamily.GenericMonospace, 9f);
        }
    }
}
