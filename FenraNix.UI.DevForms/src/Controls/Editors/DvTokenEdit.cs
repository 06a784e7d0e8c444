/*
 * Token editor whose tokens come from a list DataSource. The value and text of each token are read
 * through ValueMember, DisplayMember or an IDisplayProvider, and changing any of these four
 * rebuilds the token list. Values set in code are normalised to a comma-separated, de-duplicated
 * string and accepted even when they match no known token. Unknown tokens validated outside the
 * Value setter are marked invalid. Changes are reported through ValueChanged after the base
 * notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvTokenEdit : DevExpress.XtraEditors.TokenEdit, ITokenEditControl, IComboBoxEditControl, IControlWithReadOnly
    {
        private object _color;
        private object _dataSource;
        private string _displayMember;
        private string _valueMember;
        private IDisplayProvider _displayProvider;
        /// <summary>
        /// True only while the Value setter runs; ValidateToken uses it to accept tokens that are
        /// not in the list.
        /// </summary>
        private bool _forceValid;

        #region ITokenEditControl

        public event EventHandler ValueChanged;

        public IControlVisualController VisualController { get; }
        
        /// <summary>
        /// Declared with new, so code holding this control as a plain TokenEdit reaches the base
        /// member and skips the normalisation below.
        /// </summary>
        public new object Value
        {
            get { return EditValue; }
            set
            {
                _forceValid = true;
                try
                {
                    // Splits on the same three separators the editor uses, trims each part and
                    // removes duplicates, so "a; b,,a | c" becomes "a,b,c".
                    if (value != null)
                        value = String.Join(",", value.ToString().Split(new[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Distinct());
                    EditValue = value;
                }
                finally
                {
                    // Reset in finally, so an exception while assigning EditValue cannot leave
                    // later input force-accepted.
                    _forceValid = false;
                }
            }
        }
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource != value)
                {
                    _dataSource = value;
                    RecreateTokens();
                }
            }
        }
        public string DisplayMember
        {
            get { return _displayMember; }
            set
            {
                if (_displayMember != value)
                {
                    _displayMember = value;
                    RecreateTokens();
                }
            }
        }
        public string ValueMember
        {
            get { return _valueMember; }
            set
            {
                if (_valueMember != value)
                {
                    _valueMember = value;
                    RecreateTokens();
                }
            }
        }
        public string IconMember { get; set; }
        public IDisplayProvider DisplayProvider
        {
            get { return _displayProvider; }
            set
            {
                if (_displayProvider != value)
                {
                    _displayProvider = value;
                    RecreateTokens();
                }
            }
        }
        bool IComboBoxEditControl.AllowNull { get; set; }

        #endregion

        #region .ctor

        public DvTokenEdit()
        {
            VisualController = new WinForms.Controls.WinFormsControlInfo(this);
			DevFormsStyleController.Register(this);

            Properties.Separators.Add(";");
            Properties.Separators.Add(",");
            Properties.Separators.Add("|");
            Properties.PopupFilterMode = DevExpress.XtraEditors.TokenEditPopupFilterMode.StartWith;
            Properties.EditMode = DevExpress.XtraEditors.TokenEditMode.Manual;
            Properties.EditMode = DevExpress.XtraEditors.TokenEditMode.TokenList;
            Properties.ValidateToken += Properties_ValidateToken;
            Properties.MaxExpandLines = 1;
            Properties.AutoHeightMode = DevExpress.XtraEditors.TokenEditAutoHeightMode.MinLinesMaxExpandLines;
        }

        #endregion
        #region Events

        private void Properties_ValidateToken(object sender, DevExpress.XtraEditors.TokenEditValidateTokenEventArgs e)
        {
            // Unknown text becomes its own value, and its shown text is tagged " (unknown)" to set
            // it apart from list tokens.
            e.Value = e.Description;
            e.Description += " (unknown)";
            // Only tokens arriving through the Value setter are accepted; any other unknown entry
            // is rejected.
            e.IsValid = _forceValid;
        }

        #endregion

        protected override void RaiseEditValueChanged()
        {
            base.RaiseEditValueChanged();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
        private void RecreateTokens()
        {
            // A null, empty or non-IList DataSource leaves no tokens, so an IEnumerable that is
            // not an IList is treated like an empty list.
            if (!(DataSource is IList list) || list.Count == 0)
            {
                if (Properties.Tokens.Count > 0)
                    Properties.Tokens.Clear();
                return;
            }

            // The clear and re-add are batched between BeginUpdate and EndUpdate, so the control
            // is not redrawn for each token.
            BeginUpdate();

            Properties.Tokens.Clear();

            foreach (var item in list)
            {
                // The value is resolved first because a DisplayProvider names tokens by value, not
                // by item.
                var itemValue = GetValue(item);
                var itemDisplay = GetDisplay(item, itemValue);

                Properties.Tokens.AddToken(itemDisplay, itemValue);
            }

            EndUpdate();
        }

        /// <summary>
        /// Reads the public property named by ValueMember through reflection. A name with no
        /// matching property yields null, and an empty ValueMember uses the item itself.
        /// </summary>
        private object GetValue(object item)
        {
            return string.IsNullOrEmpty(ValueMember)
                ? item
                : item.GetType().GetProperty(ValueMember)?.GetValue(item, null);
        }
        /// <summary>
        /// DisplayProvider takes priority over DisplayMember; otherwise the property's text is
        /// used. A null item, a null property value or a missing property all show as "null".
        /// </summary>
        private string GetDisplay(object item, object itemValue)
        {
            return DisplayProvider != null
                ? DisplayProvider.GetName(itemValue)
                : string.IsNullOrEmpty(DisplayMember) || item == null ? item?.ToString() ?? "null" : item.GetType().GetProperty(DisplayMember)?.GetValue(item, null)?.ToString() ?? "null";
        }

        #region IControlWithReadOnly

        bool IControlWithReadOnly.ReadOnly
        {
            get => base.ReadOnly;
            set => base.ReadOnly = value;
        }

        #endregion
    }
}
