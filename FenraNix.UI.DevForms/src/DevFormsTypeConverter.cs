/*
 * Converts between DevExpress value types and FenraNix types: DefaultBoolean and nullable bool,
 * the horizontal and vertical alignments, and scheduler time intervals and date ranges.
 */
using DevExpress.Utils;

namespace FenraNix.UI.DevForms
{
    static class DevFormsTypeConverter
    {
        /// <summary>
        /// True and False map directly; Default and any other value give null.
        /// </summary>
        public static bool? ToNullableBoolean(this DefaultBoolean value)
        {
            switch (value)
            {
                case DefaultBoolean.True:
                    return true;
                case DefaultBoolean.False:
                    return false;
            }

            return null;
        }
        public static DefaultBoolean ToDefaultBoolean(this bool? value)
        {
            if (value == null)
                return DefaultBoolean.Default;

            return value.Value ? DefaultBoolean.True : DefaultBoolean.False;
        }

        /// <summary>
        /// Null gives Default. Otherwise the underlying number goes up by one, so UIAlignment value
        /// 0 becomes alignment value 1, which skips Default, the first DevExpress value.
        /// </summary>
        public static HorzAlignment ToHorzAlignment(UIAlignment? value) => value == null ? HorzAlignment.Default : (HorzAlignment)(value.Value + 1);
        public static HorzAlignment ToHorzAlignment(UIAlignment value) => (HorzAlignment)(value + 1);
        public static VertAlignment ToVertAlignment(UIAlignment? value) => value == null ? VertAlignment.Default : (VertAlignment)(value.Value + 1);
        public static VertAlignment ToVertAlignment(UIAlignment value) => (VertAlignment)(value + 1);

        /// <summary>
        /// This reverses the shift of one; Default has no UIAlignment counterpart, so it maps to
        /// Start.
        /// </summary>
        public static UIAlignment ToTextAlignment(HorzAlignment value) => value == HorzAlignment.Default ? UIAlignment.Start : (UIAlignment)(value - 1);
        public static UIAlignment ToTextAlignment(VertAlignment value) => value == VertAlignment.Default ? UIAlignment.Start : (UIAlignment)(value - 1);

        /// <summary>
        /// Only Start and End are carried over.
        /// </summary>
        public static DateTimeRangeValue ToInterval(this DevExpress.XtraScheduler.TimeInterval value) => new DateTimeRangeValue(value.Start, value.End);
        public static DevExpress.XtraScheduler.TimeInterval ToInterval(this DateTimeRangeValue value) => new DevExpress.XtraScheduler.TimeInterval(value.Start, value.End);
    }
}
