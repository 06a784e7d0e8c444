namespace Zalledor.App.Bot.Unmanaged
{
    /// <summary>
    /// Bot manager of the app; its log also goes to the interceptor while that is enabled.
    /// </summary>
    class MBotManager : BotManager
    {
        public BotLogFileInterceptor LogInterceptor { get; set; }

        public MBotManager(string configFileName)
            : base(configFileName)
        {
        }

        protected override void OnLog(string message)
        {
            if (LogInterceptor?.Enabled == true)
                LogInterceptor.OnLog(message);
            base.OnLog(message);
        }
    }
}
