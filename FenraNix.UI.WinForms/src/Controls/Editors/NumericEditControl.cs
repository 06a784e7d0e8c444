/*
 * Edits a decimal in a text box: typed text is parsed into the value, and the value is written
 * back as text formatted in the current culture. CorrectNumber clamps the value to
 * Minimum..Maximum and rounds it to DecimalPlaces. Properties that change these rules reassign
 * Value to itself so they apply at once. CheckText rewrites Text with m_suppressTextChange set, so
 * OnTextChanged does not parse its own output. After each paint, the unit name is drawn over the
 * left third of the box.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Drawing;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Editors;

public class NumericEditControl : TextBox, INumericEditControl
{
    private decimal _increment = 0.1M;
    private bool _thousandsSeparator = true;
    private int _decimalPlaces = 4;
    private decimal _minimum = Decimal.MinValue;
    private decimal _maximum = Decimal.MaxValue;
    private bool m_suppressTextChange;
    private decimal _value;
    /// <summary>
    /// Marks a null value separately, because _value is a non-nullable decimal.
    /// </summary>
    private bool _isNull;
    private object _unit;

    public event EventHandler ValueChanged;

    public event EventHandler UnitChanged;

    public IControlVisualController VisualController { get; }

    object IEditControl.Value
    {
        get => Value;
        // A non-null value that is not a boxed decimal makes the cast throw.
        set => Value = value == null || value is DBNull ? null : (decimal?)value;
    }

    public decimal Increment
    {
        get
        {
            // The step is at least one unit of the last decimal place. With DecimalPlaces 4 that
            // unit is 0.0001, so the stored 0.1 wins. With DecimalPlaces 0 it is 1, which
            // overrides any smaller stored increment.
            var increment = 1M;
            for (var i = DecimalPlaces; i > 0; i--)
                increment /= 10;

            return Math.Max(increment, _increment);
        }
        set => _increment = value;
    }

    public bool ThousandsSeparator
    {
        get => _thousandsSeparator;
        set
        {
            if (_thousandsSeparator != value)
            {
                _thousandsSeparator = value;
                CheckText();
            }
        }
    }
    public int DecimalPlaces
    {
        get => _decimalPlaces;
        set
        {
            // Clamped to 0..16. The self-assignment of Value below rounds the value again and
            // refreshes the text.
            value = value.ValueToRange(0, 16);
            if (_decimalPlaces != value)
            {
                _decimalPlaces = value;
                Value = Value;
            }
        }
    }

    public decimal Minimum
    {
        get => _minimum;
        set
        {
            if (_minimum != value)
            {
                _minimum = value;
                // Raising Minimum above Maximum pulls Maximum up to match, so the range never
                // inverts. The Maximum setter does the mirror step.
                Maximum = Math.Max(Minimum, Maximum);
                Value = Value;
            }
        }
    }
    public decimal Maximum
    {
        get => _maximum;
        set
        {
            if (_maximum != value)
            {
                _maximum = value;
                Minimum = Math.Min(Minimum, Maximum);
                Value = Value;
            }
        }
    }
    public decimal? Value
    {
        get => _isNull ? null : _value;
        set
        {
            // Null is kept only when AllowNull is set. Otherwise it becomes Minimum, so with
            // Minimum 0 an assigned null gives 0.
            var isNull = AllowNull && value == null;
            value = CorrectNumber(value ?? Minimum);
            if (_value != value || _isNull != isNull)
            {
                _isNull = isNull;
                _value = (decimal)value;
                OnValueChanged(EventArgs.Empty);
            }
            // Runs even when nothing changed, so format changes such as decimal places or the
            // separator reach the text.
            CheckText();
        }
    }

    public object Unit
    {
        get => _unit;
        set
        {
            if (_unit != value)
            {
                _unit = value;
                Invalidate();
                OnUnitChanged(EventArgs.Empty);
            }
        }
    }

    public string Placeholder { get; set; }
    public IDisplayProvider UnitDisplayProvider { get; set; }

    public bool AllowNull { get; set; }

    public NumericEditControl()
    {
        VisualController = new WinFormsControlInfo(this);
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        TextAlign = HorizontalAlignment.Right;

        ReadOnlyChanged += (s, e) =>
        {
            ForeColor = ForeColor;
            BackColor = ReadOnly ? Color.FromArgb(240, 240, 240) : Color.White;
        };
    }

    private void CheckText(Boolean ignoreThousandsSeparator = false)
    {
        try
        {
            m_suppressTextChange = true;
            // A null value shows as empty text.
            var s = Value.HasValue ? GetNumberText(Value.Value, ignoreThousandsSeparator) : String.Empty;
            if (s != Text)
                Text = s;
        }
        finally
        {
            m_suppressTextChange = false;
        }
    }
    private void Calculate(Boolean force = true)
    {
        decimal num;
        // Text that parses as a plain number sets the value directly, without rewriting Text. The
        // typed text therefore stays as entered until CheckText runs.
        if (DataHelper.TryParse(Text, out num))
        {
            num = CorrectNumber(num);
            if (_value != num || _isNull)
            {
                _isNull = false;
                _value = num;
                OnValueChanged(EventArgs.Empty);
            }

            return;
        }

        // Only forced runs (Enter, validation) evaluate the text with Onp. If that evaluation
        // throws, the value becomes 0.
        if (force)
        {
            try
            {
                var oldValue = Value;
                if (Onp<decimal>.TryCalculate(Text, out num))
                    Value = num;
                // When the result differs from the old value, the caret moves to the end of the
                // rewritten text.
                if (oldValue != num && Focused)
                    Select(TextLength, 0);
            }
            catch
            {
                Value = 0;
            }
        }
    }

    private void OnValueChanged(EventArgs e)
    {
        ValueChanged?.Invoke(this, e);
    }
    private void OnUnitChanged(EventArgs e)
    {
        UnitChanged?.Invoke(this, e);
    }

    protected override void OnTextChanged(EventArgs e)
    {
        if (m_suppressTextChange)
        {
            base.OnTextChanged(e);
            return;
        }

        // While typing, only text that parses updates Value; expressions wait for Enter or
        // validation.
        Calculate(false);

        base.OnTextChanged(e);
    }
    protected override void OnGotFocus(EventArgs e)
    {
        // On focus the number is shown without thousands separators, then the whole text is
        // selected.
        CheckText(true);
        SelectAll();
        base.OnGotFocus(e);
    }
    protected override void OnValidated(EventArgs e)
    {
        Calculate();
        CheckText();

        base.OnValidated(e);
    }

    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
        if (e.KeyCode == Keys.Return)
        {
            Calculate();
        }
        else if (!ReadOnly && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
        {
            // Stepping starts from the parsed text, not from Value. For example, text 1.5 with
            // Increment 0.1 and Up gives 1.6, which the Value setter then clamps and rounds. Text
            // that does not parse is left unchanged.
            var step = e.KeyCode == Keys.Up ? Increment : -Increment;
            if (DataHelper.TryParse(Text, out decimal num))
                Value = num + step;
        }

        base.OnPreviewKeyDown(e);
    }

    private decimal CorrectNumber(decimal value)
    {
        // Clamps first, then rounds away from zero: with DecimalPlaces 2, 1.005 becomes 1.01 and
        // -1.005 becomes -1.01.
        return Math.Round(value.ValueToRange(Minimum, Maximum), DecimalPlaces, MidpointRounding.AwayFromZero);
    }
    private string GetNumberText(decimal num, bool ignoreThousandsSeparator)
    {
        // Builds a format such as N2 (grouped) or F2 (ungrouped). With the separator on, 1234.5
        // shows as 1,234.50 in an English culture.
        return num.ToString((ThousandsSeparator && !ignoreThousandsSeparator ? "N" : "F") + DecimalPlaces.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
    }

    protected override void WndProc(ref Message m)
    {
        base.WndProc(ref m);

        if (m.Msg == 0xF) // WM_PAINT = 0x000F
        {
            // A unit name that is empty or whitespace draws nothing.
            var unitText = UnitDisplayProvider != null ? UnitDisplayProvider.GetName(Unit) : Unit.ToStringDefault(null);
            if (String.IsNullOrWhiteSpace(unitText))
                return;

            var e = new PaintEventArgs(Graphics.FromHwnd(m.HWnd), ClientRectangle);
            var r = ClientRectangle;
            // The unit is drawn in the left third of the client area, centred vertically, on one
            // line and cut with an ellipsis.
            r.Width /= 3;
            // Editable boxes draw the unit in ForeColor blended toward white by a factor of 0.25.
            // Read-only boxes use plain ForeColor.
            var color = ReadOnly ? ForeColor : ColorHelper.Lerp(ForeColor, Color.White, 0.25f);
            // The Graphics taken from the window handle is disposed when the using block ends.
            using (var g = e.Graphics)
            using (var sf = new StringFormat())
            using (var font = new Font(Font.FontFamily, Font.Size, FontStyle.Regular, Font.Unit))
            using (var brush = new SolidBrush(color))
            {
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Near;
                sf.Trimming = StringTrimming.EllipsisCharacter;
                sf.FormatFlags |= StringFormatFlags.NoWrap;
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                g.DrawString(unitText.Trim(), font, brush, r, sf);
            }
        }
    }

    bool IControlWithReadOnly.ReadOnly { get => ReadOnly; set => ReadOnly = value; }
}
