/*
 * The control keeps its value as a string in the base editor: user input is turned into text with
 * ToString, and values from code are cast to string. Each render writes the value attribute, plus
 * maxlength when MaximumLength is positive. GetInputType maps Keyboard to an HTML input type.
 */
using Microsoft.AspNetCore.Components.Web;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.BlazorForms.Controls
{
    /// <summary>
    /// Single-line text editor whose input type follows the requested keyboard.
    /// </summary>
    public class TextEditControl : InputControl, ITextEditControl
    {
        private bool _isPassword;
        private int _maximumLength;
        private UIKeyboard _keyboard;

        public new string Value
        {
            get => base.Value as string;
            set => base.Value = value;
        }

        public bool IsPassword
        {
            get => _isPassword;
            set => SetValue(ref _isPassword, value);
        }
        public int MaximumLength
        {
            get => _maximumLength;
            set => SetValue(ref _maximumLength, value);
        }
        public UIKeyboard Keyboard
        {
            get => _keyboard;
            set => SetValue(ref _keyboard, value);
        }


        protected override void RenderInputAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderInputAttributes(builder);
            builder.AddAttribute("value", Value);

            // A MaximumLength of zero or less means no limit, and Skip() stands in for the
            // maxlength attribute.
            if (MaximumLength > 0)
                builder.AddAttribute("maxlength", MaximumLength);
            else
                builder.Skip();
        }
        protected override string GetInputType()
        {
            // IsPassword takes precedence over a specific keyboard, so a password field with a
            // Phone keyboard still renders as "password".
            if (IsPassword)
                return "password";
            // Keyboards without a case here, such as the default value, render as "text".
            return Keyboard switch
            {
                UIKeyboard.Email => "email",
                UIKeyboard.Url => "url",
                UIKeyboard.NumericDef => "number",
                UIKeyboard.Phone => "tel",
                _ => IsPassword ? "password" : "text"
            };
        }

        /// <summary>
        /// Null user input stays null, and any other value becomes its string form, e.g. 42 becomes
        /// "42".
        /// </summary>
        protected override object CorrectUserValue(object value) => value?.ToString();
        /// <summary>
        /// A null code value passes through, while a non-string object makes the cast throw
        /// InvalidCastException.
        /// </summary>
        protected override object CorrectCodeValue(object value) => (string)value;
    }
}
