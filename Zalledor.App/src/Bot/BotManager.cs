using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Services.Bot;

namespace Zalledor.App.Bot
{
    /// <summary>
    /// Runs the tasks of a bot configuration file while enabled and reports what it does through
    /// Log: each task starts the bot service exported under its name (a repeated section, numbered
    /// by the parser, starts the same service), with the task's arguments; disabling stops them.
    /// </summary>
    public class BotManager : IDisposable
    {
        private readonly Dictionary<string, IBotService> _services = new Dictionary<string, IBotService>();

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
                    StartServices();
                else
                    StopServices();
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
        /// Names of the tasks whose services are running now.
        /// </summary>
        public IEnumerable<string> GetActiveServices() => _services.Keys.ToList();

        private void StartServices()
        {
            foreach (var task in Config?.Tasks ?? Enumerable.Empty<BotConfigTask>())
            {
                try
                {
                    var name = task.Name;
                    var suffix = name.LastIndexOf(' ');
                    if (suffix > 0 && int.TryParse(name.Substring(suffix + 1), out _) && Config.GetTask(name.Substring(0, suffix)) != null)
                        name = name.Substring(0, suffix);

                    var export = ApplicationComponentManager.GetAllarenExport<IBotService>(name);
                    if (export == null)
                        throw new Exception($"Unknown service '{name}'.");

                    var arguments = new BotServiceArguments();
                    foreach (var argument in task.Arguments)
                        arguments[argument.Name] = task.GetValue<string>(argument.Name);

                    var service = export.CreateInstance();
                    service.Start(arguments);
                    _services.Add(task.Name, service);
                    OnLog($"Task '{task.Name}' started.");
                }
                catch (Exception ex)
                {
                    OnLog($"Task '{task.Name}' did not start: {ex.Message}");
                }
            }
        }

        private void StopServices()
        {
            foreach (var item in _services)
            {
                try
                {
                    item.Value.Stop();
                    OnLog($"Task '{item.Key}' stopped.");
                }
                catch (Exception ex)
                {
                    OnLog($"Task '{item.Key}' did not stop: {ex.Message}");
                }
            }
            _services.Clear();
        }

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
