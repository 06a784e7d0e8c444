using System;
using FenraNix.UI.Components;
using FenraNix.UI.Controls.Common;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Common
{
    /// <summary>
    /// A control for displaying value using <see cref="Value"/> or <see cref="CustomDisplayText"/> property.
    /// </summary>
    /// <seealso cref="SimpleLink"/>
    /// <seealso cref="IStaticControl" />
    public class StaticControl : SimpleLink, IStaticControl
    {
        private object _value;
        private string _customDisplayText;

        /// <summary>
        /// Occurs when <see cref="Value"/> property is changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Gets or sets the value that will be displayed.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public object Value
        {
            get { return _value; }
            set
            {
                if (!object.Equals(_value, value))
                {
                    _value = value;
                    RefreshPlainText();
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets or sets the text that is displayed.
        /// </summary>
        /// <value>
        /// The custom display text.
        /// </value>
        public string CustomDisplayText
        {
            get { return _customDisplayText; }
            set
            {
                if (_customDisplayText != value)
                {
                    _customDisplayText = value;
                    RefreshPlainText();
                }
            }
        }

        /// <summary>
        /// Gets or sets display text provider using to convert <see cref="Value"/> to text.
        /// </summary>
        /// <value>
        /// The display provider.
        /// </value>
        public IDisplayProvider DisplayProvider { get; set; }


        private void RefreshPlainText()
        {
            Text = CustomDisplayText ?? (DisplayProvider != null
                ? DisplayProvider.GetName(Value)
                : Value != null ? new DefaultDisplayProvider().GetName(Value) : null);
        }
    }
}
