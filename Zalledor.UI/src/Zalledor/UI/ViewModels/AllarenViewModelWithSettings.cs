namespace Zalledor.UI.ViewModels
{
    /// <summary>
    /// A view model whose window keeps its settings (layout) between sessions.
    /// </summary>
    public abstract class AllarenViewModelWithSettings : AllarenViewModelBase
    {
        /// <summary>
        /// The version of the saved settings; settings saved under another version are not
        /// restored.
        /// </summary>
        protected virtual int Version => 0;
    }
}
