/*
 * Copies a sequence of AllarenLog entries as text lines into a LogCollection, which the logs
 * editor shows without a label.
 */
using System.Collections.Generic;
using Zalledor.Collections;
using Zalledor.UI.Attributes;
using FenraNix.UI.Annotations;

namespace Zalledor.UI.Diagnostics
{
    /// <summary>
    /// Shows the logs collected while an operation ran.
    /// </summary>
    public class LocalLogsViewModel
    {
        [UILabel(Show = false)]
        [AllarenUILogs]
        public LogCollection Logs { get; } = new LogCollection();

        public LocalLogsViewModel(IEnumerable<AllarenLog> logs)
        {
            // Each log becomes one line through its ToString.
            foreach (var log in logs)
                Logs.Add(log.ToString());
        }
    }
}
