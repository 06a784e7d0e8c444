/*
 * Makes two date editors behave as one range value. Both editors' changes and the preset menu come
 * through a single ValueChanged. Writing Value sets both editors under a guard so that one event
 * is raised, not three. Minimum, Maximum and ReadOnly are pushed to both editors, and reading
 * Minimum or Maximum reports the start editor's bound.
 */
using System;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Editors;

namespace FenraNix.UI.Controls.BindingWrappers
{
    /// <summary>
    /// A date range editor made of a platform control holding two date editors and a button
    /// that offers preset ranges. The value is a DateTimeRangeValue, or null while either date
    /// is empty.
    /// </summary>
    public class BindingDateTimeRangeEditControl : IDateTimeRangeEditControl
    {
        private readonly IDateEditControl _start;
        private readonly IDateEditControl _end;
        private bool _readOnly;
        private bool _changing;

        public IControlVisualController VisualController { get; }
        public event EventHandler ValueChanged;

        public object Value
        {
            get => _start.Value is DateTime start && _end.Value is DateTime end ? new DateTimeRangeValue(start, end) : (object)null;
            set
            {
                // The editors' own ValueChanged handlers call OnValueChanged, so without this flag
                // each assignment below would raise the event once more. The finally clears the
                // flag even if an editor throws.
                _changing = true;
                try
                {
                    // A nullable-struct cast, so null or any value that is not a
                    // DateTimeRangeValue clears both editors and still raises ValueChanged once.
                    var range = value as DateTimeRangeValue?;
                    _start.Value = range?.Start;
                    _end.Value = range?.End;
                }
                finally
                {
                    _changing = false;
                }
                OnValueChanged();
            }
        }
        /// <summary>
        /// The earliest and latest dates both editors accept.
        /// </summary>
        public DateTime Minimum
        {
            get => _start.Minimum;
            set
            {
                _start.Minimum = value;
                _end.Minimum = value;
            }
        }
        public DateTime Maximum
        {
            get => _start.Maximum;
            set
            {
                _start.Maximum = value;
                _end.Maximum = value;
            }
        }
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                _readOnly = value;
                _start.ReadOnly = value;
                _end.ReadOnly = value;
            }
        }

        public BindingDateTimeRangeEditControl(IControl control, IDateEditControl start, IDateEditControl end, IButtonControl rangePicker)
        {
            VisualController = control.VisualController;
            _start = start;
            _end = end;
            // Editing either date alone raises ValueChanged, even while the other date is empty
            // and Value still reads null.
            _start.ValueChanged += (s, e) => OnValueChanged();
            _end.ValueChanged += (s, e) => OnValueChanged();
            if (rangePicker != null)
                rangePicker.Click += (s, e) => ShowRanges(s);
        }

        private void OnValueChanged()
        {
            if (!_changing)
                ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ShowRanges(object button)
        {
            // The button stays clickable while read-only, but no presets are offered, so the dates
            // cannot change through it.
            if (_readOnly)
                return;

            var today = DateTime.Today;
            // Steps back to Monday, since DayOfWeek counts Sunday as 0. Sunday gives (0 + 6) % 7 =
            // 6 days back; Wednesday gives (3 + 6) % 7 = 2.
            var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            var month = new DateTime(today.Year, today.Month, 1);
            var menu = new UIMenu();
            menu.Add(null, "Today", () => Value = new DateTimeRangeValue(today, today));
            menu.Add(null, "This week", () => Value = new DateTimeRangeValue(monday, monday.AddDays(6)));
            // The last day is the first of next month minus one day, so a 30-day month ends on the
            // 30th. Each preset uses the today captured when the menu opened.
            menu.Add(null, "This month", () => Value = new DateTimeRangeValue(month, month.AddMonths(1).AddDays(-1)));
            menu.Add(null, "This year", () => Value = new DateTimeRangeValue(new DateTime(today.Year, 1, 1), new DateTime(today.Year, 12, 31)));
            // Nothing is shown when there is no current app context.
            UIAppContext.Current?.ExecuteAsync(button, menu);
        }
    }
}
