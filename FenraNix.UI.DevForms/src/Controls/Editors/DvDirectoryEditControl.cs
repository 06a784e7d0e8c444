/*
 * A directory path editor on ButtonEdit. It keeps the full path in _value, while its underlined,
 * hand-cursor text shows only the last path segment; clicking that text opens the path through the
 * shell. A clear button and a "..." picker button sit on the right, and the picker asks UIManager
 * for a directory. Pressing Enter after typing different text accepts that text if it names an
 * existing directory; otherwise it opens the picker. Losing focus restores the shown name, and
 * each accepted path goes through the Value setter, which updates the clear button and raises
 * ValueChanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    internal class DvDirectoryEditControl : ButtonEdit, IDirectoryEditControl
    {
        private readonly EditorButton _clearButton;
        private readonly EditorButton _pickerButton;
        /// <summary>
        /// _value holds the full path or null; _text holds the name the box should show when it is
        /// not being edited.
        /// </summary>
        private string _value;
        private string _text;

        #region Fields and Properties

        public event EventHandler ValueChanged;
        public IControlVisualController VisualController { get; }
        public ISectionController SectionController { get; set; }

        public string Value
        {
            get => this._value;
            set
            {
                if (this._value == value) return;
                // Empty input is stored as null, which hides the clear button and makes OnOpen do
                // nothing. For example, "C:\Data\Reports" shows "Reports", while "C:\Data\" shows
                // an empty box because GetFileName returns an empty string for it.
                this._value = !string.IsNullOrEmpty(value) ? value : null;
                Text = this._text = !string.IsNullOrEmpty(this._value) ? Path.GetFileName(this._value) : null;
                if (this._value != null && Focused)
                    SelectAll();

                this.OnValueChanged();
            }
        }
        object IEditControl.Value
        {
            get => Value;
            // A value that is not a string becomes null and clears the editor.
            set => Value = value as string;
        }

        #endregion

        public DvDirectoryEditControl()
        {
            this.VisualController = new WinFormsControlInfo(this);

            DevFormsStyleController.Register(this);
            DevFormsControlHelper.RegisterSelectAllOnFocus(this);

            this._clearButton = new ClearButton
            {
                IsLeft = false,
                Width = 21
            };
            this._clearButton.Click += (s, e) => this.OnClear();
            this._pickerButton = new PickerButton
            {
                IsLeft = false,
                Width = 21,
                Caption = "..."
            };
            this._pickerButton.Click += (s, e) => this.OnBrowse();

            Properties.Buttons.Clear();
            Properties.Buttons.Add(this._clearButton);
            Properties.Buttons.Add(this._pickerButton);

            Properties.UseReadOnlyAppearance = true;
            Properties.Appearance.FontStyleDelta = System.Drawing.FontStyle.Underline;
            MaskBox.Click += (s, e) => OnOpen();
            MaskBox.Cursor = Cursors.Hand;
        }

        private void OnClear()
        {
            this.Value = null;
        }
        private async void OnBrowse()
        {
            var path = await UIManager.SelectDirectoryAsync();
            if (!string.IsNullOrEmpty(path))
                this.Value = path;
        }
        /// <summary>
        /// Exceptions from Process.Start, such as for a path that no longer exists, are caught and
        /// shown through SectionController.
        /// </summary>
        private async void OnOpen()
        {
            try
            {
                var value = this.Value;
                if (value == null) return;

                Process.Start(new ProcessStartInfo(value) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                await this.SectionController.ShowExceptionAsync(e);
            }
        }
        /// <summary>
        /// Typed text is accepted as the value only when a directory with that exact path exists;
        /// otherwise the picker opens.
        /// </summary>
        private void OnSearch()
        {
            if (!string.IsNullOrEmpty(Text) && Directory.Exists(Text))
                this.Value = Text;
            else
                this.OnBrowse();
        }

        protected override void OnMaskBox_GotFocus(object sender, EventArgs e)
        {
            base.OnMaskBox_GotFocus(sender, e);
            SelectAll();
        }
        protected override void OnMaskBox_LostFocus(object sender, EventArgs e)
        {
            base.OnMaskBox_LostFocus(sender, e);
            // Typed text that Enter did not accept is discarded when focus leaves, and the box
            // shows the stored name again.
            Text = this._text;
        }
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Enter starts a search only when the text differs from the shown name, so pressing
            // Enter in an untouched box does not open the picker.
            if (e.KeyCode == Keys.Enter && Text != this._text)
                OnSearch();
        }
        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            // The buttons stay null until the constructor assigns them, so property changes raised
            // before that are ignored.
            if (this._clearButton == null || this._pickerButton == null) return;

            // Read-only disables both buttons; the clear button's visibility still follows whether
            // a value is set.
            var readOnly = ReadOnly;
            this._clearButton.Enabled = !readOnly;
            this._pickerButton.Enabled = !readOnly;
            this._clearButton.Visible = this.Value != null;
        }

        /// <summary>
        /// The clear button is kept visible only while a path is stored, and subscribers are
        /// notified after it is updated.
        /// </summary>
        private void OnValueChanged()
        {
            _clearButton.Visible = Value != null;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        bool IControlWithReadOnly.ReadOnly
        {
            get => ReadOnly;
            set => ReadOnly = value;
        }
    }
}
