// WPF names and Program members (window, VoIP) the linked VPhone files touch
namespace System.Windows
{
    /// <summary>
    /// Serializable lets the Size be stored with serialized settings.
    /// </summary>
    [Serializable]
    public struct Size { public double Width { get; set; } public double Height { get; set; } }
}

namespace System.Windows.Controls
{
    public enum DataGridLengthUnitType { Auto, Pixel, SizeToCells, SizeToHeader, Star }
}

namespace VPhone.Windows
{
    public static class ReconnectingScreen { public static void RegisterOnDbManager() { } }
}

namespace VPhone.Framework.Forms
{
    public static class ImageHelper
    {
        /// <summary>
        /// Returns the bitmap it was given, whatever the maximum sizes are.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImageIfNeeded(System.Drawing.Bitmap image, int maxWidth, int maxHeight) => image;
    }
}

namespace VPhone
{
    partial class Program
    {
        public static IMainWindow MainWindow { get; set; }
        /// <summary>
        /// Reads always return false, and assignments are discarded.
        /// </summary>
        public static bool CanAccessVoip { get => false; set { } }
        public static IAllarenVoip Voip { get; set; }
        public static bool VoipEnabled { get; set; }
        public static IAllarenData AllarenData { get; set; }

        internal static void StartDatabase() => InitializeDatabase();
        internal static void StartChat() => InitializeChat();
        /// <summary>
        /// Each call adds the handler once more, so calling this twice delivers every notification
        /// twice.
        /// </summary>
        internal static void Subscribe() => Data.DbManager.NotifyManager.Notification += NotifyManager_Notification;
        /// <summary>
        /// Sets the program's chat status directly.
        /// </summary>
        internal static void SetChatStatus(ChatStatus status) => ChatStatus = status;
    }
}
