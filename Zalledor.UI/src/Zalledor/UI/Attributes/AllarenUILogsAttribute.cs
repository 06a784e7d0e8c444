using System;

namespace Zalledor.UI.Attributes
{
    /// <summary>
    /// Shows the member's log lines as a log view, optionally with line numbers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AllarenUILogsAttribute : Attribute
    {
        public bool ShowLineNumbers { get; set; } = true;
    }
}
