/*
 * Base class for form input controls that hold one value and render as an HTML element. A value
 * assigned from code passes through CorrectCodeValue. A browser change event runs
 * OnValueChangingCore, which applies CorrectUserValue and then assigns Value, so user input goes
 * through both hooks. RenderAttributes turns Placeholder, ReadOnly and the enabled state into
 * attributes, and ReadonlyAsDisabled decides whether read-only renders as disabled. Hotkeys are
 * offered only while the control is editable and enabled.
 */
using System;
using Microsoft.AspNetCore.Components.Web;
using FenraNix.UI.Controls.Editors;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;

namespace FenraNix.UI.BlazorForms.Controls
{
    public abstract class EditControl : WebControl, IEditControl
    {
        #region Fields

        private object _value;
        private string _placeholder;
        private bool _readOnly;
        private UIAlignment _alignment;
        private UIColor _color;
        private UIColor _backgroundColor;

        #endregion
        #region Event

        public event EventHandler ValueChanged;

        #endregion
        #region Properties

        public object Value
        {
            get => _value;
            // The incoming value is corrected before it is passed to SetValue together with the
            // ValueChanged handler.
            set => SetValue(ref _value, CorrectCodeValue(value), ValueChanged);
        }
        public string Placeholder
        {
            get => _placeholder;
            set => SetValue(ref _placeholder, value);
        }
        public bool ReadOnly
        {
            get => _readOnly;
            set => SetValue(ref _readOnly, value);
        }
        public UIAlignment Alignment
        {
            get => _alignment;
            set => SetValue(ref _alignment, value);
        }

        /// <summary>
        /// When true, a read-only control renders the disabled attribute instead of readonly and
        /// tabindex.
        /// </summary>
        protected virtual bool ReadonlyAsDisabled => false;

        #endregion
        #region IControlWithColor

        public UIColor Color
        {
            get => _color;
            set => SetValue(ref _color, value);
        }

        #endregion
        #region IControlWithFont

        public UIFont Font { get; set; }

        #endregion
        #region IControlWithBackground

        public UIColor BackgroundColor
        {
            get => _backgroundColor;
            set => SetValue(ref _backgroundColor, value);
        }
        #endregion

        #region Overrides

        protected override void RenderAttributes(DynamicRenderTreeBuilder builder)
        {
            base.RenderAttributes(builder);

            builder.AddAttribute("onchange", new Action<ChangeEventArgs>(OnValueChangingCore));

            // Each Skip call matches the number of attributes the other branch adds (one, two,
            // then one), so every path covers the same number of builder positions.
            if (!string.IsNullOrEmpty(Placeholder))
                builder.AddAttribute("placeholder", Placeholder);
            else
                builder.Skip();

            if (ReadOnly && !ReadonlyAsDisabled)
            {
                builder.AddAttribute("readonly", string.Empty);
                builder.AddAttribute("tabindex", "-1"); // make "Tab" skippable
            }
            else
                builder.Skip(2);

            // Example: with ReadOnly true and ReadonlyAsDisabled false, the branch above adds
            // readonly and tabindex, and disabled is added only if the controller reports the
            // control as not enabled.
            if (!VisualController.IsEnabled || ReadOnly && ReadonlyAsDisabled)
                builder.AddAttribute("disabled", string.Empty);
            else
                builder.Skip();
        }
        protected virtual string GetControlClassName() => "form-control";

        /// <summary>
        /// Because this method is sealed, subclasses supply hotkeys through GetHotkeysCore, which
        /// is consulted only when the control is not read-only and is enabled.
        /// </summary>
        protected internal sealed override IList<UIKey> GetHotkeys()
        {
            if (!ReadOnly && IsEnabled)
                return GetHotkeysCore();

            return Array.Empty<UIKey>();
        }
        protected virtual IList<UIKey> GetHotkeysCore() => Array.Empty<UIKey>();

        #endregion

        protected void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
            StateHasChanged();
        }
        /// <summary>
        /// A browser value goes through CorrectUserValue here and then through CorrectCodeValue in
        /// the Value setter, in that order.
        /// </summary>
        protected virtual void OnValueChangingCore(ChangeEventArgs e) => Value = CorrectUserValue(e.Value);
        protected virtual object CorrectUserValue(object value) => value;
        protected virtual object CorrectCodeValue(object value) => value;
    }
}
