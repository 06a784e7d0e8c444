/*
 * Models one table cell whose content is text, an image, a barcode kind or an inner table,
 * covering ColSpan columns from where it starts. Emptiness is judged by the content matching the
 * element type, and GetSummary turns a list of summary format parts into text lines, taking each
 * named value from a callback the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;

namespace Zalledor.Services.Printing.AllarenDocuments
{
    [DebuggerDisplay("{Value}")]
    public class VpdTableCell
    {
        /// <summary>
        /// ? [Image]/-/-/-/-/[Value]/Table
        /// </summary>
        public VpdElementType ElementType { get; set; }

        /// <summary>
        /// Zalledor.BarCode
        /// </summary>
        public string ElementTypeKind { get; set; }

        /// <summary>
        /// Řádky a sloupce + Hodnota
        /// </summary>
        public VpdTable InnerTable { get; set; }
        public int ColSpan { get; set; } = 1;
        public bool KeepTogether { get; set; } = true;
        public Image Image { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// An inner table counts as empty when it has no rows, an image when Image is null, and
        /// every other type, barcode included, when Value is null or empty.
        /// </summary>
        public bool IsEmpty => ElementType == VpdElementType.Table ? InnerTable == null || InnerTable.Rows.Count == 0 : ElementType == VpdElementType.Image ? Image == null : string.IsNullOrEmpty(Value);
        public VpdStyle Style { get; } = new VpdStyle();
        public VpdLength? Width { get; set; }
        public VpdLength? MaximumWidth { get; set; }
        public bool AllowBreakLine { get; set; } = false;

        public bool HasSummaryFormat => SummaryFormatInfo != null && SummaryFormatInfo.Count > 0;

        public IList<VpdTableCellSummaryFormatPart> SummaryFormatInfo { get; set; }

        internal float RequestWidth { get; set; }

        /// <summary>
        /// Returns null without format parts; otherwise each part becomes either its literal Format
        /// or a formatted number, and the lines are joined with newlines.
        /// </summary>
        public string GetSummary(Func<string, int?, decimal?> getSummaryPageValue)
        {
            if (!HasSummaryFormat)
            {
                return null;
            }

            string[] parts = new string[SummaryFormatInfo.Count];
            for (int i = 0; i < SummaryFormatInfo.Count; i++)
            {
                VpdTableCellSummaryFormatPart part = SummaryFormatInfo[i];
                if (string.IsNullOrEmpty(part.SummaryName))
                {
                    parts[i] = part.Format;
                }
                else
                {
                    // A shift of -1 asks for the value with no page minus the value at page 0; any
                    // other shift, null included, is passed on directly. If either result of the
                    // subtraction is null, the difference is null too.
                    decimal? value = (part.PageIndexShift != -1 ? getSummaryPageValue(part.SummaryName, part.PageIndexShift) : getSummaryPageValue(part.SummaryName, null) - getSummaryPageValue(part.SummaryName, 0));
                    if (value != null)
                    {
                        // Math.Round on a decimal rounds midpoints to even and accepts only 0 to
                        // 28 decimal places.
                        value = Math.Round(value.Value, part.DecimalPlaces);
                    }

                    string format = "#,##0" + (part.DecimalPlaces > 0 ? "." + new string('0', part.DecimalPlaces) : "");
                    // Replacing the comma before the point keeps the decimal separator from
                    // turning into a space. Example: 1234567.891 with 2 places becomes 1 234
                    // 567,89, and a null value prints as 0,00.
                    string valString = value.GetValueOrDefault().ToString(format, CultureInfo.InvariantCulture).Replace(',', ' ').Replace('.', ',');
                    // The formatted number fills placeholder {0} of Format.
                    parts[i] = string.Format(part.Format, valString);
                }
            }

            return AllarenDataHelper.JoinWithoutNullOrEmpty("\n", parts);
        }
    }
}
