using FenraNix.UI;
using Zalledor.ResourcesClasses;

namespace Zalledor.UI
{
    internal static class NotAvailable
    {
        /// <summary>
        /// Says plainly that the screen is not part of this program.
        /// </summary>
        public static void Show(string screen)
            => AllarenUIManager.ShowMessage(null, UIMessageType.Warning, $"The screen \"{screen}\" is not available.", Names.Warning);
    }
}
