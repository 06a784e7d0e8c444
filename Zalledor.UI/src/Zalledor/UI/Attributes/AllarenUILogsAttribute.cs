using System;
using FenraNix.UI.Annotations;
using Zalledor.UI.Diagnostics;

namespace Zalledor.UI.Attributes
{
    /// <summary>
    /// Shows the member's log lines as a log view, optionally with line numbers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AllarenUILogsAttribute : UIEditorAttribute
    {
        public bool ShowLineNumbers { get; set; } = true;

        public AllarenUILogsAttribute()
            : base(typeof(LogsControl))
        {
        }

        public override object CreateControl() => new LogsControl { ShowLineNumbers = ShowLineNumbers };
    }
}
