/*
 * These are the basic display controls and editors, each rendered as a small piece of HTML. Every
 * Render writes its element and calls RenderAttributes inside it, so the attributes built in
 * ResolveAttributes land on that element. Each ResolveAttributes override first calls the base and
 * then adds its own class, so inherited classes are kept. Editors turn the string the browser
 * sends back into a typed value in CorrectUserValue, and give null (or false for the check box)
 * when it does not parse. Properties that change the markup are set through SetValue.
 */
using Microsoft.AspNetCore.Components.Web;

namespace FenraNix.UI.BlazorForms.Controls.BasicControls
{
    /// <summary>
    /// A block of text in the control's colour; lines break where the text breaks.
    /// </summary>
    public class TextControl : WebControl, ITextControl, IControlWithCaption
    {
        private string _caption;
        private UIColor _color;

        public string Caption { get => _caption; set => SetValue(ref _caption, value); }
        public UIColor Color { get => _color; set => SetValue(ref _color, value); }

        /// <summary>
        /// Both are virtual hooks: ElementName lets LabelControl reuse this Render with a label
        /// element, and ColorClassPrefix is handed to AppendTextColor below.
        /// </summary>
        protected virtual string ColorClassPrefix => "text";
        protected virtual string ElementName => "div";

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement(ElementName);
            RenderAttributes(builder);
            builder.AddTextContext(Caption);
            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            // Class and Style are passed by ref, so the colour is added to the attributes the base
            // has already resolved rather than replacing them.
            BlazorFormsTypeConverter.AppendTextColor(Color, ref attributes.Class, ref attributes.Style, ColorClassPrefix);
        }
    }

    /// <summary>
    /// The label in front of an editor.
    /// </summary>
    public class LabelControl : TextControl, ILabelControl
    {
        /// <summary>
        /// Text is only another name for Caption, so setting either one writes the same field
        /// through SetValue.
        /// </summary>
        public string Text { get => Caption; set => Caption = value; }
        public UIFont Font { get; set; }

        /// <summary>
        /// Only the element name changes; the caption, colour and attribute handling all come from
        /// TextControl.
        /// </summary>
        protected override string ElementName => "label";
    }

    public class StaticControl : ContentControl, IStaticControl
    {
        private bool _showBorder;
        public bool ShowBorder { get => _showBorder; set => SetValue(ref _showBorder, value); }

        /// <summary>
        /// The div takes this control's attributes, and the base ContentControl rendering is
        /// written inside it.
        /// </summary>
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);
            base.Render(builder);
            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            // The border class is added only when ShowBorder is set; Combine joins it to whatever
            // class the base resolved.
            if (ShowBorder)
                attributes.Class = ClassAttributeValue.Combine(attributes.Class, "border");
        }
    }

    /// <summary>
    /// Renders a plain hr element that carries only the resolved attributes.
    /// </summary>
    public class SeparatorControl : WebControl, ISeparatorControl
    {
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("hr");
            RenderAttributes(builder);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// An empty place another view is put into later; Tag names it.
    /// </summary>
    public class PlaceholderControl : ContentControl, IPlaceholderControl
    {
        public object Tag { get; set; }
    }

    /// <summary>
    /// A search box; Text changes as the user types.
    /// </summary>
    public class SearchBarControl : TextEditControl, ISearchBarControl
    {
        /// <summary>
        /// Only the input type differs from TextEditControl; value handling is inherited unchanged.
        /// </summary>
        protected override string GetInputType() => "search";
    }

}

namespace FenraNix.UI.BlazorForms.Controls
{
    /// <summary>
    /// A check box with its caption.
    /// </summary>
    public class CheckEditControl : EditControl, ICheckEditControl, IControlWithCaption
    {
        private string _caption;
        public string Caption { get => _caption; set => SetValue(ref _caption, value); }

