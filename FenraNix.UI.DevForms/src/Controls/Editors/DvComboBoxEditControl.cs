/*
 * A lookup combo box on LookUpEdit that exposes data-source binding, value and display members,
 * and nullability through the combo box interface. Its display text is computed in the
 * CustomDisplayText handler. That handler tries, in order, an injected display provider, enum
 * display names, the display member of a row whose key is null, and finally the raw value's
 * ToString. When AllowNull is on, the popup handler adds a Clear button beside the popup's close
 * button; the button sets EditValue to null, and the handler removes it again on a later popup
 * once AllowNull is off. GetSelectedDataRow is overridden so that a null or DBNull value can still
 * resolve to a data-source row whose key is null.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ListControls;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    internal class DvComboBoxEditControl : LookUpEdit, IComboBoxEditControl
    {
        #region Fields and Properties

        public event EventHandler ValueChanged;
        public IControlVisualController VisualController { get; }

        public object DataSource
        {
            get => Properties.DataSource;
            set => Properties.DataSource = value;
        }
        public object Value
        {
            get => EditValue;
            set => EditValue = value;
        }
        public string ValueMember
        {
            get => Properties.ValueMember;
            set
            {
                // A null member name is stored as an empty string, so the getter never returns
                // null after a set.
                if (value == null) value = string.Empty;
                Properties.ValueMember = value;
            }
        }
        /// <summary>
        /// A new non-empty display member replaces all lookup columns with a single column for that
        /// member, so the headerless popup lists just that field. An empty value leaves the
        /// existing columns unchanged, and an unchanged value returns early without rebuilding
        /// them.
        /// </summary>
        public string DisplayMember
        {
            get => Properties.DisplayMember;
            set
            {
                if (value == null) value = string.Empty;
                if (Properties.DisplayMember == value) return;
                Properties.DisplayMember = value;
                if (value != string.Empty)
                {
                    Properties.Columns.Clear();
                    Properties.Columns.Add(new LookUpColumnInfo(value));
                }
            }
        }

        public string IconMember { get; set; }
        public IDisplayProvider DisplayProvider { get; set; }
        public bool AllowNull
        {
            get => Properties.AllowNullInput == DefaultBoolean.True;
            set => Properties.AllowNullInput = DevFormsTypeConverter.ToDefaultBoolean(value);
        }

        #endregion

        #region Ctor

        public DvComboBoxEditControl()
        {
            DevFormsStyleController.Register(this);
            VisualController = new WinFormsControlInfo(this);
            Properties.AllowMouseWheel = false;
            Properties.ShowHeader = false;
            Properties.NullText = string.Empty;
            Properties.CustomDisplayText += this.Properties_CustomDisplayText;
            Popup += this.DvComboBoxEditControl_Popup;
        }

        #endregion


        private void DvComboBoxEditControl_Popup(object sender, EventArgs e)
        {
            var form = this.PopupForm;
            var firstButton = form.Controls.OfType<CloseButton>().FirstOrDefault();
            // Nothing happens unless the popup contains a CloseButton. The Clear button is found
            // again by its name on later popups, so it is created only once per popup form.
            if (firstButton != null)
            {
                var clearButton = form.Controls.OfType<SimpleButton>().FirstOrDefault(b => b.Name == "Clear");
                if (clearButton == null)
                {
                    if (this.AllowNull)
                    {
                        clearButton = new SimpleButton { Name = "Clear", Text = "Clear" };

                        void Locate()
                        {
                            clearButton.Size = new System.Drawing.Size(60, firstButton.Height);
                            clearButton.Location = new System.Drawing.Point(firstButton.Right + 6, firstButton.Top);
                        }

                        Locate();

                        clearButton.Click += (s2, e2) =>
                        {
                            form.Close();
                            this.EditValue = null;
                        };
                        form.Controls.Add(clearButton);
                        // Locate is re-run whenever the close button moves, keeping the 60-pixel
                        // Clear button 6 pixels to its right, on the same top edge and at the same
                        // height.
                        firstButton.LocationChanged += (s2, e2) => Locate();
                    }
                }
                else if (!this.AllowNull) form.Controls.Remove(clearButton);
            }
        }

        private void Properties_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            // DBNull is folded into null so that both null forms take the same path below.
            var value = e.Value == null || e.Value is DBNull ? null : e.Value;

            // Display provider
            if (this.DisplayProvider != null)
            {
                e.DisplayText = this.DisplayProvider.GetName(value);
                return;
            }

            // Enumerators
            if (value is Enum && string.IsNullOrEmpty(this.DisplayMember))
            {
                e.DisplayText = UIMemberDisplayDescriptorProvider.TryGetDescriptorForEnumValue(value)?.DisplayName ?? e.DisplayText;
                return;
            }

            // Null
            if (value == null)
            {
                var row = this.GetSelectedDataRow();
                if (row != null && !string.IsNullOrEmpty(this.DisplayMember))
                {
                    e.DisplayText = row.GetType().GetProperty(this.DisplayMember)?.GetValue(row, null)?.ToString();
                    return;
                }
            }
            // Default display text
            else if (string.IsNullOrEmpty(e.DisplayText))
                e.DisplayText = value.ToString();
        }

        /// <summary>
        /// For null or DBNull, the key lookup is bypassed. The internal DataAdapter is scanned from
        /// index 0, and the first row whose ValueMember value is null is returned, or null if there
        /// is none. If the adapter cannot be obtained, the code falls through to the key lookup
        /// with the null value.
        /// </summary>
        public override object GetSelectedDataRow()
        {
            // DBNULL
            if (this.EditValue is DBNull || this.EditValue == null)
            {
                var dataAdapter = PropertyUtils.GetValue(this.Properties, "DataAdapter", true) as LookUpListDataAdapter;
                if (dataAdapter != null)
                {
                    for (var i = 0; i < dataAdapter.ItemCount; i++)
                    {
                        var source = dataAdapter.GetListSourceRow(i);
                        if (dataAdapter.GetValueAtIndex(this.ValueMember, i) == null)
                            return source;
                    }

                    return null;
                }
            }

            return Properties.GetDataSourceRowByKeyValue(EditValue);
        }

        protected override void RaiseEditValueChanged()
        {
            base.RaiseEditValueChanged();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The interface member maps onto the base editor's ReadOnly.
        /// </summary>
        bool IControlWithReadOnly.ReadOnly
        {
            get => ReadOnly;
            set => ReadOnly = value;
        }
    }
}
