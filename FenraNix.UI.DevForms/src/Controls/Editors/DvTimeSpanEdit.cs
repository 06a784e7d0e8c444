/*
 * Wraps the DevExpress time-span editor so it can hold signed values. The base editor only ever
 * stores the magnitude, while a private flag carries the sign and a left-side arrow button flips
 * it. The Value property joins the two on read and splits them on write. Minimum, Maximum and
 * Precision all feed RefreshMask, which rebuilds the edit mask and the allowed range. Change
 * notifications pass through the RaiseEditValueChanged override, which syncs the sign button and
 * raises ValueChanged. When AllowNull is on, the dropdown gains a Clear button.
 */
using System;
using System.Linq;
using DevExpress.Utils;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvTimeSpanEdit : DevExpress.XtraEditors.TimeSpanEdit, ITimeSpanEditControl, IEditControl, IWrappedControl, IBufferedEditControl, IControlWithReadOnly
    {
        /// <summary>
        /// Sign toggle on the left of the edit box; its arrow kind mirrors the current sign, and it
        /// is shown only while Minimum is negative.
        /// </summary>
        private readonly DevExpress.XtraEditors.Controls.EditorButton m_signButton;
        private TimeSpan _minimum = TimeSpan.MinValue;
        private TimeSpan _maximum = TimeSpan.MaxValue;
        /// <summary>
        /// Sign of the current value; the base TimeSpan is kept non-negative, so a negative value
        /// exists only as this flag plus a magnitude.
        /// </summary>
        private bool _isValueNegative = false;

        #region ITimeSpanEditControl

        public event EventHandler ValueChanged;
        public IControlVisualController VisualController { get; }

        #endregion

        #region IWrappedControl

        /// <summary>
        /// Wrapper callers get the inner mask text box rather than the whole editor.
        /// </summary>
        object IWrappedControl.Content => MaskBox;

        #endregion

        #region IEditControl

        object IEditControl.Value
        {
            get => Value;
            // A null object becomes a null TimeSpan?, while a boxed value of any type other than
            // TimeSpan makes the cast throw InvalidCastException.
            set => Value = (TimeSpan?)value;
        }

        #endregion

        #region Properties

        public TimeSpan? Value
        {
            // Rebuilds the signed value: with the flag set and a magnitude of 01:30 this returns
            // -01:30. A null EditValue yields null whatever the flag holds.
            get => EditValue == null ? (TimeSpan?)null : IsValueNegative ? -TimeSpan : TimeSpan;
            set
            {
                if (Value != value)
                {
                    if (!value.HasValue)
                        EditValue = null;
                    else
                    {
                        var oldTimeSpan = TimeSpan;

                        // The field is written directly rather than through IsValueNegative, so
                        // the sign change alone does not raise a second notification.
                        _isValueNegative = value.Value.Ticks < 0;
                        // Only the magnitude goes to the base editor, so -00:45 is stored as 00:45
                        // with the flag set.
                        TimeSpan = value.Value.Ticks < 0 ? -value.Value : value.Value;

                        // When only the sign changed, as when 00:45 is replaced by -00:45, the
                        // base value is assigned unchanged. This explicit call is then what
                        // notifies listeners of the new sign.
                        if (oldTimeSpan == TimeSpan)
                            RaiseEditValueChanged();
                    }
                }
            }
        }
        public TimeSpan Minimum
        {
            get => _minimum;
            set
            {
                if (_minimum != value)
                {
                    _minimum = value;
                    // The mask is rebuilt because whether a days field appears depends on the
                    // bounds, and the sign button is refreshed because its visibility depends on
                    // Minimum.
                    RefreshMask(Precision, _minimum, _maximum);
                    RefreshNegativeButton();
                }
            }
        }
        public TimeSpan Maximum
        {
            get => _maximum;
            set
            {
                if (_maximum != value)
                {
                    _maximum = value;
                    RefreshMask(Precision, _minimum, _maximum);
                    RefreshNegativeButton();
                }
            }
        }
        public bool AllowNull
        {
            get => Properties.AllowNullInput == DefaultBoolean.True;
            set
            {
                if (AllowNull != value)
                    Properties.AllowNullInput = value ? DefaultBoolean.True : DefaultBoolean.False;
            }
        }
        public UITimeSpanPrecision Precision
        {
            get
            {
                // Precision is not stored; it is read back from the last unit of the mask
                // RefreshMask built. "dd.HH:mm" gives Minute, "HH" gives Hour, and a null mask
                // counts as Second.
                var mask = Properties.Mask.EditMask;
                return
                    mask == null || mask.EndsWith("ss") ? UITimeSpanPrecision.Second :
                    mask.EndsWith("mm") ? UITimeSpanPrecision.Minute :
                                          UITimeSpanPrecision.Hour;
            }
            set { if (Precision != value) RefreshMask(value, _minimum, _maximum); }
        }
        private bool IsValueNegative
        {
            get => _isValueNegative;
            // Unlike the Value setter, flipping the sign here raises the change notification
            // itself, which the sign button's click handler relies on.
            set
            {
                if (_isValueNegative != value)
                {
                    _isValueNegative = value;
                    RaiseEditValueChanged();
                }
            }
        }

        #endregion
        #region .ctor

        public DvTimeSpanEdit()
        {
            DevFormsStyleController.Register(this);

            VisualController = new WinForms.Controls.WinFormsControlInfo(this);

            // Edits are reported in buffered mode with a 1000 ms delay rather than on every
            // keystroke.
            Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            Properties.EditValueChangedDelay = 1000;

            // Null input is off by default; AllowNull turns it on and also decides whether the
            // popup shows a Clear button.
            Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            Properties.NullText = "";
            Properties.NullTimeSpan = null;

            Properties.Popup += DvComboBoxEditControl_Popup;

            m_signButton = new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Up);
            m_signButton.IsLeft = true;
            m_signButton.Click += (sender, args) =>
            {
                // The sign only flips when the range spans zero; with Minimum at or above zero, or
                // Maximum below zero, a click does nothing.
                if (Maximum.Ticks >= 0 && Minimum.Ticks < 0)
                    IsValueNegative = !IsValueNegative;
            };
            Properties.Buttons.Add(m_signButton);

            // The initial mask uses Minute precision. With the default MinValue/MaxValue range,
            // days are editable, which gives "dd.HH:mm".
            RefreshMask(UITimeSpanPrecision.Minute, Minimum, Maximum);
        }

        #endregion

        /// <summary>
        /// Runs after every change notification and range update, so the arrow points down while
        /// the value is negative and up otherwise.
        /// </summary>
        private void RefreshNegativeButton()
        {
            m_signButton.Visible = Minimum.Ticks < 0;
            m_signButton.Kind = IsValueNegative
                ? DevExpress.XtraEditors.Controls.ButtonPredefines.Down
                : DevExpress.XtraEditors.Controls.ButtonPredefines.Up;
        }
        private void RefreshMask(UITimeSpanPrecision precision, TimeSpan minimum, TimeSpan maximum)
        {
            Properties.MinValue = minimum;
            Properties.MaxValue = maximum;

            Properties.AllowEditMilliseconds = precision == UITimeSpanPrecision.Millisecond;
            // Each unit is enabled when the precision is at or finer than that unit, so Minute
            // precision enables hours and minutes but not seconds.
            Properties.AllowEditSeconds = precision <= UITimeSpanPrecision.Second;
            Properties.AllowEditMinutes = precision <= UITimeSpanPrecision.Minute;
            Properties.AllowEditHours = precision <= UITimeSpanPrecision.Hour;
            // Days appear when either bound spans a whole day or more, or when Maximum is exactly
            // zero. For example, Minimum 0 with Maximum 12:00 leaves days off and gives "HH:mm" at
            // Minute precision.
            Properties.AllowEditDays = (int)minimum.TotalDays != 0 || (int)maximum.TotalDays > 0 || maximum.Ticks == 0;

            var mask = "";
            if (Properties.AllowEditDays)
                mask = "dd.";

            if (Properties.AllowEditHours)
                mask += "HH:";
            if (Properties.AllowEditMinutes)
                mask += "mm:";
            if (Properties.AllowEditSeconds)
                mask += "ss.";

            // Each segment ends in a separator, so the last character is dropped: "dd.HH:mm:"
            // becomes "dd.HH:mm".
            mask = mask.Substring(0, mask.Length - 1);

            Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            Properties.Mask.EditMask = mask;
            // Using the mask as the display format keeps the text shown when the editor is idle in
            // the same layout as while editing.
            Properties.Mask.UseMaskAsDisplayFormat = true;
        }

        #region Events

        /// <summary>
        /// Adds or removes a Clear button in the dropdown according to AllowNull. The name lookup
        /// comes first, so a popup form shown again does not get a second button.
        /// </summary>
        private void DvComboBoxEditControl_Popup(object sender, EventArgs e)
        {
            var form = PopupForm;
            var firstButton = form.Controls.OfType<DevExpress.XtraEditors.SimpleButton>().FirstOrDefault();
            if (firstButton != null)
            {
                var clearButton = form.Controls.OfType<DevExpress.XtraEditors.SimpleButton>().FirstOrDefault(b => b.Name == "Clear");
                if (clearButton == null)
                {
                    if (AllowNull)
                    {
                        clearButton = new DevExpress.XtraEditors.SimpleButton
                        {
                            Name = "Clear",
                            Text = "Clear",
                        };

                        // Gives the Clear button the first built-in button's height and places it
                        // at the left edge of the same row. It runs again whenever that button
                        // moves.
                        void Display()
                        {
                            clearButton.Size = new System.Drawing.Size(60, firstButton.Height);
                            clearButton.Location = new System.Drawing.Point(6, firstButton.Top);
                        }

                        firstButton.LocationChanged += (s2, e2) => Display();

                        Display();
                        clearButton.Click += (s2, e2) =>
                                             {
                                                 // Closes the popup, then clears the value, after
                                                 // which Value reports null.
                                                 form.Close();
                                                 EditValue = null;
                                             };
                        form.Controls.Add(clearButton);
                    }
                }
                else if (!AllowNull)
                    form.Controls.Remove(clearButton);
            }
        }

        #endregion

        void IBufferedEditControl.CompleteChanges() { base.CompleteChanges(); }

        protected override void RaiseEditValueChanged()
        {
            // The base notification goes out first, then the sign arrow is synced, then
            // ValueChanged fires, so ValueChanged handlers already see the updated button.
            base.RaiseEditValueChanged();
            RefreshNegativeButton();
            ValueChanged?.Invoke(this, EventArgs.Empty);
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