        protected override bool ReadonlyAsDisabled => true;

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            builder.AddAttribute("class", "form-check");
            builder.OpenElement("input");
            builder.AddAttribute("type", "checkbox");
            // RenderAttributes is called inside the input, so the resolved attributes, including
            // form-check-input, go on the check box and not on the wrapping form-check div.
            RenderAttributes(builder);
            // The box is checked only when Value is a boxed true; null or any non-bool value
            // renders it unchecked.
            builder.AddAttribute("checked", Value is true);
            builder.CloseElement();
            builder.OpenElement("label");
            builder.AddAttribute("class", "form-check-label");
            // The label's for attribute is Id, which ties the caption to the element carrying that
            // id.
            builder.AddAttribute("for", Id);
            builder.AddContent(Caption);
            builder.CloseElement();
            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            attributes.Class = ClassAttributeValue.Combine(attributes.Class, "form-check-input");
        }
        /// <summary>
        /// A bool passes through; anything else goes through bool.TryParse, so "True" gives true,
        /// while "on", "abc" or null give false.
        /// </summary>
        protected override object CorrectUserValue(object value) => value is bool b ? b : bool.TryParse(value?.ToString(), out var r) && r;
    }

    /// <summary>
    /// A select list over DataSource; items show DisplayMember and give ValueMember.
    /// </summary>
    public class ComboBoxEditControl : EditControl, IComboBoxEditControl
    {
        private object _dataSource;
        public object DataSource { get => _dataSource; set => SetValue(ref _dataSource, value); }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public bool AllowNull { get; set; }

        protected override bool ReadonlyAsDisabled => true;

        /// <summary>
        /// The position of an entry in this list is the option value that is sent to the browser,
        /// and CorrectUserValue rebuilds the same list to map that index back. Both calls must
        /// therefore see the same DataSource in the same order.
        /// </summary>
        private List<(object Value, string Text)> GetItems()
        {
            var items = new List<(object, string)>();
            // With AllowNull the empty entry takes index 0 and moves every data item up by one.
            if (AllowNull)
                items.Add((null, string.Empty));
            // A string is excluded because it would enumerate its characters; a DataSource that is
            // null or not enumerable yields no data items.
            if (DataSource is System.Collections.IEnumerable source && DataSource is not string)
                foreach (var item in source)
                    items.Add((GetMember(item, ValueMember), GetMember(item, DisplayMember)?.ToString()));
            return items;
        }
        /// <summary>
        /// With no member name, or a null item, the item itself is used; otherwise the public
        /// property of that name is read by reflection, and a missing property gives null.
        /// </summary>
        private static object GetMember(object item, string member)
            => string.IsNullOrEmpty(member) || item == null ? item : item.GetType().GetProperty(member)?.GetValue(item);

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            var items = GetItems();
            builder.OpenElement("select");
            RenderAttributes(builder);
            builder.Foreach(items, (x, i) =>
            {
                builder.OpenElement("option");
                // The option value is the list index in invariant culture, not the item's value,
                // so any object can be an option: AllowNull with two data items gives "0", "1" and
                // "2".
                builder.AddAttribute("value", i.ToString(CultureInfo.InvariantCulture));
                // An option is marked selected when object.Equals matches it to Value; a null
                // Value therefore matches the empty AllowNull entry.
                builder.AddAttribute("selected", Equals(x.Value, Value));
                builder.AddContent(x.Text);
                builder.CloseElement();
            });
            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            attributes.Class = ClassAttributeValue.Combine(attributes.Class, "form-select");
        }
        protected override object CorrectUserValue(object value)
        {
            var items = GetItems();
            // With three entries, "2" returns items[2].Value, while "3", "-1", "x" or null all
            // return null.
            return int.TryParse(value?.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) && i >= 0 && i < items.Count ? items[i].Value : null;
        }
    }

    /// <summary>
    /// A colour picker; the value is a UIColor.
    /// </summary>
    public class ColorEditControl : InputControl, IColorEditControl
    {
        protected override string GetInputType() => "color";

        protected override void RenderInputAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderInputAttributes(builder);
            // A colour input needs a #rrggbb value, so an unset or default colour is shown as
            // black.
            builder.AddAttribute("value", Value is UIColor c && !c.IsDefault ? c.ToHexRgb() : "#000000");
        }
        protected override object CorrectUserValue(object value) => UIColor.FromString(value?.ToString());
    }

    /// <summary>
    /// A date or date-time input; Precision Day shows the date only.
    /// </summary>
    public class DateTimeEditControl : InputControl, IDateTimeEditControl
    {
        public UIDateTimeType Precision { get; set; } = UIDateTimeType.DateTime;
        public DateTime Minimum { get; set; } = DateTime.MinValue;
        public DateTime Maximum { get; set; } = DateTime.MaxValue;

        /// <summary>
        /// Four precisions count as date-only; any other, including the default DateTime, uses a
        /// datetime-local input.
        /// </summary>
        private bool DateOnly => Precision == UIDateTimeType.Day || Precision == UIDateTimeType.Date || Precision == UIDateTimeType.DateOnly || Precision == UIDateTimeType.ShortDate;
        /// <summary>
        /// These are the forms that date and datetime-local inputs exchange; the time part stops at
        /// minutes.
        /// </summary>
        private string Format => DateOnly ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm";

        protected override string GetInputType() => DateOnly ? "date" : "datetime-local";

        protected override void RenderInputAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderInputAttributes(builder);
            // A Value that is not a DateTime produces a null value attribute.
            builder.AddAttribute("value", Value is DateTime d ? d.ToString(Format, CultureInfo.InvariantCulture) : null);
        }
        protected override object CorrectUserValue(object value)
            => DateTime.TryParse(value?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
    }

    /// <summary>
    /// The core of the range editor: two date editors and the button that picks a range.
    /// </summary>
    public class DateTimeRangeEditControlCore : ContainerControl
    {
        /// <summary>
        /// Day precision makes both editors render date-only inputs.
        /// </summary>
        public DateTimeEditControl StartDateControl { get; } = new DateTimeEditControl { Precision = UIDateTimeType.Day };
        public DateTimeEditControl EndDateControl { get; } = new DateTimeEditControl { Precision = UIDateTimeType.Day };
        public ButtonControl RangePickerButton { get; } = new ButtonControl { Caption = "…" };

        /// <summary>
        /// Adding to Children runs ContainerControl.OnChildInserted, which makes this control the
        /// parent of each editor and of the button.
        /// </summary>
        public DateTimeRangeEditControlCore()
        {
            Children.Add(StartDateControl);
            Children.Add(EndDateControl);
            Children.Add(RangePickerButton);
        }

        /// <summary>
        /// The three children are rendered in a fixed order inside one div, which the override
        /// below marks as an input-group.
        /// </summary>
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            builder.OpenElement("div");
            RenderAttributes(builder);
            RenderChild(builder, StartDateControl);
            RenderChild(builder, EndDateControl);
            RenderChild(builder, RangePickerButton);
            builder.CloseElement();
        }
        protected override void ResolveAttributes(BlazorWebControlAttributes attributes)
        {
            base.ResolveAttributes(attributes);
            attributes.Class = ClassAttributeValue.Combine(attributes.Class, "input-group");
        }
    }

    /// <summary>
    /// A time span typed as [d.]hh:mm[:ss].
    /// </summary>
    public class TimeSpanEditControl : InputControl, ITimeSpanEditControl
    {
        protected override string GetInputType() => "text";

        protected override void RenderInputAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderInputAttributes(builder);
            // The "c" format writes [-][d.]hh:mm:ss[.fffffff], so one day, two hours and thirty
            // minutes is shown as "1.02:30:00".
            builder.AddAttribute("value", Value is TimeSpan t ? t.ToString("c", CultureInfo.InvariantCulture) : null);
        }
        protected override object CorrectUserValue(object value)
            => TimeSpan.TryParse(value?.ToString(), CultureInfo.InvariantCulture, out var t) ? t : null;
    }
}
