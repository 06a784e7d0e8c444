/*
 * A numeric editor built on a DevExpress SpinEdit with its spin buttons removed. It exposes a
 * nullable decimal Value together with range, step, decimal places and an optional unit. Changing
 * DecimalPlaces, Unit or UnitDisplayProvider makes RefreshDisplayFormat rebuild the edit mask,
 * edit format and display format together. As a result, the unit appears while the value is
 * displayed but not while it is being typed. Focus can be saved and restored through the platform
 * control manager, with select-all-on-focus suspended during the restore.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvNumericEdit : SpinEdit, INumericEditControl, IControlWithFocusRestore, IWrappedControl
    {
        private int _decimalPlaces;
        private object _unit;
        private IDisplayProvider _unitDisplayProvider;

        public event EventHandler ValueChanged;

        public IControlVisualController VisualController { get; }

        object IEditControl.Value { get => EditValue; set => EditValue = value; }
        object IWrappedControl.Content => MaskBox;

        public decimal? Value
        {
            // A null EditValue means no number has been entered, and it is reported as null
            // instead of the spin editor's numeric Value.
            get => EditValue != null ? (decimal?)base.Value : null;
            set
            {
                // Null clears the editor through EditValue; any number goes through the base
                // Value.
                if (value == null)
                    EditValue = null;
                else
                    base.Value = value.Value;
            }
        }
        public decimal Minimum { get => Properties.MinValue; set => Properties.MinValue = value; }
        public decimal Maximum { get => Properties.MaxValue; set => Properties.MaxValue = value; }
        public decimal Increment { get => Properties.Increment; set => Properties.Increment = value; }
        public bool AllowNull
        {
            // Only DefaultBoolean.True counts as allowing null; both Default and False read as
            // false.
            get => Properties.AllowNullInput == DefaultBoolean.True;
            set
            {
                if (AllowNull != value)
                    Properties.AllowNullInput = value ? DefaultBoolean.True : DefaultBoolean.False;
            }
        }
        public int DecimalPlaces
        {
            get => _decimalPlaces;
            set
            {
                if (_decimalPlaces != value)
                {
                    _decimalPlaces = value;
                    RefreshDisplayFormat();
                }
            }
        }
        public object Unit
        {
            get => _unit;
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    RefreshDisplayFormat();
                }
            }
        }
        public IDisplayProvider UnitDisplayProvider
        {
            get => _unitDisplayProvider;
            set
            {
                if (_unitDisplayProvider != value)
                {
                    _unitDisplayProvider = value;
                    RefreshDisplayFormat();
                }
            }
        }

        public string Placeholder { get; set; }

        bool IControlWithReadOnly.ReadOnly
        {
            get => ReadOnly;
            set => ReadOnly = value;
        }

        public DvNumericEdit()
        {
            DevFormsStyleController.Register(this);
            VisualController = new WinFormsControlInfo(this);
            DevFormsControlHelper.RegisterSelectAllOnFocus(this);

            // The editor starts out rejecting null input and shows an empty text for a null value.
            Properties.AllowNullInput = DefaultBoolean.False;
            Properties.NullText = "";
            RefreshDisplayFormat();
            // Removing all buttons drops the spin arrows, leaving only the text box.
            Properties.Buttons.Clear();
        }

        private void RefreshDisplayFormat()
        {
            // The unit text comes from the display provider when one is set, and otherwise from
            // Unit itself.
            var unit = UnitDisplayProvider != null ? UnitDisplayProvider.GetName(Unit) : Unit.ToStringDefault();

            // Digit groups are separated by spaces, and the trailing 0 keeps at least one digit.
            // With DecimalPlaces 2, .00 is appended.
            var format = "### ### ### ### ### ### ##0";
            if (DecimalPlaces > 0)
                format += "." + new string('0', DecimalPlaces);

            // BeginUpdate and EndUpdate batch the changes, so the mask and both formats are
            // applied together.
            Properties.BeginUpdate();

            // A percent unit gets a percent mask, whole numbers an integer mask and anything else
            // a numeric mask, each followed by the decimal count. For example, unit kg with 2
            // places gives n2, with 0 places d0, and unit % with 2 places gives p2.
            var mask = unit == "%" ? "p" : DecimalPlaces == 0 ? "d" : "n";
            mask += DecimalPlaces.ToString();

            // With zero decimal places the editor works in whole numbers.
            Properties.IsFloatValue = DecimalPlaces > 0;
            Properties.EditMask = mask;
            Properties.EditFormat.FormatType = FormatType.Numeric;
            // The edit format carries no unit, so only the number is shown while typing.
            Properties.EditFormat.FormatString = format;

            // The unit is added to the display format only, after a space. It is trimmed and
            // passed through EllipsisTo(12) first.
            if (!string.IsNullOrWhiteSpace(unit))
                format += " " + unit.Trim().EllipsisTo(12);

            Properties.DisplayFormat.FormatType = FormatType.Numeric;
            Properties.DisplayFormat.FormatString = format;

            Properties.EndUpdate();
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();

            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
        protected override void LayoutChanged()
        {
            // Layout is suspended while the base recalculates, and then resumed without forcing an
            // immediate layout pass.
            SuspendLayout();
            base.LayoutChanged();
            ResumeLayout(false);
        }
        public IViewFocusState GetFocusState()
        {
            return WinFormsControlManager.Default.GetFocusStateDefault(MaskBox);
        }
        public void RestoreFocusState(IViewFocusState focusState)
        {
            // Select-all-on-focus is switched off during the restore so it cannot overwrite the
            // caret or selection being restored. It is switched back on afterwards.
            DevFormsControlHelper.UnregisterSelectAllOnFocus(this);
            WinFormsControlManager.Default.RestoreFocusStateDefault(this, focusState);
            DevFormsControlHelper.RegisterSelectAllOnFocus(this);
        }

    }
}
