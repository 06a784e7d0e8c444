using System.Drawing;

namespace Zalledor.UI.Core.Resources
{
    /// <summary>
    /// Icons of the UI core; the images are not shipped, so each is a blank placeholder.
    /// </summary>
    public static class Icons
    {
        private static Icon s_allaren;

        public static Icon allaren => s_allaren ?? (s_allaren = Icon.FromHandle(new Bitmap(32, 32).GetHicon()));
    }
}
