/*
 * Shows a bot manager's log messages in a UI list, reaching the manager through the parent
 * BotViewModel in the tree. Subscribing is lazy: the first read of LogsEnabled with a manager
 * present attaches Manager_Log and turns logging on. Dispose detaches the handler again. Each
 * message is added with a running number and a timestamp.
 */
using System;

using Zalledor.Collections;
using Zalledor.UI.Attributes;

using FenraNix.UI;
using FenraNix.UI.Annotations;

using ELMEVEX.ComponentModel;

namespace Zalledor.App.Bot.ViewModels
{
    public class BotLogsViewModel : FenraNix.UI.Components.TreeRelationModelBase, IDisposable
    {
        /// <summary>
        /// This guard keeps the handler from being attached twice; it stays false while no manager
        /// is reachable, so later reads try again.
        /// </summary>
        private bool _logsEnabledFirstCalled;

        /// <summary>
        /// This is null when there is no BotViewModel parent; the members below then do nothing.
        /// </summary>
        private BotManager? Manager => GetParent<BotViewModel>()?.Manager;

        [UILayout(0)]
        public bool LogsEnabled
        {
            get
            {
                var m = Manager;
                if (m == null)
                    return false;

                // The first read switches logging on whatever LogEnabled was before.
                if (!_logsEnabledFirstCalled)
                {
                    _logsEnabledFirstCalled = true;
                    m.Log += Manager_Log;
                    m.LogEnabled = true;
                }

                return m.LogEnabled;
            }
            set
            {
                var m = Manager;
                // Without a manager, or when the value is unchanged, no change is made and no
                // notification is raised.
                if (m != null && m.LogEnabled != value)
                {
                    m.LogEnabled = value;
                    CallPropertyChanged(nameof(LogsEnabled));
                }
            }
        }
        [UILayout(1, RowSizeMode = SizeMode.AutoSize)]
        [UILabel(Show = false)]
        [AllarenUILogs(ShowLineNumbers = false)]
        public LogCollection Logs { get; set; } = new LogCollection();

        private void Manager_Log(object? sender, BotLogEventArgs e)
        {
            // Null or empty messages are dropped and use up no number.
            if (string.IsNullOrEmpty(e.Message))
                return;

            // With CountWithHistory at 4, the next line begins with "[5]", followed by the local
            // time to the second.
            var log = $"[{Logs.CountWithHistory + 1}] {DateTime.Now:yyyy-MM-dd HH:mm:ss} - {e.Message}";
            Logs.Add(log);
        }

        public void Dispose()
        {
            // The manager is looked up again here, so detaching needs the parent link to still be
            // in place; LogEnabled is left as it is.
            var m = Manager;
            if (m != null)
                m.Log -= Manager_Log;
        }
    }
}
