namespace FenraNix.UI
{
    public interface IUICommandStatus
    {
        bool IsAvailable { get; }
        bool IsVisible { get; }
        /// <summary>
        /// A question the user confirms before the command runs; null runs it at once.
        /// </summary>
        string Prompt { get; }
    }

    /// <summary>
    /// Whether a command can run and whether it shows. A plain "no" keeps the command visible
    /// but disabled; an absolute "no" hides it.
    /// </summary>
    public sealed class UICommandStatus : IUICommandStatus
    {
        public static readonly IUICommandStatus Available = new UICommandStatus(true, true, null);
        public static readonly IUICommandStatus AvailableHidden = new UICommandStatus(true, false, null);
        public static readonly IUICommandStatus Unavailable = new UICommandStatus(false, true, null);
        public static readonly IUICommandStatus UnavailableHidden = new UICommandStatus(false, false, null);

        public bool IsAvailable { get; }
        public bool IsVisible { get; }
        public string Prompt { get; }

        private UICommandStatus(bool isAvailable, bool isVisible, string prompt)
        {
            IsAvailable = isAvailable;
            IsVisible = isVisible;
            Prompt = prompt;
        }

        public static IUICommandStatus Create(bool isAvailable)
        {
            return isAvailable ? Available : Unavailable;
        }
        public static IUICommandStatus Create(bool isAvailable, bool isVisible)
        {
            return isAvailable
                ? isVisible ? Available : AvailableHidden
                : isVisible ? Unavailable : UnavailableHidden;
        }
        /// <summary>
        /// Available, or else hidden altogether.
        /// </summary>
        public static IUICommandStatus CreateAbsolute(bool isAvailable)
        {
            return isAvailable ? Available : UnavailableHidden;
        }
        public static IUICommandStatus CreatePrompt(string prompt)
        {
            return new UICommandStatus(true, true, prompt);
        }
    }
}
