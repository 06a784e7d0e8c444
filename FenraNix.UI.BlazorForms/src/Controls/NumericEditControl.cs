/*
 * Edits a nullable decimal as an HTML number input, with the text of Unit shown after the input
 * when it is not empty. When the control renders, it writes the value with DecimalPlaces digits,
 * then min, max and step from Minimum, Maximum and Increment. A value the user enters is
 * converted, brought into the range, rounded, and replaced by a default when AllowNull is off. A
 * value set from code is only cast. The Value getter uses the same default when the stored value
 * is null.
 */
using System;
using System.Globalization;
using Microsoft.AspNetCore.Components.Web;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Components;
using FenraNix.UI.Controls.Editors;
using FenraNix.Utils;

namespace FenraNix.UI.BlazorForms.Controls
{
    /// <summary>
    /// Decimal editor rendered as a number input, with an optional unit label appended.
    /// </summary>
    public class NumericEditControl : InputControl, INumericEditControl
    {
        private decimal _minimum;
        private decimal _maximum;
        private decimal _increment;
        private int _decimalPlaces;
        private object _unit;

        /// <summary>
        /// Hides the base Value to expose it as decimal?; the setter passes the value to the base
        /// unchanged.
        /// </summary>
        public new decimal? Value
        {
            // When nulls are not allowed, an empty value reads as zero if zero lies within
            // Minimum..Maximum, else as Minimum; e.g. range 5..10 gives 5.
            get => AllowNull || base.Value != null ? (decimal?)base.Value : (Decimal.Zero >= Minimum && Decimal.Zero <= Maximum ? Decimal.Zero : Minimum);
            set => base.Value = value;
        }
        public decimal Minimum
        {
            get => _minimum;
            set => SetValue(ref _minimum, value);
        }
        public decimal Maximum
        {
            get => _maximum;
            set => SetValue(ref _maximum, value);
        }
        public decimal Increment
        {
            get => _increment;
            set => SetValue(ref _increment, value);
        }
        public int DecimalPlaces
        {
            get => _decimalPlaces;
            set => SetValue(ref _decimalPlaces, value);
        }
        public object Unit
        {
            get => _unit;
            set => SetValue(ref _unit, value);
        }
        public bool AllowNull { get; set; }

        public IDisplayProvider UnitDisplayProvider { get; set; }

        /// <summary>
        /// Returns null when the unit text is null or empty, so nothing is appended; with Unit "kg"
        /// the input is followed by a span reading "kg".
        /// </summary>
        protected override Action<DynamicRenderTreeBuilder> GetInputGroupAppend()
        {
            var unit = Unit?.ToString();

            return !string.IsNullOrEmpty(unit)
                ? builder =>
                {
                    builder.OpenElement("span");
                    builder.AddAttribute("class", "input-group-text");
                    builder.AddContent(unit);
                    builder.CloseElement();
                }
                : null;
        }

        protected override void RenderInputAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderInputAttributes(builder);

            // Invariant culture is used so the number input always gets a dot separator;
            // DecimalPlaces 2 renders 3 as "3.00".
            builder.AddAttribute("value", Value?.ToString($"F{DecimalPlaces}", CultureInfo.InvariantCulture));
            builder.AddAttribute("min", Minimum);
            builder.AddAttribute("max", Maximum);
            builder.AddAttribute("step", Increment);
        }


        protected override string GetInputType() => "number";
        /// <summary>
        /// Text that cannot be converted becomes null. Math.Round on decimal rounds half to even,
        /// so with DecimalPlaces 1, 2.25 becomes 2.2 and 2.35 becomes 2.4.
        /// </summary>
        protected override object CorrectUserValue(object value)
        {
            var v = DataHelper.TryChangeTypeDefault(value, (decimal?)null);
            if (v.HasValue)
                v = Math.Round(v.Value.ValueToRange(Minimum, Maximum), DecimalPlaces);

            // This is the same fallback the Value getter uses; for example, the range -3..-1 gives
            // -3 because zero lies outside it.
            if (!AllowNull && !v.HasValue)
                v = Decimal.Zero >= Minimum && Decimal.Zero <= Maximum ? Decimal.Zero : Minimum;

            return v;
        }
        /// <summary>
        /// No range or rounding is applied here; the object must be null or a boxed decimal, since
        /// unboxing any other type such as int throws.
        /// </summary>
        protected override object CorrectCodeValue(object value) => (decimal?)value;
    }
}
