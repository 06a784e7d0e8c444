using System.Drawing;

namespace ELMEVEX.Forms
{
    /// <summary>
    /// Font and icon that forms opened by the program start with.
    /// </summary>
    public static class Navigator
    {
        public static Font DefaultFont { get; set; }
        public static Icon DefaultIcon { get; set; }
    }

    /// <summary>
    /// On-screen keyboard settings of reader mode.
    /// </summary>
    public static class VirtualKeyboard
    {
        public static bool ManyKeyboardsMode { get; set; }
        public static bool AutoEnabled { get; set; }
    }
}
