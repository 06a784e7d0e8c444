using Zalledor.Collections;

namespace Zalledor.Services.Bot
{
    /// <summary>
    /// The named arguments a bot service is started with.
    /// </summary>
    public class BotServiceArguments : AllarenCustomArguments
    {
    }
}
