// Plain stand-in for DevExpress v19.2 WinForms (not served here): the editors of
// DevExpress.XtraEditors. Each editor is a WinForms control that hosts the nearest WinForms input
// (TextBox, CheckBox, TrackBar, ProgressBar) and keeps EditValue, Text and its settings in step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    /// <summary>Base of the suite's controls: a look-and-feel and a shared style controller.</summary>
    public class BaseControl : Control
    {
        private IStyleController _styleController;
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public IStyleController StyleController
        {
            get => _styleController;
            set
            {
                if (_styleController is StyleController old) old.PropertiesChanged -= OnStyleControllerChanged;
                _styleController = value;
                if (_styleController is StyleController sc) sc.PropertiesChanged += OnStyleControllerChanged;
                OnStyleControllerChanged(this, EventArgs.Empty);
            }
        }
        private void OnStyleControllerChanged(object sender, EventArgs e)
        {
            // Only the font follows a style controller in this stub, and only when its
            // FontSizeDelta is not zero; in DevExpress an editor bound to a StyleController takes
            // the controller's appearance, such as colors and font, along with its border and
            // look-and-feel settings.
            if (_styleController is StyleController sc && sc.Appearance.FontSizeDelta != 0)
                Font = sc.Appearance.Font;
        }
    }

    /// <summary>Base of the editors: an edit value with change notification and settings.</summary>
    public class BaseEdit : BaseControl
    {
        private object _editValue;
        private RepositoryItem _properties;
        private BorderStyles _borderStyle;

        public BaseEdit()
        {
            _properties = CreateRepositoryItem();
            _properties.PropertiesChanged += (s, e) => OnPropertiesChanged();
            SetStyle(ControlStyles.Selectable, true);
        }

        public event EventHandler EditValueChanged;

        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItem();
        public RepositoryItem Properties => _properties;
        internal RepositoryItem PropertiesCore => _properties;

        public virtual object EditValue
        {
            get => _editValue;
            set
            {
                if (Equals(_editValue, value)) return;
                _editValue = value;
                OnEditValueChanged();
            }
        }

        internal void SetEditValueCore(object value, bool notify)
        {
            if (Equals(_editValue, value)) return;
            _editValue = value;
            if (notify) OnEditValueChanged();
        }

        public bool ReadOnly { get => _properties.ReadOnly; set => _properties.ReadOnly = value; }
        public BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; Invalidate(); } }
        public BaseEditViewInfo ViewInfo => new BaseEditViewInfo(this);

        protected virtual void OnEditValueChanged() => RaiseEditValueChanged();
        protected virtual void RaiseEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            _properties.RaiseEditValueChanged(this);
        }
        protected virtual void OnPropertiesChanged() => LayoutChanged();
        protected virtual void LayoutChanged() => PerformLayout();
        public virtual int CalcMinHeight() => Font.Height + 6;
        /// <summary>Takes now a change held back by a buffered editor (EditValueChangedFiringMode.Buffered).</summary>
        public virtual void CompleteChanges() { }
        public virtual string GetDisplayText() => _properties.GetDisplayText(EditValue);
        protected override Size DefaultSize => new Size(100, 20);
    }

    /// <summary>The TextBox inside a text editor.</summary>
    public class TextBoxMaskBox : TextBox
    {
        public string MaskBoxText { get => Text; set => Text = value; }
        public void MaskBoxSelectAll() => SelectAll();
    }

    /// <summary>A single-line text editor over a TextBox.</summary>
    public class TextEdit : BaseEdit
    {
        private int _textSync;
        private bool _textPending;

        public TextEdit()
        {
            MaskBox = CreateMaskBox();
            MaskBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            MaskBox.Dock = DockStyle.Fill;
            MaskBox.TextChanged += (s, e) => OnMaskBoxTextChanged();
            MaskBox.GotFocus += (s, e) => OnMaskBox_GotFocus(s, e);
            MaskBox.LostFocus += (s, e) => OnMaskBox_LostFocus(s, e);
            MaskBox.PreviewKeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) CompleteChanges(); OnPreviewKeyDown(e); };
            MaskBox.KeyDown += (s, e) => OnKeyDown(e);
            Controls.Add(MaskBox);
            Height = MaskBox.PreferredHeight;
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)PropertiesCore;
        public TextBoxMaskBox MaskBox { get; }
        protected virtual TextBoxMaskBox CreateMaskBox() => new TextBoxMaskBox();

        public override string Text
        {
            get => MaskBox?.Text ?? base.Text;
            set { if (MaskBox != null) MaskBox.Text = value ?? ""; else base.Text = value; }
        }

        public override object EditValue
        {
            get => base.EditValue;
            set
            {
                _textPending = false;
                base.EditValue = value;
                RefreshText();
            }
        }

        public int SelectionStart { get => MaskBox.SelectionStart; set => MaskBox.SelectionStart = value; }
        public int SelectionLength { get => MaskBox.SelectionLength; set => MaskBox.SelectionLength = value; }
        public void SelectAll() => MaskBox.SelectAll();
        public void DeselectAll() => MaskBox.DeselectAll();

        /// <summary>Shows the display text of the edit value in the box; the focused box keeps
        /// the text typed into it while that text reads as the edit value.</summary>
        protected void RefreshText()
        {
            if (MaskBox.Focused && EditValue != null && Equals(ParseEditValue(MaskBox.Text), EditValue)) return;
            var text = MaskBox.Focused ? FormatEditText(EditValue) : GetDisplayText();
            if (MaskBox.Text == text) return;
            _textSync++;
            try { MaskBox.Text = text; }
            finally { _textSync--; }
        }

        protected virtual string FormatEditText(object value) =>
            value == null || value is DBNull ? "" : Properties.EditFormat.GetDisplayText(value);

        /// <summary>Turns typed text into an edit value; null when it cannot be read.</summary>
        protected virtual object ParseEditValue(string text) => text;

        /// <summary>Typed text becomes the edit value at once, or, in a buffered editor, when its
        /// editing is done: Enter, leaving the box, CompleteChanges.</summary>
        private void OnMaskBoxTextChanged()
        {
            if (_textSync == 0)
            {
                if (Properties.EditValueChangedFiringMode == EditValueChangedFiringMode.Buffered) _textPending = true;
                else TakeText();
            }
            OnTextChanged(EventArgs.Empty);
        }

        private void TakeText()
        {
            var text = MaskBox.Text;
            // Typed text is read as it stands, and Properties.Mask is not applied by TextEdit in
            // this stub, whereas DevExpress's TextEdit holds input to its mask.
            var value = string.IsNullOrEmpty(text) && Properties.AllowNullInput == DefaultBoolean.True ? null : ParseEditValue(text);
            if (value != null || string.IsNullOrEmpty(text))
                SetEditValueCore(value, true);
        }

        public override void CompleteChanges()
        {
            if (!_textPending) return;
            _textPending = false;
            TakeText();
        }

        protected virtual void OnMaskBox_GotFocus(object sender, EventArgs e) => RefreshText();
        protected virtual void OnMaskBox_LostFocus(object sender, EventArgs e) { CompleteChanges(); RefreshText(); }

        protected override void OnPropertiesChanged()
        {
            if (MaskBox == null) return;
            var p = Properties;
            MaskBox.ReadOnly = p.ReadOnly;
            MaskBox.MaxLength = p.MaxLength > 0 ? p.MaxLength : 32767;
            MaskBox.PasswordChar = p.PasswordChar;
            MaskBox.TextAlign = p.Appearance.TextOptions.HAlignment == HorzAlignment.Far ? HorizontalAlignment.Right
                : p.Appearance.TextOptions.HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left;
            if (p.Appearance.FontStyleDelta != FontStyle.Regular)
                MaskBox.Font = new Font(Font, Font.Style | p.Appearance.FontStyleDelta);
            RefreshText();
            base.OnPropertiesChanged();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!MaskBox.Focused) MaskBox.Focus();
        }
    }

    /// <summary>A text editor with buttons (EditorButton) beside the box.</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly List<Button> _buttonControls = new List<Button>();

        public ButtonEdit()
        {
            Properties.Buttons.CollectionChanged += (s, e) => RefreshButtons();
            if (CreateDefaultButton()) Properties.Buttons.Add(new EditorButton());
        }

        protected virtual bool CreateDefaultButton() => true;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemButtonEdit();
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)PropertiesCore;

        /// <summary>Rebuilds the WinForms buttons from Properties.Buttons.</summary>
        protected void RefreshButtons()
        {
            SuspendLayout();
            foreach (var b in _buttonControls) { Controls.Remove(b); b.Dispose(); }
            _buttonControls.Clear();
            foreach (EditorButton eb in Properties.Buttons)
            {
                var button = new Button
                {
                    Text = eb.GetText(),
                    Image = eb.Image,
                    Width = eb.Width > 0 ? eb.Width : 21,
                    Dock = eb.IsLeft ? DockStyle.Left : DockStyle.Right,
                    Visible = eb.Visible,
                    Enabled = eb.Enabled && !ReadOnly,
                    TabStop = false,
                    FlatStyle = FlatStyle.Flat,
                    Tag = eb,
                };
                button.Click += (s, e) => OnClickButton(new EditorButtonObjectInfoArgs(eb));
                _buttonControls.Add(button);
                Controls.Add(button);
            }
            MaskBox.BringToFront();
            ResumeLayout();
        }

        internal IEnumerable<Button> ButtonControls => _buttonControls;

        protected virtual void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            buttonInfo.Button.RaiseClick(this);
            Properties.RaiseButtonClick(this, buttonInfo.Button);
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            foreach (var b in _buttonControls)
            {
                var eb = (EditorButton)b.Tag;
                b.Enabled = eb.Enabled && !ReadOnly;
            }
        }
    }

    /// <summary>The form a popup editor shows below itself.</summary>
    public class PopupBaseForm : Form
    {
        public PopupBaseForm(PopupBaseEdit owner)
        {
            OwnerEdit = owner;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
            Deactivate += (s, e) => Close();
        }
        public PopupBaseEdit OwnerEdit { get; }

        /// <summary>Buttons put on the popup (its OK, an editor's own) show above its content.</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is Button) e.Control.BringToFront();
        }
    }

    /// <summary>A button editor that opens a popup form.</summary>
    public class PopupBaseEdit : ButtonEdit
    {
        public PopupBaseEdit()
        {
            if (Properties.Buttons.Count > 0) Properties.Buttons[0].Kind = ButtonPredefines.Combo;
        }

        public event EventHandler Popup;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupBase();
        public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)PropertiesCore;
        public PopupBaseForm PopupForm { get; private set; }
        public bool IsPopupOpen => PopupForm != null && PopupForm.Visible;

        public virtual void ShowPopup()
        {
            if (ReadOnly || IsPopupOpen) return;
            var form = new PopupBaseForm(this);
            FillPopup(form);
            form.Location = Parent != null ? Parent.PointToScreen(new Point(Left, Bottom)) : PointToScreen(new Point(0, Height));
            form.FormClosed += (s, e) => { if (PopupForm == form) PopupForm = null; };
            var close = new CloseButton { Text = "OK", Size = new Size(60, 23) };
            close.Location = new Point(6, Math.Max(0, form.ClientSize.Height - close.Height - 6));
            close.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            close.Click += (s, e) => { AcceptPopupValue(form); form.Close(); };
            form.Controls.Add(close);
            close.BringToFront();
            PopupForm = form;
            Popup?.Invoke(this, EventArgs.Empty);
            Properties.RaisePopup(this);
            form.Show(FindForm());
        }

        public void ClosePopup() => PopupForm?.Close();

        /// <summary>Puts the popup's content on the form.</summary>
        protected virtual void FillPopup(PopupBaseForm form) => form.ClientSize = new Size(Math.Max(Width, 200), 60);
        /// <summary>Takes the value chosen in the popup.</summary>
        protected virtual void AcceptPopupValue(PopupBaseForm form) { }

        protected override void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            base.OnClickButton(buttonInfo);
            var k = buttonInfo.Button.Kind;
            if (k == ButtonPredefines.Combo || k == ButtonPredefines.DropDown || k == ButtonPredefines.Down && Properties.Buttons.IndexOf(buttonInfo.Button) == 0)
                ShowPopup();
        }
    }

    public class BaseSpinEdit : ButtonEdit
    {
        /// <summary>
        /// A BaseSpinEdit gets no buttons in this stub, so a SpinEdit can be stepped only with the
        /// Up and Down keys; DevExpress's SpinEdit shows an up/down spin button beside its box.
        /// </summary>
        protected override bool CreateDefaultButton() => false;
    }

    /// <summary>A numeric editor: typed numbers, Up/Down keys step by Increment.</summary>
    public class SpinEdit : BaseSpinEdit
    {
        public SpinEdit()
        {
            base.EditValue = 0m;
            RefreshText();
            MaskBox.KeyDown += (s, e) =>
            {
                if (ReadOnly) return;
                if (e.KeyCode == Keys.Up) { Value = Clamp(Value + Properties.Increment); e.Handled = true; }
                else if (e.KeyCode == Keys.Down) { Value = Clamp(Value - Properties.Increment); e.Handled = true; }
            };
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemSpinEdit();
        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)PropertiesCore;

        public decimal Value
        {
            get => EditValue == null || EditValue is DBNull ? 0m : Convert.ToDecimal(EditValue, CultureInfo.CurrentCulture);
            set => EditValue = Clamp(value);
        }

        private decimal Clamp(decimal value)
        {
            var p = Properties;
            if (!p.IsFloatValue) value = Math.Round(value);
            if (p.MinValue != 0 || p.MaxValue != 0)
                value = Math.Min(Math.Max(value, p.MinValue), p.MaxValue);
            return value;
        }

        protected override object ParseEditValue(string text)
        {
            var t = new string((text ?? "").Where(c => !char.IsWhiteSpace(c) && c != '%').ToArray());
            return decimal.TryParse(t, NumberStyles.Any, CultureInfo.CurrentCulture, out var d) ? (object)Clamp(d) : null;
        }
    }

    /// <summary>A multi-line text editor.</summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            MaskBox.Multiline = true;
            MaskBox.AcceptsReturn = true;
            MaskBox.ScrollBars = ScrollBars.Vertical;
            MaskBox.WordWrap = true;
            Height = 96;
        }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemMemoEdit();
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)PropertiesCore;
    }

    /// <summary>A date editor; the popup holds a month's days to pick from.</summary>
    public class DateEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemDateEdit();
        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)PropertiesCore;

        public DateTime DateTime
        {
            get => EditValue is DateTime d ? d : Properties.NullDate ?? DateTime.MinValue;
            set => EditValue = value;
        }

        private string Format => !string.IsNullOrEmpty(Properties.Mask.EditMask) ? Properties.Mask.EditMask : Properties.EditMask ?? "d";

        public override string GetDisplayText() =>
            EditValue is DateTime d ? Properties.GetDisplayText(d.ToString(Format, CultureInfo.CurrentCulture)) : Properties.GetDisplayText(null);

        protected override string FormatEditText(object value) => value is DateTime d ? d.ToString(Format, CultureInfo.CurrentCulture) : "";

        protected override object ParseEditValue(string text) =>
            DateTime.TryParseExact(text, Format, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d) || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
                ? (object)d : null;

        /// <summary>The month of the edit value (of today when there is none): its days under the
        /// names of the week's days, the culture's first day first; the arrows show the month
        /// before or after. A day picked is the edit value, at its time of day. (Mono's MonthCalendar
        /// draws no days at the editors' font.)</summary>
        protected override void FillPopup(PopupBaseForm form)
        {
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            var table = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 7, RowCount = 8, Size = new Size(7 * 32, 8 * 24) };
            for (var i = 0; i < 7; i++) table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / 7));
            for (var i = 0; i < 8; i++) table.RowStyles.Add(new RowStyle(SizeType.Absolute, 24));
            Button Cell(string text, int column, int row)
            {
                var b = new Button { Text = text, Dock = DockStyle.Fill, Margin = Padding.Empty, FlatStyle = FlatStyle.Flat };
                b.FlatAppearance.BorderSize = 0;
                table.Controls.Add(b, column, row);
                return b;
            }
            var title = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            table.Controls.Add(title, 1, 0);
            table.SetColumnSpan(title, 5);
            for (var i = 0; i < 7; i++)
                table.Controls.Add(new Label { Text = format.ShortestDayNames[((int)format.FirstDayOfWeek + i) % 7], Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter }, i, 1);
            void ShowMonth(DateTime month)
            {
                table.SuspendLayout();
                foreach (var old in table.Controls.OfType<Button>().Where(x => x.Tag is DateTime).ToList()) old.Dispose();
                title.Text = month.ToString("Y", CultureInfo.CurrentCulture);
                var offset = ((int)month.DayOfWeek - (int)format.FirstDayOfWeek + 7) % 7;
                for (var day = month; day.Month == month.Month; day = day.AddDays(1))
                {
                    var cell = offset + day.Day - 1;
                    var b = Cell(day.Day.ToString(CultureInfo.CurrentCulture), cell % 7, 2 + cell / 7);
                    b.Tag = day;
                    if (EditValue is DateTime v && v.Date == day) { b.BackColor = SystemColors.Highlight; b.ForeColor = SystemColors.HighlightText; }
                    if (day == System.DateTime.Today) b.Font = new Font(b.Font, FontStyle.Bold);
                    b.Click += (s, e) => { var picked = (DateTime)((Button)s).Tag; DateTime = DateTime.Date == default ? picked : picked + DateTime.TimeOfDay; form.Close(); };
                }
                table.ResumeLayout();
            }
            var shown = EditValue is DateTime d ? d : System.DateTime.Today;
            shown = new DateTime(shown.Year, shown.Month, 1);
            Cell("<", 0, 0).Click += (s, e) => ShowMonth(shown = shown.AddMonths(-1));
            Cell(">", 6, 0).Click += (s, e) => ShowMonth(shown = shown.AddMonths(1));
            ShowMonth(shown);
            form.Controls.Add(table);
            form.ClientSize = new Size(table.Width, table.Height + 36);
        }
    }

    /// <summary>A time-span editor: typed as [d.]hh:mm[:ss].</summary>
    public class TimeSpanEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTimeSpanEdit();
        public new RepositoryItemTimeSpanEdit Properties => (RepositoryItemTimeSpanEdit)PropertiesCore;

        public TimeSpan TimeSpan
        {
            get => EditValue is TimeSpan t ? t : Properties.NullTimeSpan ?? TimeSpan.Zero;
            set => EditValue = value;
        }

        private string Format
        {
            get
            {
                var p = Properties;
                var f = p.AllowEditDays ? @"d\." : "";
                f += @"hh\:mm";
                if (p.AllowEditSeconds) f += @"\:ss";
                return f;
            }
        }

        public override string GetDisplayText() => EditValue is TimeSpan t ? Properties.GetDisplayText(t.ToString(Format, CultureInfo.CurrentCulture)) : Properties.GetDisplayText(null);
        protected override string FormatEditText(object value) => value is TimeSpan t ? t.ToString(Format, CultureInfo.CurrentCulture) : "";
        protected override object ParseEditValue(string text) =>
            TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out var t) ? (object)t : null;

        protected override void FillPopup(PopupBaseForm form)
        {
            var picker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = Properties.AllowEditSeconds ? "HH:mm:ss" : "HH:mm", ShowUpDown = true, Dock = DockStyle.Top };
            picker.Value = DateTime.Today + new TimeSpan(TimeSpan.Hours, TimeSpan.Minutes, TimeSpan.Seconds);
            picker.Tag = "picker";
            form.Controls.Add(picker);
            form.ClientSize = new Size(Math.Max(Width, 160), picker.Height + 36);
        }

        protected override void AcceptPopupValue(PopupBaseForm form)
        {
            var picker = form.Controls.OfType<DateTimePicker>().FirstOrDefault();
            if (picker != null) TimeSpan = new TimeSpan(TimeSpan.Days, 0, 0, 0) + picker.Value.TimeOfDay;
        }
    }

    /// <summary>A lookup: a popup list of the data source rows, keyed by ValueMember.</summary>
    public class LookUpEdit : PopupBaseEdit
    {
        public LookUpEdit()
        {
            // The box takes no typing in this stub, so a value can be chosen only from the popup
            // list; DevExpress's LookUpEdit by default lets the user type in the box to search the
            // list.
            MaskBox.ReadOnly = true;
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemLookUpEdit();
        public new RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)PropertiesCore;

        public virtual object GetSelectedDataRow() => Properties.GetDataSourceRowByKeyValue(EditValue);

        protected override object ParseEditValue(string text) => null;

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            MaskBox.ReadOnly = true;
        }

        protected override void FillPopup(PopupBaseForm form)
        {
            var p = Properties;
            var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            // A row shows its display member, as the popup's column does (the editor's display
            // text events are for its own value); one of no display member, its value's text.
            foreach (var row in p.GetRows())
                list.Items.Add(new LookUpRow(row, string.IsNullOrEmpty(p.DisplayMember) ? p.GetDisplayText(RepositoryItemLookUpEdit.GetMember(row, p.ValueMember)) : p.DisplayFormat.GetDisplayText(RepositoryItemLookUpEdit.GetMember(row, p.DisplayMember))));
            var current = GetSelectedDataRow();
            for (var i = 0; i < list.Items.Count; i++)
                if (ReferenceEquals(((LookUpRow)list.Items[i]).Row, current)) list.SelectedIndex = i;
            void Accept()
            {
                if (list.SelectedItem is LookUpRow r) EditValue = RepositoryItemLookUpEdit.GetMember(r.Row, p.ValueMember);
                form.Close();
            }
            list.DoubleClick += (s, e) => Accept();
            list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) Accept(); };
            var host = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 0, 0, 34) };
            host.Controls.Add(list);
            form.Controls.Add(host);
            form.ClientSize = new Size(Math.Max(Width, 200), 220);
        }

        protected override void AcceptPopupValue(PopupBaseForm form)
        {
            var list = form.Controls.OfType<Panel>().SelectMany(x => x.Controls.OfType<ListBox>()).FirstOrDefault();
            if (list?.SelectedItem is LookUpRow r) EditValue = RepositoryItemLookUpEdit.GetMember(r.Row, Properties.ValueMember);
        }

        private sealed class LookUpRow
        {
            public LookUpRow(object row, string text) { Row = row; Text = text; }
            public object Row { get; }
            public string Text { get; }
            public override string ToString() => Text;
        }
    }

    /// <summary>A check box editor; EditValue is true, false or null (grayed).</summary>
    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _box = new CheckBox { Dock = DockStyle.Fill, AutoSize = false };
        private int _sync;

        public CheckEdit()
        {
            _box.CheckStateChanged += (s, e) =>
            {
                if (_sync > 0) return;
                SetEditValueCore(StateToValue(_box.CheckState), true);
                CheckStateChanged?.Invoke(this, EventArgs.Empty);
            };
            // The keys pressed in the box are the editor's.
            _box.PreviewKeyDown += (s, e) => OnPreviewKeyDown(e);
            Controls.Add(_box);
            base.EditValue = false;
            _box.Checked = false;
            Height = 19;
        }

        public event EventHandler CheckStateChanged;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckEdit();
        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)PropertiesCore;

        public override string Text
        {
            get => _box?.Text ?? base.Text;
            set
            {
                if (_box == null) { base.Text = value; return; }
                _box.Text = value;
                // The box too: a layout suspended meanwhile may resume without docking it anew.
                if (Properties?.AutoWidth == true) Width = _box.Width = GetPreferredSize(Size.Empty).Width;
            }
        }

        /// <summary>The box's glyph, a gap and the caption, at the editor's height.</summary>
        public override Size GetPreferredSize(Size proposedSize) => new Size(SystemInformation.MenuCheckSize.Width + 8 + TextRenderer.MeasureText(_box.Text, _box.Font).Width + _box.Padding.Horizontal, Height);

        public override object EditValue
        {
            get => base.EditValue;
            set
            {
                // The box first: a handler of the change reads CheckState.
                _sync++;
                try { _box.CheckState = ValueToState(value); }
                finally { _sync--; }
                base.EditValue = value;
            }
        }

        public CheckState CheckState { get => _box.CheckState; set => EditValue = StateToValue(value); }
        public bool Checked { get => _box.Checked; set => EditValue = value; }

        /// <summary>Moves to the next state: unchecked, checked, then grayed when allowed.</summary>
        public void Toggle()
        {
            if (ReadOnly) return;
            CheckState = CheckState == CheckState.Unchecked ? CheckState.Checked
                : CheckState == CheckState.Checked && Properties.AllowGrayed ? CheckState.Indeterminate
                : CheckState.Unchecked;
        }

        protected override void OnPropertiesChanged()
        {
            _box.ThreeState = Properties.AllowGrayed;
            _box.AutoCheck = !ReadOnly;
            base.OnPropertiesChanged();
        }

        private static object StateToValue(CheckState s) => s == CheckState.Indeterminate ? null : (object)(s == CheckState.Checked);
        private static CheckState ValueToState(object v) => v is bool b ? (b ? CheckState.Checked : CheckState.Unchecked) : CheckState.Indeterminate;
    }

    /// <summary>A token editor: separated tokens in a text box; EditValue is the comma-joined values.</summary>
    public class TokenEdit : TextEdit
    {
        private int _updateCount;

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTokenEdit();
        public new RepositoryItemTokenEdit Properties => (RepositoryItemTokenEdit)PropertiesCore;

        public void BeginUpdate() => _updateCount++;
        public void EndUpdate() { if (--_updateCount <= 0) { _updateCount = 0; RefreshText(); } }

        /// <summary>
        /// Tokens show as plain text here, their descriptions joined by ", ", where DevExpress's
        /// TokenEdit draws each token as a box of its own.
        /// </summary>
        public override string GetDisplayText()
        {
            var values = SplitTokens(EditValue as string ?? Convert.ToString(EditValue));
            return string.Join(", ", values.Select(v => Properties.Tokens.FirstOrDefault(t => string.Equals(Convert.ToString(t.Value), v))?.Description ?? v));
        }

        protected override object ParseEditValue(string text)
        {
            var values = new List<string>();
            foreach (var part in SplitTokens(text))
            {
                var token = Properties.Tokens.FirstOrDefault(t => string.Equals(t.Description, part, StringComparison.CurrentCultureIgnoreCase) || string.Equals(Convert.ToString(t.Value), part));
                if (token != null) { values.Add(Convert.ToString(token.Value)); continue; }
                var e = new TokenEditValidateTokenEventArgs(part);
                if (Properties.Validate(this, e)) values.Add(Convert.ToString(e.Value));
            }
            return values.Count == 0 ? null : string.Join(",", values.Distinct());
        }

        private IEnumerable<string> SplitTokens(string text)
        {
            var separators = Properties.Separators.Count > 0 ? Properties.Separators.ToArray() : new[] { "," };
            return (text ?? "").Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0);
        }
    }

    /// <summary>A track bar editor over a WinForms TrackBar; EditValue is the int position.</summary>
    public class TrackBarControl : BaseEdit
    {
        private readonly TrackBar _bar = new TrackBar { Dock = DockStyle.Fill, TickStyle = TickStyle.BottomRight };
        private int _sync;

        public TrackBarControl()
        {
            _bar.ValueChanged += (s, e) => { if (_sync == 0) EditValue = _bar.Value; };
            Controls.Add(_bar);
            base.EditValue = 0;
            Height = 45;
        }

        public event EventHandler ValueChanged;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTrackBar();
        public new RepositoryItemTrackBar Properties => (RepositoryItemTrackBar)PropertiesCore;

        public int Value
        {
            get => EditValue is int i ? i : Convert.ToInt32(EditValue ?? 0, CultureInfo.InvariantCulture);
            set => EditValue = value;
        }

        protected override void OnEditValueChanged()
        {
            _sync++;
            try
            {
                var v = Value;
                if (v >= _bar.Minimum && v <= _bar.Maximum) _bar.Value = v;
            }
            finally { _sync--; }
            base.OnEditValueChanged();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPropertiesChanged()
        {
            var p = Properties;
            _sync++;
            try
            {
                _bar.Minimum = Math.Min(p.Minimum, p.Maximum);
                _bar.Maximum = Math.Max(p.Minimum, p.Maximum);
                _bar.SmallChange = Math.Max(1, p.SmallChange);
                _bar.LargeChange = Math.Max(1, p.LargeChange);
                _bar.Enabled = !ReadOnly;
            }
            finally { _sync--; }
            base.OnPropertiesChanged();
        }

        public override int CalcMinHeight() => 45;
    }

    /// <summary>A progress bar over a WinForms ProgressBar.</summary>
    public class ProgressBarControl : BaseEdit
    {
        private readonly ProgressBar _bar = new ProgressBar { Dock = DockStyle.Fill };
        public ProgressBarControl() { Controls.Add(_bar); Height = 18; }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemProgressBar();
        public new RepositoryItemProgressBar Properties => (RepositoryItemProgressBar)PropertiesCore;
        public int Position
        {
            get => _bar.Value;
            set { OnPropertiesChanged(); _bar.Value = Math.Min(Math.Max(value, _bar.Minimum), _bar.Maximum); EditValue = _bar.Value; }
        }
        protected override void OnPropertiesChanged()
        {
            _bar.Minimum = Properties.Minimum;
            _bar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
            base.OnPropertiesChanged();
        }
    }

    /// <summary>A marquee (indeterminate) progress bar.</summary>
    public class MarqueeProgressBarControl : BaseEdit
    {
        private readonly ProgressBar _bar = new ProgressBar { Dock = DockStyle.Fill, Style = ProgressBarStyle.Marquee };
        public MarqueeProgressBarControl() { Controls.Add(_bar); Height = 18; }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemMarqueeProgressBar();
        public new RepositoryItemMarqueeProgressBar Properties => (RepositoryItemMarqueeProgressBar)PropertiesCore;
    }

    /// <summary>A search box: a button editor whose buttons clear the text.</summary>
    public class SearchControl : ButtonEdit
    {
        public SearchControl()
        {
            Properties.Buttons.Clear();
            var clear = new EditorButton(ButtonPredefines.Clear);
            clear.Click += (s, e) => Text = "";
            Properties.Buttons.Add(clear);
            Properties.Buttons.Add(new EditorButton(ButtonPredefines.Search));
        }
        protected override bool CreateDefaultButton() => false;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemSearchControl();
        public new RepositoryItemSearchControl Properties => (RepositoryItemSearchControl)PropertiesCore;
    }

    /// <summary>Shared appearance that registered controls follow.</summary>
    public class StyleController : Component, IStyleController
    {
        public StyleController()
        {
            Appearance.Changed += (s, e) => PropertiesChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler PropertiesChanged;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public interface IStyleController
    {
        event EventHandler PropertiesChanged;
        AppearanceObject Appearance { get; }
    }

    /// <summary>Application-wide editor settings.</summary>
    public static class WindowsFormsSettings
    {
        private static Font s_defaultFont = Control.DefaultFont;
        public static Font DefaultFont { get => s_defaultFont; set => s_defaultFont = value ?? Control.DefaultFont; }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    public class EditorButtonObjectInfoArgs : DevExpress.Utils.Drawing.ObjectInfoArgs
    {
        public EditorButtonObjectInfoArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>Bounds of an editor and of its client (text) area.</summary>
    public class BaseEditViewInfo
    {
        internal BaseEditViewInfo(BaseEdit edit)
        {
            Bounds = new Rectangle(Point.Empty, edit.Size);
            ClientRect = edit is TextEdit t ? t.MaskBox.ClientRectangle : edit.ClientRectangle;
        }
        public Rectangle Bounds { get; }
        public Rectangle ClientRect { get; }
    }
}
