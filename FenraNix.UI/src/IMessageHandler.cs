namespace FenraNix.UI
{
    /// <summary>
    /// Shows messages sent from a context: a window that handles its own messages, or the
    /// platform's default handler.
    /// </summary>
    public interface IMessageHandler
    {
        void HandleMessage(object context, UIMessage message);
    }
}
