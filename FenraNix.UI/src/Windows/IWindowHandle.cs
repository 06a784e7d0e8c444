namespace FenraNix.UI.Windows
{
    /// <summary>
    /// A window registered with its app context: what it shows and how it ended.
    /// </summary>
    public interface IWindowHandle
    {
        object ViewModel { get; }
        /// <summary>
        /// True when the window was confirmed (Ok), false or null otherwise.
        /// </summary>
        bool? Result { get; set; }
        /// <summary>
        /// True until the window closes.
        /// </summary>
        bool IsOpen { get; }

        void Close();
    }
}
