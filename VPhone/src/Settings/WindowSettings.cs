/*
 * Serializable window state: the topmost flag, size, left and top position, and a HideFullPanel
 * flag; the alias binds Size to the WPF struct.
 */
using System;
using System.Windows;
using Size = System.Windows.Size;

namespace VPhone.Settings
{
    [Serializable]
    public class WindowSettings
    {
        //
        //  Public
        //

        public Boolean TopMost { get; set; }
        public Size Size { get; set; }
        public Double Left { get; set; }
        public Double Top { get; set; }
        public Boolean HideFullPanel { get; set; }
    }
}
