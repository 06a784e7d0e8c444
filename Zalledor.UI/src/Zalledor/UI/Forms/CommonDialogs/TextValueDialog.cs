using System.Drawing;
using System.Windows.Forms;

namespace Zalledor.UI.Forms.CommonDialogs
{
    /// <summary>
    /// A small modal window that asks for one line of text: Enter or OK closes it with OK and
    /// Value holds the text, Escape or Cancel closes it with Cancel. The title is the form's Text.
    /// </summary>
    public class TextValueDialog : ZalledorForm
    {
        private readonly TextBox m_value;

        public TextValueDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 76);

            m_value = new TextBox { Location = new Point(12, 12), Width = 296, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 42), Width = 75 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 42), Width = 75 };
            Controls.AddRange(new Control[] { m_value, ok, cancel });

            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The text is shown as password characters.
        /// </summary>
        public bool IsPassword
        {
            get => m_value.UseSystemPasswordChar;
            set => m_value.UseSystemPasswordChar = value;
        }

        public string Value
        {
            get => m_value.Text;
            set => m_value.Text = value;
        }
    }
}
