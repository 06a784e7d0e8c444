using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.Custom
{
    /// <summary>
    /// Finds the value for a typed code, or lets the user pick it in a dialog.
    /// </summary>
    public abstract class SearchBoxDataSelector
    {
        /// <summary>
        /// The value for the code; null when nothing matches or the user cancels.
        /// </summary>
        public abstract object Search(string code);
        /// <summary>
        /// The value the user picks; null when the user cancels.
        /// </summary>
        public abstract object ShowSelectDialog(string filter);
    }

    /// <summary>
    /// A text box that shows the text of its value; a typed code (confirmed with Enter or by
    /// leaving the box) is searched by the data selector, and the button opens its select dialog.
    /// </summary>
    public class SearchBox : UserControl
    {
        private readonly TextBox _textBox;
        private readonly Button _button;
        private object _value;

        public event EventHandler ValueChanged;

        /// <summary>
        /// Clearing the text clears the value; otherwise the old text comes back.
        /// </summary>
        public bool AcceptEmpty { get; set; }
        public SearchBoxDataSelector DataSelector { get; set; }
        public object Value
        {
            get => _value;
            set
            {
                var changed = !Equals(_value, value);
                _value = value;
                RefreshText();
                if (changed)
                    ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SearchBox()
        {
            _textBox = new TextBox { Dock = DockStyle.Fill };
            _button = new Button { Dock = DockStyle.Right, Text = "...", Width = 24, TabStop = false };
            _textBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.Handled = e.SuppressKeyPress = true;
                    Confirm();
                }
            };
            _textBox.Leave += (s, e) => Confirm();
            _button.Click += (s, e) =>
            {
                var value = DataSelector?.ShowSelectDialog(_textBox.Text);
                if (value != null)
                    Value = value;
            };
            Controls.Add(_textBox);
            Controls.Add(_button);
            Height = _textBox.PreferredHeight;
        }

        /// <summary>
        /// The text shown for the value.
        /// </summary>
        protected virtual string GetValueText() => _value?.ToString();

        private void RefreshText() => _textBox.Text = GetValueText() ?? string.Empty;

        private void Confirm()
        {
            var text = _textBox.Text;
            if (text == (GetValueText() ?? string.Empty))
                return;

            if (string.IsNullOrWhiteSpace(text))
            {
                if (AcceptEmpty)
                    Value = null;
                else
                    RefreshText();
                return;
            }

            var value = DataSelector?.Search(text);
            if (value != null)
                Value = value;
            else
                RefreshText();
        }
    }
}
