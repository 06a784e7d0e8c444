/*
 * Edits a single file reference held as a UIFileSource, showing only its file name, underlined and
 * with a hand cursor, inside a DevExpress button editor. Clicking the text opens the file through
 * the shell, and non-local content is first copied to a temporary file. The left button saves the
 * content to a path the user picks, and the right buttons clear the value or browse for a new one.
 * Typing a path and pressing Enter loads it if the file exists; otherwise the browse dialog opens.
 * Every assignment goes through the Value setter, which refreshes the shown name, the cached _text
 * and the button visibility before raising ValueChanged.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.DevForms.Resources;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    internal class DvFileEditControl : DevExpress.XtraEditors.ButtonEdit, IFileEditControl
    {
        private readonly EditorButton _clearButton;
        private readonly EditorButton _saveButton;
        private readonly EditorButton _pickerButton;
        private UIFileSource _value;
        /// <summary>
        /// Holds the file name last shown for Value. Comparing Text against it tells whether the
        /// user has typed something new, and losing focus puts it back.
        /// </summary>
        private string _text;

        public event EventHandler ValueChanged;

        public IControlVisualController VisualController { get; }

        public UI.Runtime.ISectionController SectionController { get; set; }

        public UIFileSource Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    // Only the name part is shown, so C:\Data\report.pdf displays as report.pdf,
                    // and a null value gives an empty text. Setting _text here as well stops Enter
                    // from treating the new text as a typed path.
                    Text = _text = Path.GetFileName(_value?.FileName);
                    if (_value != null && Focused)
                        SelectAll();

                    OnValueChanged();
                }
            }
        }

        object IEditControl.Value { get => Value; set => Value = value as UIFileSource; }

        public string Filter { get; set; }

        /// <summary>
        /// Size limit in bytes for browsed or typed files; zero or less turns the check off.
        /// </summary>
        public int MaximumFileLength { get; set; }

        bool IControlWithReadOnly.ReadOnly
        {
            get => ReadOnly;
            set => ReadOnly = value;
        }

        public DvFileEditControl()
        {
            VisualController = new WinFormsControlInfo(this);
            DevFormsStyleController.Register(this);
            DevFormsControlHelper.RegisterSelectAllOnFocus(this);

            _clearButton = new ClearButton { IsLeft = false, Width = 21 };
            _clearButton.Click += (s, e) => OnClear();
            _saveButton = new EditorButton { IsLeft = true, Width = 21, Kind = ButtonPredefines.Glyph, Image = WinFormsTypesConverter.GetIconImage(UIPlatformIcons.FileDownload, UIIconSize._14, IconSizeSerachMode.Default), ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft };
            _saveButton.Click += (s, e) => OnSave();
            _pickerButton = new PickerButton { IsLeft = false, Width = 21, Caption = "..." };
            _pickerButton.Click += (s, e) => OnBrowse();

            Properties.Buttons.Clear();
            Properties.Buttons.Add(_clearButton);
            Properties.Buttons.Add(_saveButton);
            Properties.Buttons.Add(_pickerButton);

            Properties.UseReadOnlyAppearance = true;
            Properties.Appearance.FontStyleDelta = System.Drawing.FontStyle.Underline;
            // Clicking the shown name opens the file, so the text area behaves like a link.
            MaskBox.Click += (s, e) => OnOpen();
            MaskBox.Cursor = Cursors.Hand;
        }

        private void OnClear()
        {
            Value = null;
        }
        private async void OnBrowse()
        {
            var filter = Filter;

            if (!string.IsNullOrEmpty(filter))
            {
                // Turns a plain extension list into a dialog filter. For example, *.pdf,*.doc
                // becomes *.pdf,*.doc|*.pdf,*.doc, then *.pdf;*.doc|*.pdf;*.doc. The last two
                // replacements strip an existing * and add it back, so .pdf and *.pdf both end up
                // as *.pdf.
                if (!filter.Contains("|"))
                    filter += "|" + filter;
                filter = filter.Replace(",", ";");
                filter = filter.Replace("*.", ".");
                filter = filter.Replace(".", "*.");
            }

            var fileName = await UIManager.SelectFileAsync(filter);
            if (!string.IsNullOrEmpty(fileName))
            {
                // A file longer than the limit is rejected with an error message, and Value is
                // left unchanged.
                if (MaximumFileLength > 0 && new FileInfo(fileName).Length > MaximumFileLength)
                    await SectionController.ExecuteLinkAsync(new UIMessage(UIMessageType.Error, string.Format(CultureInfo.InvariantCulture,  Strings.FileEditControl_MaximumFileLength, StringExtensions.GetSizeString(MaximumFileLength))));
                else
                    Value = new UIFileSource(fileName);
            }
        }
        private async void OnSave()
        {
            // These handlers are async void, so any exception is caught here and shown through
            // SectionController instead of escaping to the message loop.
            try
            {
                var value = Value;
                if (value == null)
                    return;

                var suggestedFileName = Path.GetFileName(value.FileName);
                var extension = Path.GetExtension(suggestedFileName);
                // Restricts the save dialog to the current extension; report.pdf gives
                // *.pdf|*.pdf, and a name without an extension passes no filter.
                var filter = string.IsNullOrEmpty(extension) ? null : "*" + extension + "|*" + extension;

                // SelectNewFile returns the chosen path through suggestedFileName. A false result
                // means nothing is written.
                if (!FileManager.SelectNewFile(ref suggestedFileName, filter, null))
                    return;

                using (var fileStream = File.Create(suggestedFileName))
                using (var stream = await value.GetContentStreamAsync())
                    await stream.CopyToAsync(fileStream);
            }
            catch (Exception ex)
            {
                await SectionController.ShowExceptionAsync(ex);
            }
        }
        private async void OnOpen()
        {
            try
            {
                var value = Value;
                if (value == null)
                    return;

                string fileName;
                // A local source is opened where it is. Any other source is first copied into a
                // temporary file with the same extension, so the shell can pick the program by
                // that extension.
                if (value.IsLocal)
                    fileName = value.FileName;
                else
                {
                    var extension = Path.GetExtension(value.FileName);
                    fileName = string.IsNullOrEmpty(extension) ? Path.GetTempFileName() : FileManager.GetTempFileName(extension);
                    using (var fileStream = File.Create(fileName))
                    using (var stream = await value.GetContentStreamAsync())
                        await stream.CopyToAsync(fileStream);
                }

                // UseShellExecute makes the system open the file with the program registered for
                // its type.
                Process.Start(new ProcessStartInfo { FileName = fileName, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                await SectionController.ShowExceptionAsync(ex);
            }
        }
        private async void OnSearch()
        {
            // Here Text is what the user typed. An existing path is checked against
            // MaximumFileLength like a browsed file, and anything else falls back to the file
            // dialog.
            if (!string.IsNullOrEmpty(Text) && File.Exists(Text))
            {
                if (MaximumFileLength > 0 && new FileInfo(Text).Length > MaximumFileLength)
                    await SectionController.ExecuteLinkAsync(new UIMessage(UIMessageType.Error, string.Format(CultureInfo.InvariantCulture,  Strings.FileEditControl_MaximumFileLength, StringExtensions.GetSizeString(MaximumFileLength))));
                else
                    Value = new UIFileSource(Text);
            }
            else
                OnBrowse();
        }

        protected override void OnMaskBox_GotFocus(object sender, EventArgs e)
        {
            base.OnMaskBox_GotFocus(sender, e);

            SelectAll();
        }
        protected override void OnMaskBox_LostFocus(object sender, EventArgs e)
        {
            base.OnMaskBox_LostFocus(sender, e);

            // Typed text that was never confirmed with Enter is discarded, and the name of the
            // current value comes back.
            Text = _text;
        }
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Enter only acts when the text differs from the shown name, so pressing it on an
            // unchanged value does nothing.
            if (e.KeyCode == Keys.Enter && Text != _text)
                OnSearch();
        }
        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();

            // The buttons are readonly fields assigned in the constructor body, so any call made
            // before that returns early.
            if (_clearButton == null || _pickerButton == null || _saveButton == null)
                return;

            var isReadOnly = ReadOnly;
            // Read-only mode disables all three buttons without removing them. Save and clear stay
            // hidden whenever there is no value.
            _clearButton.Enabled = !isReadOnly;
            _saveButton.Enabled = !isReadOnly;
            _pickerButton.Enabled = !isReadOnly;

            _saveButton.Visible = Value != null;
            _clearButton.Visible = Value != null;
        }
        private void OnValueChanged()
        {
            // Visibility is updated before the event, so handlers already see buttons that match
            // the new value.
            _saveButton.Visible = Value != null;
            _clearButton.Visible = Value != null;

            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
