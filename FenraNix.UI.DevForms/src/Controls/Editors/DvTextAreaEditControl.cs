/*
 * A multi-line text editor on a DevExpress MemoEdit whose height can follow the number of text
 * lines, within a minimum and maximum line count. Value normalizes line breaks to
 * Environment.NewLine before showing the text. It still hands back the string exactly as it was
 * set, as long as the displayed text has not changed since. Gaining focus triggers a spell check,
 * and the base edit-value notification is forwarded as ValueChanged.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvTextAreaEditControl : MemoEdit, ITextAreaEditControl, IWrappedControl
    {
        /// <summary>
        /// _lastTextSet keeps the string passed to Value. _lastTextSetReplaced keeps the same
        /// string after line-break normalization, which is what Text receives.
        /// </summary>
        private string _lastTextSet, _lastTextSetReplaced;
        private readonly IControlVisualController m_controlInfo;

        public event EventHandler ValueChanged;

        object IEditControl.Value { get => EditValue; set => EditValue = value; }
        object IWrappedControl.Content => MaskBox;

        /// <summary>
        /// The number of lines in Text, one more than its count of line feeds; a null text counts
        /// as one line.
        /// </summary>
        private int m_lineCount = 1;

        public DvTextAreaEditControl()
        {
            DevFormsStyleController.Register(this);
            m_controlInfo = new WinFormsControlInfo(this);
        }

        public IControlVisualController VisualController => m_controlInfo;

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // In read-only mode, focusing the control leaves no text selected.
            if (ReadOnly)
                DeselectAll();

            DevFormsSpellCheck.SpellCheck(this);
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            m_lineCount = Text != null ? Text.Count(x => x == '\n') + 1 : 1;
            // When minimum and maximum are equal the height is fixed, so no resize happens.
            if (MinimumHeightLines != MaximumHeightLines)
                RefreshSize();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            if (MinimumHeightLines != MaximumHeightLines)
                RefreshSize();
        }

        private void RefreshSize()
        {
            Height = GetSize();
        }
        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(Width, GetSize());
        }
        public int GetSize()
        {
            // The line count is passed through ValueToRange with MinimumHeightLines and
            // MaximumHeightLines before sizing.
            var lines = m_lineCount.ValueToRange(MinimumHeightLines, MaximumHeightLines);
            var vi = ViewInfo;

            // The border size is the gap between the editor's bounds and its client area.
            var height = vi.Bounds.Height - vi.ClientRect.Height;
            // For example, font height 15, 3 lines and a 4-pixel border give 15 × 3 + 4 + 4 = 53.
            return MaskBox.Font.Height * lines + 4 + height;
        }

        protected override void RaiseEditValueChanged()
        {
            base.RaiseEditValueChanged();

            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        bool IControlWithReadOnly.ReadOnly
        {
            get => ReadOnly;
            set => ReadOnly = value;
        }

        public string Value
        {
            get
            {
                var text = Text;
                // While the shown text still equals the normalized string, the original is
                // returned. For example, a\nb shown as a\r\nb on Windows reads back as a\nb. After
                // an edit, the current Text is returned.
                return text != _lastTextSetReplaced ? text : _lastTextSet;
            }
            set
            {
                // Comparing with Value rather than Text means setting the same original string
                // again does nothing, even though Text holds the normalized form.
                if (value != Value)
                {
                    _lastTextSet = value;
                    // CR LF, a lone CR and a lone LF all become Environment.NewLine; null and
                    // empty strings are kept as they are.
                    _lastTextSetReplaced = !string.IsNullOrEmpty(value) ? Regex.Replace(value, "\\r\\n?|\\n", Environment.NewLine) : value;

                    Text = _lastTextSetReplaced;
                }
            }
        }
        public char PasswordChar { get => Properties.PasswordChar; set => Properties.PasswordChar = value; }
        public int MaximumLength { get => Properties.MaxLength; set => Properties.MaxLength = value; }
        public int MinimumHeightLines { get; set; }
        public int MaximumHeightLines { get; set; }
        public string Placeholder { get; set; }
    }
}
