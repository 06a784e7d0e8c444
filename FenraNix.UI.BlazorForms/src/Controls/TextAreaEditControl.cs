/*
 * A multi-line text editor rendered as a textarea whose value is held as a string. Its row count,
 * maximum rows and maximum length come from its properties, and after each render a script call
 * registers the element for auto-resizing.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.BlazorForms.Controls
{
    public class TextAreaEditControl : EditControl, ITextAreaEditControl
    {
        private int _maximumLength;
        private ElementReference? _element;

        public new string Value
        {
            get => base.Value as string;
            set => base.Value = value;
        }

        public int MaximumLength
        {
            get => _maximumLength;
            set => SetValue(ref _maximumLength, value);
        }
        public int MinimumHeightLines { get; set; }
        public int MaximumHeightLines { get; set; }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            // At least two rows are shown, e.g. MinimumHeightLines 0 gives rows of 2.
            var minimumHeightLines = Math.Max(2, MinimumHeightLines);

            builder.OpenElement("textarea");

            RenderAttributes(builder);

            builder.AddAttribute("value", Value);
            builder.AddAttribute("rows", minimumHeightLines);
            // -1 is sent unless the maximum is larger than the minimum, e.g. a maximum of 5 with a
            // minimum of 2 gives 5, and 2 with 2 gives -1.
            builder.AddAttribute("max-rows", MaximumHeightLines > minimumHeightLines ? MaximumHeightLines : -1);
            if (MaximumLength > 0)
                builder.AddAttribute("maxlength", MaximumLength);
            else
                builder.Skip();

            builder.AddElementReferenceCapture(x => _element = x);

            builder.CloseElement();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Runs after every render once the element has been captured, not only after the first
            // one.
            if (_element != null)
                await InvokeJsVoidAsync("FenraNix.Utils.registerAutoResizeTextarea", _element.Value);
        }

        protected override object CorrectUserValue(object value) => value;
        /// <summary>
        /// Values set from code are stored as their string form, e.g. 42 becomes "42", and null
        /// stays null.
        /// </summary>
        protected override object CorrectCodeValue(object value) => value?.ToString();
    }
}
