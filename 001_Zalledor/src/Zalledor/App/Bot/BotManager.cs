using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalledor.App.Bot
{
    /// <summary>
    /// Runs the tasks of a bot configuration file while enabled and reports what it does through
    /// Log. The services themselves were run by the old native core, which is not part of this
    /// build, so enabling runs no service and says so in the log.
    /// </summary>
    public class BotManager : IDisposable
    {
        public event EventHandler<BotLogEventArgs> Log;

        public string InitialConfigFileName { get; }
        public string ConfigFileName { get; }
        public BotConfig Config { get; }
        public bool LogEnabled { get; set; }
        public DateTime? EnabledDateTime { get; private set; }

        public bool Enabled
        {
            get => EnabledDateTime != null;
            set
            {
                if (value == Enabled)
                    return;

                EnabledDateTime = value ? DateTime.Now : (DateTime?)null;
                if (value)
                    OnLog("Bot services are not available in this version.");
            }
        }

        public BotManager(string configFileName)
        {
            InitialConfigFileName = configFileName;
            ConfigFileName = configFileName;
            if (!string.IsNullOrEmpty(configFileName) && System.IO.File.Exists(configFileName))
                Config = BotConfig.Parse(configFileName);
        }

        /// <summary>
        /// Names of the services running now; none run without the native core.
        /// </summary>
        public IEnumerable<string> GetActiveServices() => Enumerable.Empty<string>();

        protected virtual void OnLog(string message)
        {
            if (LogEnabled)
                Log?.Invoke(this, new BotLogEventArgs(message));
        }

        public virtual void Dispose()
        {
            Enabled = false;
        }
    }
}
