using System;
using System.Windows.Forms;

namespace Zalledor.UI.Win32
{
    /// <summary>
    /// Keyboard events of the program's windows: keys pressed in any of its windows, taken from
    /// the message loop by a filter that stands while any handler is attached (a system-wide hook
    /// is not available on every platform the program runs on). Setting Handled on an event
    /// swallows the key.
    /// </summary>
    public static class HookManager
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_CHAR = 0x102;
        private const int WM_SYSKEYDOWN = 0x104;

        private static readonly KeyFilter s_filter = new KeyFilter();
        private static bool s_filtering;
        private static KeyEventHandler s_keyDown;
        private static KeyPressEventHandler s_keyPress;

        public static event KeyEventHandler KeyDown
        {
            add { s_keyDown += value; UpdateHook(); }
            remove { s_keyDown -= value; UpdateHook(); }
        }
        public static event KeyPressEventHandler KeyPress
        {
            add { s_keyPress += value; UpdateHook(); }
            remove { s_keyPress -= value; UpdateHook(); }
        }

        private static void UpdateHook()
        {
            var needed = s_keyDown != null || s_keyPress != null;
            if (needed && !s_filtering)
                Application.AddMessageFilter(s_filter);
            else if (!needed && s_filtering)
                Application.RemoveMessageFilter(s_filter);
            s_filtering = needed;
        }

        private sealed class KeyFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
                {
                    var keyDown = new KeyEventArgs((Keys)(int)m.WParam | Control.ModifierKeys);
                    s_keyDown?.Invoke(null, keyDown);
                    return keyDown.Handled;
                }
                if (m.Msg == WM_CHAR)
                {
                    var keyPress = new KeyPressEventArgs((char)(int)m.WParam);
                    s_keyPress?.Invoke(null, keyPress);
                    return keyPress.Handled;
                }
                return false;
            }
        }
    }
}
