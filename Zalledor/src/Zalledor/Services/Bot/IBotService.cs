namespace Zalledor.Services.Bot
{
    /// <summary>
    /// A service the bot (or a developer command) starts with named arguments and stops again.
    /// </summary>
    public interface IBotService
    {
        void Start(BotServiceArguments arguments);
        void Stop();
    }
}
