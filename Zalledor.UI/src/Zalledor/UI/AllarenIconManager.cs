using System.Drawing;

namespace Zalledor.UI
{
    /// <summary>
    /// The program's own icon, when one is set instead of the standard one.
    /// </summary>
    public static class AllarenIconManager
    {
        /// <summary>
        /// No custom icon is set in this version; null keeps the standard icon.
        /// </summary>
        public static Icon GetCustomAppIcon() => null;
    }
}
