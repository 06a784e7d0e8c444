/*
 * Acts as the core of a lookup editor: a DevExpress ButtonEdit that shows the looked-up text with
 * a clear button and a "..." picker button, and raises ClearRequested or SearchRequested when they
 * are clicked or when Return is pressed on edited text. The Text setter stores the committed value
 * in _text, while typing changes only the display, which reverts to _text when the inner mask box
 * loses focus. ReadOnly and IsLoading both feed the base read-only state. While loading, a thin
 * marquee bar is laid along the bottom edge and kept in place as the control resizes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvLookupEditCoreControl : ButtonEdit, ILookupEditCoreControl
    {
        private readonly EditorButton _clearButton;
        private readonly EditorButton _pickerButton;

        private MarqueeProgressBarControl _progressBarControl;
        /// <summary>
        /// Last value assigned through Text; Return compares against it, and focus loss restores
        /// it.
        /// </summary>
        private string _text;
        private bool _isReadOnly;
        private bool _isLoading;

        public event EventHandler ClearRequested;
        public event EventHandler SearchRequested;

        public IControlVisualController VisualController { get; }

        event EventHandler ILookupEditCoreControl.TextChanged
        {
            add => TextChanged += value;
            remove => TextChanged -= value;
        }

        /// <summary>
        /// Hides the base Text so that only assignments made here become the committed value; with
        /// focus in the editor the new value is selected whole.
        /// </summary>
        public new string Text
        {
            get => base.Text;
            set
            {
                base.Text = value;
                if (MaskBox?.Focused == true)
                    SelectAll();
                _text = value;
            }
        }

        /// <summary>
        /// Kept apart from loading so that ending a load cannot clear a read-only state the caller
        /// asked for.
        /// </summary>
        public new bool ReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    RefreshReadOnly();
                }
            }
        }
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    RefreshReadOnly();
                    RefreshLoading();
                }
            }
        }

        public DvLookupEditCoreControl()
        {
            VisualController = new WinFormsControlInfo(this);
            DevFormsStyleController.Register(this);
            DevFormsControlHelper.RegisterSelectAllOnFocus(this);

            _clearButton = new ClearButton { IsLeft = false, Width = 21 };
            _pickerButton = new PickerButton { IsLeft = false, Width = 21, Caption = "..." };

            // Removing the default buttons leaves exactly two, the clear button and then the
            // picker, both on the right.
            Properties.Buttons.Clear();
            Properties.Buttons.Add(_clearButton);
            Properties.Buttons.Add(_pickerButton);

            ((RepositoryItemTextEdit)Properties).UseReadOnlyAppearance = true;
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();

            var readOnly = ReadOnly;
            // Reads the hidden ReadOnly, that is _isReadOnly alone, so a load by itself does not
            // disable the buttons.
            _clearButton.Enabled = !readOnly;
            _pickerButton.Enabled = !readOnly;
        }
        protected override void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            base.OnClickButton(buttonInfo);

            if (buttonInfo.Button == _clearButton)
            {
                OnClear();
                return;
            }
            if (buttonInfo.Button == _pickerButton)
            {
                OnSearch();
                return;
            }
        }

        protected override void OnMaskBox_LostFocus(object sender, EventArgs e)
        {
            base.OnMaskBox_LostFocus(sender, e);
            // Drops uncommitted typing: typing "ab" over a committed "abc" and leaving the box
            // shows "abc" again.
            base.Text = _text;
        }
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // An unedited value raises no search on Return, since the shown text still equals
            // _text.
            if (e.KeyCode == Keys.Return && base.Text != _text)
                OnSearch();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RefreshProgressBounds();
        }
        
        private void OnClear()
        {
            ClearRequested?.Invoke(this, EventArgs.Empty);
        }
        private void OnSearch()
        {
            SearchRequested?.Invoke(this, EventArgs.Empty);
        }        
        private void RefreshReadOnly()
        {
            // Loading forces read-only even when ReadOnly is false; false and true gives true.
            base.ReadOnly = _isReadOnly || _isLoading;
        }
        private void RefreshLoading()
        {
            if (IsLoading)
            {
                // The placeholder goes only into base.Text, so _text keeps its old value and focus
                // loss restores it.
                if (string.IsNullOrEmpty(Text))
                    base.Text = "Loading ...";

                SuspendLayout();
                // A new bar is built each time loading turns on; the setter's change check means
                // this runs only on a false-to-true switch.
                _progressBarControl = new MarqueeProgressBarControl
                {
                    BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder,
                    Properties =
                    {
                        ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Broken
                    }
                };
                RefreshProgressBounds();

                Controls.Add(_progressBarControl);
                _progressBarControl.BringToFront();
                ResumeLayout(false);
            }
            else
            {
                if (_progressBarControl != null)
                {
                    Controls.Remove(_progressBarControl);
                    _progressBarControl.Dispose();
                    _progressBarControl = null;
                }
            }
        }
        private void RefreshProgressBounds()
        {
            if (_progressBarControl != null)
                _progressBarControl.SetBounds(1, Height - 3, MaskBox.Width, 2);
        }
    }
}
