namespace VPhone.ViewModels.Chat
{
    /// <summary>
    /// The plain controller of the chat windows: they act through their view models' own commands.
    /// (A FenraNix.UI type the view models name without a namespace; FenraNix.UI has none yet.)
    /// </summary>
    public class AppController
    {
    }
}
