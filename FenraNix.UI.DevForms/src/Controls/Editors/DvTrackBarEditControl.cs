/*
 * Presents a decimal range on an integer DevExpress track bar by mapping Minimum..Maximum onto
 * ticks 0..N, where N is the range divided by Increment and capped at 10000. The decimal value
 * lives in _value; RefreshValues pushes it to the tick position, while OnEditValueChanged converts
 * a moved tick back into _value. A counter suppresses that reverse conversion while the code sets
 * the position itself. Three labels show the current value, the minimum and the maximum.
 */
using System;
using System.Globalization;
using DevExpress.XtraEditors.Repository;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvTrackBarEditControl : DevExpress.XtraEditors.TrackBarControl, ITrackBarEditControl
    {
        int _lockRecalculate;
        decimal _maximum = 10;
        decimal _value;
        decimal _increment = 1;
        decimal _minimum;

        public IControlVisualController VisualController { get; }
        object IEditControl.Value { get => Value; set => Value = (decimal)value; }

        public decimal Minimum
        {
            get => _minimum;
            set
            {
                if (_minimum != value)
                {
                    _minimum = value;
                    // Raising the minimum above the maximum pulls the maximum up to match, so the
                    // range never inverts; Maximum does the mirror step.
                    if (_minimum > _maximum)
                        _maximum = _minimum;

                    RefreshValues();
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
                    if (_maximum < _minimum)
                        _minimum = _maximum;

                    RefreshValues();
                }
            }
        }
        public decimal Increment
        {
            get => _increment;
            set
            {
                if (_increment != value)
                {
                    _increment = value;
                    RefreshValues();
                }
            }
        }
        public decimal? Value
        {
            get => _value;
            set
            {
                // A null becomes Minimum, and the value is then brought into Minimum..Maximum by
                // DataHelper.ValueToRange before the change check.
                value = DataHelper.ValueToRange(value ?? Minimum, Minimum, Maximum);

                if (_value != value)
                {
                    _value = value.Value;
                    RefreshValues();
                }
            }
        }
        public bool ThousandsSeparator { get; set; }
        public int DecimalPlaces { get; set; }
        public object Unit { get; set; }
        public IDisplayProvider UnitDisplayProvider { get; set; }

        public bool AllowNull { get; set; }
        public string Placeholder { get; set; }

        public DvTrackBarEditControl()
        {
            VisualController = new WinFormsControlInfo(this);

            Properties.ShowLabels = true;
            Properties.ShowLabelsForHiddenTicks = true;
        }

        private void RefreshValues()
        {
            var maximum = Math.Abs(Maximum - Minimum);
            Properties.Minimum = 0;
            // Example: 0..10 with Increment 1 gives 10 ticks; 0..100 with Increment 0.001 would
            // give 100000 and is capped at 10000.
            Properties.Maximum = (int)Math.Min(10000, maximum / Increment);
            // Below 100 ticks the small change is a fixed 1 and the large change 10; from 100
            // ticks up they are one hundredth and one tenth of the range.
            Properties.SmallChange = Properties.Maximum >= 100 ? Properties.Maximum / 100 : 1;
            Properties.LargeChange = Properties.Maximum >= 100 ? Properties.Maximum / 10 : 10;

            try
            {
                // Guards against OnEditValueChanged running for this assignment, where it would
                // overwrite _value with the tick-rounded value (3.5 would become 3).
                _lockRecalculate++;
                // Position is the distance from Minimum in increments, clamped to the tick range
                // and truncated by the int cast: Minimum 0, Increment 1, value 3.5 gives tick 3.
                base.Value = (int)DataHelper.ValueToRange(Math.Abs((Value ?? Minimum) - Minimum) / Increment, Properties.Minimum, Properties.Maximum);
            }
            finally { _lockRecalculate--; }

            RefreshLabelCollection();
        }
        private void RefreshLabelCollection()
        {
            Properties.Labels.Clear();

            if (Value.HasValue)
                Properties.Labels.Add(new TrackBarLabel(Value.Value.ToString("0.##", CultureInfo.CurrentUICulture), base.Value));
            Properties.Labels.Add(new TrackBarLabel(Minimum.ToString("0.##", CultureInfo.CurrentUICulture), Properties.Minimum));
            Properties.Labels.Add(new TrackBarLabel(Maximum.ToString("0.##", CultureInfo.CurrentUICulture), Properties.Maximum));
        }

        public override int CalcMinHeight()
        {
            // Reports the current height as the minimum, so the control's own height is never
            // treated as too small.
            return Height;
        }
        protected override void OnEditValueChanged()
        {
            if (_lockRecalculate == 0)
            {
                // The tick maps back linearly over the full range: with 10 ticks over 0..10, tick
                // 4 gives 0.4, and _value becomes 4.
                var value = (decimal)base.Value / Properties.Maximum;
                _value = Minimum + (Maximum - Minimum) * value;

                RefreshLabelCollection();
            }

            base.OnEditValueChanged();
        }

        /// <summary>
        /// Handlers added through IEditControl are attached to the base ValueChanged event.
        /// </summary>
        event EventHandler IEditControl.ValueChanged { add => base.ValueChanged += value; remove => base.ValueChanged -= value; }
        bool IControlWithReadOnly.ReadOnly { get => base.ReadOnly; set => base.ReadOnly = value; }
    }
}
