/*
 * Adapts the WinForms DateTimePicker to the nullable date-edit interface. Value, ReadOnly, Minimum
 * and Maximum map onto the picker's Value, Enabled, MinDate and MaxDate. Precision is never stored
 * as such: RefreshPrecision writes it into the picker's format, and the getter reads it back from
 * Format and CustomFormat. The constructor starts in DateTime precision.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.WinForms.Controls.Editors
{
    public class DateTimeEditControl : DateTimePicker, IDateTimeEditControl
    {
        #region Properties

        public IControlVisualController VisualController { get; }

        #region IDateTimeEditControl

        /// <summary>
        /// A boxed DateTime or null is handed to the typed setter.
        /// </summary>
        object IEditControl.Value { get => Value; set => Value = (DateTime?)value; }

        public new DateTime? Value
        {
            get => base.Value;
            set
            {
                // The picker cannot hold null, so null is stored as Minimum and out-of-range dates
                // are clamped to the nearer bound. Reading Value after assigning null returns
                // Minimum.
                if (!value.HasValue)
                    value = Minimum;
                else if (value < Minimum)
                    value = Minimum;
                else if (value > Maximum)
                    value = Maximum;

                base.Value = value.Value;
            }
        }
        /// <summary>
        /// Read-only is done by disabling the picker, which also greys it out and keeps it from
        /// taking focus.
        /// </summary>
        public bool ReadOnly { get => !Enabled; set => Enabled = !value; }
        public DateTime Minimum { get => MinDate; set => MinDate = value; }
        public DateTime Maximum { get => MaxDate; set => MaxDate = value; }
        public UIDateTimeType Precision
        {
            get
            {
                // Precision is read from the format: any non-custom format is Date, a custom
                // format longer than 7 characters ("yyyy-MM-dd  HH:mm" has 17) is DateTime, and a
                // shorter one such as "yyyy-MM" (7) is Month.
                if (Format != DateTimePickerFormat.Custom)
                    return UIDateTimeType.Date;
                if (CustomFormat?.Length > 7)
                    return UIDateTimeType.DateTime;
                return UIDateTimeType.Month;
            }
            set => RefreshPrecision(value);
        }

        #endregion

        #region IDateEditControl

        public bool AllowNull { get; set; }

        #endregion

        #endregion

        #region Constructors

        public DateTimeEditControl()
        {
            VisualController = new WinFormsControlInfo(this);
            RefreshPrecision(UIDateTimeType.DateTime);
        }

        #endregion

        #region Methods

        private void RefreshPrecision(UIDateTimeType precision)
        {
            if (precision == UIDateTimeType.DateTime)
            {
                Format = DateTimePickerFormat.Custom;
                CustomFormat = "yyyy-MM-dd  HH:mm";
                // The up-down spinner replaces the drop-down calendar for DateTime and Date; Month
                // precision keeps the drop-down calendar.
                ShowUpDown = true;
            }
            else if (precision == UIDateTimeType.Date)
            {
                Format = DateTimePickerFormat.Short;
                CustomFormat = null;
                ShowUpDown = true;
            }
            else
            {
                Format = DateTimePickerFormat.Custom;
                CustomFormat = "yyyy-MM";
                ShowUpDown = false;
            }
        }

        #endregion

        #region IEditControl

        /// <summary>
        /// The interface event forwards to the picker's inherited ValueChanged, so it fires both
        /// for user edits and for assignments through the setter.
        /// </summary>
        event EventHandler IEditControl.ValueChanged { add => ValueChanged += value; remove => ValueChanged -= value; }

        #endregion
    }
}
