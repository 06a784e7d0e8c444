/*
 * List attribute for report-list properties adding two switches, showing filters and using the key
 * as row value, both defaulting to true.
 */
using System;

namespace FenraNix.Reports.UI.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class UIListReportAttribute : global::FenraNix.UI.Annotations.UIListAttribute
	{
        public bool ShowFilters { get; set; }
        public bool KeyAsRowValue { get; set; } = true;

        public UIListReportAttribute()
        {
            ShowFilters = true;
        }
    }
}
