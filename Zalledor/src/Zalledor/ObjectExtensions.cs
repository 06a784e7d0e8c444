using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Zalledor
{
    /// <summary>
    /// Extension methods of the Zalledor code on values, strings, builders and forms.
    /// </summary>
    public static class ObjectExtensions
    {
        public static bool In<T>(this T value, params T[] values) => values.Contains(value);

        /// <summary>
        /// The value, or otherwise when the predicate holds for it.
        /// </summary>
        public static T WhenNot<T>(this T value, Func<T, bool> predicate, T otherwise) => predicate(value) ? otherwise : value;
        /// <summary>
        /// The selector's result for the value, or the default for null.
        /// </summary>
        public static TResult WhenNotNull<T, TResult>(this T value, Func<T, TResult> selector) where T : class => value == null ? default(TResult) : selector(value);

        /// <summary>
        /// e.g. "2026-12-15 08:30:00".
        /// </summary>
        public static string ToAllarenDateTimeString(this DateTime value) => value.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// A name in PascalCase as words: "ReaderCodeListener" gives "Reader code listener".
        /// </summary>
        public static string GetDisplayNameFromName(this string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            var sb = new StringBuilder(name.Length + 8).Append(name[0]);
            for (var i = 1; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                    sb.Append(' ').Append(char.ToLower(name[i]));
                else
                    sb.Append(name[i]);
            }
            return sb.ToString();
        }

        public static T TryParseDefault<T>(this string value, T defaultValue = default(T)) => AllarenDataHelper.TryParseDefault(value, defaultValue);

        /// <summary>
        /// Formats like string.Format; a format that does not fit the arguments is returned as it
        /// is instead of throwing.
        /// </summary>
        public static string ErrorSafeFormat(this string format, params object[] args)
        {
            if (format == null)
                return null;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }

        /// <summary>
        /// The text cut to at most maxLength characters, the last of them "…" when cut.
        /// </summary>
        public static string EllipsisTo(this string text, int maxLength)
        {
            if (text == null || text.Length <= maxLength)
                return text;
            return text.Substring(0, Math.Max(0, maxLength - 1)) + "…";
        }

        /// <summary>
        /// The text cut to at most maxLength characters.
        /// </summary>
        public static string Truncate(this string text, int maxLength) => text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength);

        /// <summary>
        /// The message with, as asked, the messages of the inner exceptions (one a line) and the
        /// stack trace.
        /// </summary>
        public static string ToFullMessageString(this Exception exception, bool includeInnerExceptions, bool includeStackTrace)
        {
            var sb = new StringBuilder(exception.Message);
            for (var inner = exception.InnerException; includeInnerExceptions && inner != null; inner = inner.InnerException)
                sb.AppendLine().Append(inner.Message);
            if (includeStackTrace)
                sb.AppendLine().Append(exception.StackTrace);
            return sb.ToString();
        }

        public static StringBuilder AppendFormatLine(this StringBuilder builder, string format, params object[] args) => builder.AppendFormat(format, args).AppendLine();

        /// <summary>
        /// The text as an identifier: letters, digits and '_' kept, every other character
        /// replaced with '_', and a leading digit prefixed with '_'.
        /// </summary>
        public static string ToIdentifier(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var chars = text.Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_').ToArray();
            var result = new string(chars);
            return char.IsDigit(result[0]) ? "_" + result : result;
        }

        /// <summary>
        /// e.g. "850 ms", "12.3 s", "4 min 5 s", "2 h 3 min".
        /// </summary>
        public static string ToShortFriendlyString(this TimeSpan value)
        {
            if (value.TotalSeconds < 1)
                return $"{(int)value.TotalMilliseconds} ms";
            if (value.TotalMinutes < 1)
                return $"{value.TotalSeconds:0.0} s";
            if (value.TotalHours < 1)
                return $"{value.Minutes} min {value.Seconds} s";
            return $"{(int)value.TotalHours} h {value.Minutes} min";
        }

        /// <summary>
        /// The largest parts of the time, at most maxParts of them: e.g. "1 h 5 min", "3 min 20 s".
        /// </summary>
        public static string ToFriendllyString(this TimeSpan value, int maxParts)
        {
            var parts = new[] { ((int)value.TotalDays, "d"), (value.Hours, "h"), (value.Minutes, "min"), (value.Seconds, "s") }
                .SkipWhile(x => x.Item1 == 0).Take(maxParts).Where(x => x.Item1 != 0).Select(x => $"{x.Item1} {x.Item2}").ToList();
            return parts.Count == 0 ? "0 s" : string.Join(" ", parts);
        }

        /// <summary>
        /// Shows the dialog owned by the active form, unless that is the form itself.
        /// </summary>
        public static DialogResult SafeShowDialog(this Form form)
        {
            var owner = Form.ActiveForm;
            return owner != null && owner != form ? form.ShowDialog(owner) : form.ShowDialog();
        }
        public static DialogResult SafeShowDialog(this CommonDialog dialog)
        {
            var owner = Form.ActiveForm;
            return owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
        }

        /// <summary>
        /// Brings the form back from minimized and to the front.
        /// </summary>
        public static void SafeRestore(this Form form)
        {
            if (form.IsDisposed)
                return;
            if (form.WindowState == FormWindowState.Minimized)
                form.WindowState = FormWindowState.Normal;
            form.Activate();
        }

        /// <summary>
        /// The innermost active control of the form.
        /// </summary>
        public static Control FindFocusedControl(this Form form)
        {
            Control control = form;
            while (control is ContainerControl container && container.ActiveControl != null)
                control = container.ActiveControl;
            return control;
        }
    }
}
