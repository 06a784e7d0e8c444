/*
 * Cases of an app countdown event, numbered implicitly from zero.
 */
namespace Zalledor.App.Countdowns
{
    public enum AllarenAppCountdownEvent
    {
        Message,
        RemoteDisconnectFromDatabase,
        AutoApplicationClose,
        RemoteMessage,
    }
}
