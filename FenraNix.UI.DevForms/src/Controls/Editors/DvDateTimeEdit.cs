/*
 * A date editor on DateEdit that exposes a nullable DateTime with minimum, maximum, nullability
 * and precision. Precision is kept only in the DevExpress properties: RefreshPrecision writes
 * calendar time editing, the edit mask and the calendar views, and the Precision getter reads them
 * back. EditValueChanged fires in buffered mode after a 2000 ms delay and is re-raised as
 * ValueChanged. The base CompleteChanges is exposed through IBufferedEditControl. Most setters
 * compare first, so they do not reassign an unchanged value.
 */
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Editors
{
    public class DvDateTimeEdit : DateEdit, IDateTimeEditControl, IWrappedControl, IBufferedEditControl
    {
        #region Fields and Properties

        public event EventHandler ValueChanged;
        public IControlVisualController VisualController { get; }

        /// <summary>
        /// The inner mask text box is handed out as the wrapped content.
        /// </summary>
        object IWrappedControl.Content => MaskBox;
        object IEditControl.Value
        {
            get => EditValue;
            set
            {
                // Assigning only on a real difference avoids a needless EditValue write.
                if (!Equals(EditValue, value))
                    EditValue = value;
            }
        }
        public DateTime? Value
        {
            // Null EditValue maps to null; any other value is read back through the typed DateTime
            // property.
            get => EditValue == null ? (DateTime?)null : DateTime;
            set
            {
                // Null clears the editor only when it holds a value, and a date is written only
                // when it differs from the current DateTime.
                if (value == null)
                {
                    if (EditValue != null)
                        EditValue = null;
                }
                else if (DateTime != value.Value)
                {
                    DateTime = value.Value;
                }
            }
        }
        public DateTime Minimum
        {
            get => Properties.MinValue;
            set => Properties.MinValue = value;
        }
        public DateTime Maximum
        {
            get => Properties.MaxValue;
            set => Properties.MaxValue = value;
        }
        /// <summary>
        /// AllowNull switches null input and the Clear button together, so a nullable editor always
        /// offers a way to clear it.
        /// </summary>
        public bool AllowNull
        {
            get => Properties.AllowNullInput == DefaultBoolean.True;
            set
            {
                if (AllowNull == value) return;
                Properties.AllowNullInput = value ? DefaultBoolean.True : DefaultBoolean.False;
                Properties.ShowClear = value;
            }
        }
        public UIDateTimeType Precision
        {
            // Calendar time editing reads back as DateTime, mask "g" alone reads back as
            // DateTimeInMinutes, and every other mask reads back as Date.
            get =>
                Properties.CalendarTimeEditing == DefaultBoolean.True
                    ? UIDateTimeType.DateTime
                    : Properties.EditMask == "g"
                        ? UIDateTimeType.DateTimeInMinutes
                        : UIDateTimeType.Date;
            set => this.RefreshPrecision(value);
        }

        #endregion

        #region Ctor

        public DvDateTimeEdit()
        {
            DevFormsStyleController.Register(this);
            this.VisualController = new WinFormsControlInfo(this);
            // In buffered mode EditValueChanged, and so ValueChanged, arrives once input has been
            // idle for 2000 ms, not on each keystroke.
            Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
            Properties.EditValueChangedDelay = 2000;

            // Null input and the Clear button start off; only the AllowNull setter turns them on.
            Properties.AllowNullInput = DefaultBoolean.False;
            Properties.NullText = "";
            Properties.NullDate = null;
            Properties.ShowClear = false;

            // The editor starts at full date-and-time precision.
            RefreshPrecision(UIDateTimeType.DateTime);
        }

        #endregion

        private void RefreshPrecision(UIDateTimeType precision)
        {
            // DateTime and DateTimeInMinutes share mask "g" and differ only in calendar time
            // editing. Any other precision value gets a year-month mask with year, decade and
            // century views.
            switch (precision)
            {
                case UIDateTimeType.DateTime:
                    Properties.CalendarTimeEditing = DefaultBoolean.True;
                    Properties.EditMask = "g";
                    Properties.VistaCalendarViewStyle = VistaCalendarViewStyle.All;
                    break;
                case UIDateTimeType.DateTimeInMinutes:
                    Properties.CalendarTimeEditing = DefaultBoolean.False;
                    Properties.EditMask = "g";
                    Properties.VistaCalendarViewStyle = VistaCalendarViewStyle.All;
                    break;
                case UIDateTimeType.Date:
                    Properties.CalendarTimeEditing = DefaultBoolean.False;
                    Properties.EditMask = "d";
                    Properties.VistaCalendarViewStyle = VistaCalendarViewStyle.All;
                    break;
                default:
                    Properties.CalendarTimeEditing = DefaultBoolean.False;
                    Properties.EditMask = "yyyy-MM";
                    Properties.VistaCalendarViewStyle = VistaCalendarViewStyle.YearView | VistaCalendarViewStyle.YearsGroupView | VistaCalendarViewStyle.CenturyView;
                    break;
            }

            // The mask also drives the display format, so unfocused text looks the same as edited
            // text.
            Properties.Mask.UseMaskAsDisplayFormat = true;
        }

        protected override void RaiseEditValueChanged()
        {
            base.RaiseEditValueChanged();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        void IBufferedEditControl.CompleteChanges()
        {
            CompleteChanges();
        }

        bool IControlWithReadOnly.ReadOnly
        {
            get => ReadOnly;
            set => ReadOnly = value;
        }
    }
}
