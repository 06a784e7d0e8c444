/*
 * A WinForms user control that edits a TimeSpan through separate day, hour, minute and second text
 * boxes plus a clickable sign label. Value changes from the property setter, typing, arrow keys
 * and sign toggling all go through SetValue. SetValue truncates the value to whole seconds or
 * minutes, clamps it to Minimum..Maximum, rewrites the boxes with their TextChanged handlers
 * detached, and raises ValueChanged. Typing re-reads all four boxes and applies the sign of the
 * current value, since the boxes hold only magnitudes. Minimum and Maximum pull each other along
 * so the range stays ordered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Drawing;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Editors
{
    public partial class TimeSpanEditControl : UserControl, ITimeSpanEditControl, IControlWithReadOnly
    {
        /// <summary>
        /// Boxes in days, hours, minutes, seconds order; arrow-key navigation steps through this
        /// order by index. The array is assigned only after InitializeComponent, so it is still
        /// null while the designer code runs.
        /// </summary>
        private readonly TextBox[] m_inputs;
        /// <summary>
        /// The default range reaches below zero, so negative values are allowed and the sign label
        /// starts visible.
        /// </summary>
        private TimeSpan _minimum = new TimeSpan(-18250, 0, 0, 0);
        private TimeSpan _maximum = new TimeSpan(18250, 0, 0, 0);
        /// <summary>
        /// Step applied by the Up and Down keys.
        /// </summary>
        private TimeSpan _increment = new TimeSpan(0, 30, 0);
        private TimeSpan m_value;
        private bool _showSeconds = true;

        public IControlVisualController VisualController { get; }

        object IEditControl.Value
        {
            get => Value;
            set => Value = (TimeSpan?)value;
        }

        [Category("Appearance")]
        public TimeSpan? Value
        {
            get => m_value;
            // Assigning null stores Minimum instead; AllowNull is not consulted, and the getter
            // never yields null because m_value is not nullable.
            set => SetValue(value ?? Minimum, false);
        }

        [Category("Data")]
        public TimeSpan Minimum
        {
            get => _minimum;
            set
            {
                if (_minimum != value)
                {
                    _minimum = value;
                    // If the new Minimum lies past Maximum, Maximum is moved up to it; for
                    // example, Minimum 5 days with Maximum 2 days makes Maximum 5 days. The
                    // current value is then re-clamped.
                    _maximum = DataHelper.Max(_minimum, _maximum);
                    Value = (Value ?? _minimum).ValueToRange(_minimum, _maximum);

                    // The sign label and its 20-pixel first column appear only when negative
                    // values are allowed.
                    L_Sign.Visible = value < TimeSpan.Zero;
                    tableLayoutPanel1.ColumnStyles[0].Width = value < TimeSpan.Zero ? 20 : 0;
                }
            }
        }

        [Category("Data")]
        public TimeSpan Maximum
        {
            get => _maximum;
            set
            {
                if (_maximum != value)
                {
                    _maximum = value;
                    // Mirror of the Minimum setter: a Maximum below Minimum drags Minimum down
                    // with it.
                    _minimum = DataHelper.Min(_minimum, _maximum);
                    Value = (Value ?? _minimum).ValueToRange(_minimum, _maximum);
                }
            }
        }

        [Category("Data")]
        public UITimeSpanPrecision Precision
        {
            // Any precision other than Second hides the seconds box.
            get => ShowSeconds ? UITimeSpanPrecision.Second : UITimeSpanPrecision.Minute;
            set => ShowSeconds = value == UITimeSpanPrecision.Second;
        }

        [Category("Data")]
        public TimeSpan Increment
        {
            get => _increment;
            set => _increment = value;
        }

        [Category("Data")]
        public bool ShowSeconds
        {
            get => _showSeconds;
            set
            {
                if (_showSeconds != value)
                {
                    _showSeconds = value;
                    tableLayoutPanel1.SuspendLayout();

                    TB_Seconds.Visible = value;
                    L_Seconds.Visible = value;

                    if (value)
                    { 
                        // Re-showing seconds appends two fixed-width columns, 20 and 13 pixels,
                        // for the seconds box and its label.
                        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20));
                        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 13));
                    }
                    else
                    {
                        var c = tableLayoutPanel1.ColumnStyles.Count;

                        // The last index is removed first so that c - 2 still points at an
                        // existing style.
                        tableLayoutPanel1.ColumnStyles.RemoveAt(c - 1);
                        tableLayoutPanel1.ColumnStyles.RemoveAt(c - 2);
                    }
                    tableLayoutPanel1.ResumeLayout();
                }
            }
        }

        public bool AllowNull { get; set; }

        [Browsable(false)]
        public override string Text { get => base.Text; set => base.Text = value; }
        public override Color BackColor 
        { 
            get => base.BackColor; 
            set
            {
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    // The designer sets BackColor before m_inputs exists, hence the null check.
                    if (m_inputs != null)
                        foreach (var item in m_inputs)
                            item.BackColor = value;
                }
            }
        }
        public override Color ForeColor 
        { 
            get => base.ForeColor; 
            set
            {
                if (base.ForeColor != value)
                {
                    base.ForeColor = value;
                    if (m_inputs != null)
                    {
                        foreach (var item in m_inputs)
                            item.ForeColor = value;

                        // Unit labels and the sign get the text colour blended halfway toward
                        // white, so they look dimmer than the digits.
                        value = value.Lerp(Color.White, 0.5f);
                        L_Sign.ForeColor = value;
                        L_Days.ForeColor = value;
                        L_Hours.ForeColor = value;
                        L_Minutes.ForeColor = value;
                        L_Seconds.ForeColor = value;
                    }
                }
            }
        }
        public bool ReadOnly
        {
            // Read from the first box only; the setter keeps all four in step.
            get => m_inputs[0].ReadOnly;
            set
            {
                if (ReadOnly != value)
                    foreach (var item in m_inputs)
                        item.ReadOnly = value;
            }
        }

        public event EventHandler ValueChanged;

        public TimeSpanEditControl()
        {
            VisualController = new WinFormsControlInfo(this);

            InitializeComponent();
            this.DoubleBuffered = true;

            m_inputs = new[] { TB_Days, TB_Hours, TB_Minutes, TB_Seconds };
        }

        private void SetValue(TimeSpan value, bool force)
        {
            // 10,000,000 ticks make one second and 600,000,000 make one minute. The remainder
            // keeps the sign, so truncation goes toward zero: -90.5 s becomes -90 s, and 1:02:03.7
            // becomes 1:02:03, or 1:02:00 when seconds are hidden.
            value = ShowSeconds ? new TimeSpan(value.Ticks - value.Ticks % 10000000) : new TimeSpan(value.Ticks - value.Ticks % 600000000);
            value = value.ValueToRange(Minimum, Maximum);

            // The non-short-circuit | with force lets typing reformat the boxes even when the
            // value is unchanged, for example turning "007" into "7"; ValueChanged is then raised
            // too.
            if (m_value != value | force)
            {
                m_value = value;

                // Detaching avoids re-entering TB_Time_TextChanged while the boxes are rewritten.
                foreach (var item in m_inputs)
                    item.TextChanged -= TB_Time_TextChanged;

                L_Sign.Text = m_value.Ticks < 0 ? "-" : "+";
                // Each box shows an absolute component, and the sign lives in L_Sign. For -1.5
                // days, TotalDays -1.5 gives 1 and Hours -12 gives 12.
                SetItemValue(TB_Days, Math.Abs((int)m_value.TotalDays));
                SetItemValue(TB_Hours, Math.Abs(m_value.Hours));
                SetItemValue(TB_Minutes, Math.Abs(m_value.Minutes));
                SetItemValue(TB_Seconds, Math.Abs(m_value.Seconds));

                foreach (var item in m_inputs)
                    item.TextChanged += TB_Time_TextChanged;

                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        private void SetItemValue(TextBox textBox, int value)
        {
            // An empty box stays empty for a zero component, so clearing a box to retype is not
            // undone; TB_Time_Leave restores "0" later.
            if (textBox.TextLength > 0 || value != 0)
                textBox.Text = value.ToString();
        }

        private void TB_Time_TextChanged(object sender, EventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
                return;

            // Parsed before SetValue rewrites the box, so a normalised result can be detected
            // afterwards.
            var oldValue = tb.Text.TryParseDefault(0);

            // Typed digits are magnitudes; the sign comes from the current value.
            var mod = (Value?? Minimum).Ticks < 0 ? -1 : 1;

            var value = new TimeSpan(
                mod * TB_Days.Text.TryParseDefault(0),
                mod * TB_Hours.Text.TryParseDefault(0),
                mod * TB_Minutes.Text.TryParseDefault(0),
                mod * (ShowSeconds ? TB_Seconds.Text.TryParseDefault(0) : 0));

            SetValue(value, true);

            // Selects all when normalisation changed the edited box. Typing 75 minutes gives 1:15,
            // the minutes box now reads "15" rather than "75", and the whole box is selected.
            if (tb.TextLength > 0 && tb.Text != oldValue.ToString())
                tb.SelectAll();
        }
        private void TB_Time_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
                return;

            var index = m_inputs.IndexOf(tb);
            if (e.KeyCode == Keys.Left)
            {
                // Left moves to the previous box only when the caret sits at the start with
                // nothing selected; Right moves on only when the caret is at the end.
                if (index > 0 && tb.SelectionStart == 0 && tb.SelectionLength == 0)
                {
                    var other = m_inputs[index - 1];
                    other.Focus();
                    other.Select(other.TextLength, 0);
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (index < m_inputs.Length - 1 && tb.SelectionStart == tb.TextLength)
                {
                    var other = m_inputs[index + 1];
                    other.Focus();
                    other.Select(0, 0);
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                // Because Value is never null, the lifted addition has a result, and SetValue
                // clamps it to the range.
                Value += Increment;
            }
            else if (e.KeyCode == Keys.Down)
            {
                Value -= Increment;
            }
            else if (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus)
            {
                // The sign keys act only when negative values are allowed; plus takes the absolute
                // value.
                if (Minimum.Ticks < 0)
                    Value = -Value;
            }
            else if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus)
            {
                if (Minimum.Ticks < 0)
                    Value = new TimeSpan(Math.Abs((Value ?? Minimum).Ticks));
            }

            // Every key except digits, Backspace, Delete, Left and Right is kept from reaching the
            // box, so '+', '-' and the arrows only act through the branches above.
            if (!((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9) || e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right))
                e.SuppressKeyPress = true;
        }
        private void TB_Time_Leave(object sender, EventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
                return;

            if (tb.TextLength == 0)
            {
                // "0" is written back with the handler detached so that leaving a box does not
                // re-parse or raise ValueChanged.
                tb.TextChanged -= TB_Time_TextChanged;

                tb.Text = "0";

                tb.TextChanged += TB_Time_TextChanged;
            }
        }
        private void L_Sign_Click(object sender, EventArgs e)
        {
            // Negation goes through SetValue and is clamped there.
            Value = -Value;
        }
        private void TB_Hours_SizeChanged(object sender, EventArgs e)
        {
            // The control height grows with the hours box beyond 13 pixels and is locked via
            // MinimumSize and MaximumSize; a 16-pixel box gives a height of 24.
            var dTBtnHeight = TB_Hours.Height - 13;
            var height = 21 + dTBtnHeight;
            if (height != Height)
            {
                this.MaximumSize = this.MinimumSize = new Size(0, height);
                this.Size = new Size(Width, height);
            }
        }
    }
}
