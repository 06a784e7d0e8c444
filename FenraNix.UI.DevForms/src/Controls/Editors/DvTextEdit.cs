/*
 * A single-line text editor on a DevExpress TextEdit. It maps the platform text-editor interface
 * onto the control's properties and forwards the base edit-value notification as ValueChanged.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvTextEdit : TextEdit, ITextEditControl, IWrappedControl
    {
        public event EventHandler ValueChanged;

        public IControlVisualController VisualController { get; }

        /// <summary>
        /// IEditControl.Value goes through EditValue, while the typed Value property goes through
        /// Text.
        /// </summary>
        object IEditControl.Value { get => EditValue; set => EditValue = value; }
        object IWrappedControl.Content => MaskBox;
        public string Value { get => Text; set => Text = value; }
        public int MaximumLength { get => Properties.MaxLength; set => Properties.MaxLength = value; }
        /// <summary>
        /// A nonzero PasswordChar means password mode. Turning it on masks input with a dot
        /// character, and turning it off sets the character back to zero.
        /// </summary>
        public bool IsPassword { get => Properties.PasswordChar != 0; set => Properties.PasswordChar = value ? '●' : (char)0; }
        public string Placeholder { get; set; }
        public UIAlignment Alignment { get => DevFormsTypeConverter.ToTextAlignment(Properties.Appearance.TextOptions.HAlignment); set => Properties.Appearance.TextOptions.HAlignment = DevFormsTypeConverter.ToHorzAlignment(value); }
        /// <summary>
        /// Keyboard has no effect on this control: reading returns the default and setting is
        /// ignored.
        /// </summary>
        UIKeyboard ITextEditControl.Keyboard { get => default; set { } }

        bool IControlWithReadOnly.ReadOnly
        {
            get => ReadOnly;
            set => ReadOnly = value;
        }

        public DvTextEdit()
        {
            DevFormsStyleController.Register(this);
            VisualController = new WinFormsControlInfo(this);
        }

        protected override void RaiseEditValueChanged()
        {
            base.RaiseEditValueChanged();

            // ValueChanged fires only after the base class has raised its own edit-value
            // notification.
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
