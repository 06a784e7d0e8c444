using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zalledor.UI.Win32
{
    /// <summary>
    /// Global keyboard events: keys pressed in any window, through a low-level keyboard hook
    /// that stands while any handler is attached. Setting Handled on an event swallows the key.
    /// </summary>
    public static class HookManager
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x100;
        private const int WM_SYSKEYDOWN = 0x104;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pwszBuff, int cchBuff, uint wFlags);
        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] lpKeyState);
        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        private static readonly HookProc s_hookProc = HookCallback;
        private static IntPtr s_hook;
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
            if (needed && s_hook == IntPtr.Zero)
            {
                using (var module = Process.GetCurrentProcess().MainModule)
                    s_hook = SetWindowsHookEx(WH_KEYBOARD_LL, s_hookProc, GetModuleHandle(module.ModuleName), 0);
                if (s_hook == IntPtr.Zero)
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            else if (!needed && s_hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(s_hook);
                s_hook = IntPtr.Zero;
            }
        }

        private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            var handled = false;
            if (nCode >= 0 && ((int)wParam == WM_KEYDOWN || (int)wParam == WM_SYSKEYDOWN))
            {
                var data = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
                var keys = (Keys)data.vkCode;
                if ((GetKeyState((int)Keys.ControlKey) & 0x8000) != 0) keys |= Keys.Control;
                if ((GetKeyState((int)Keys.ShiftKey) & 0x8000) != 0) keys |= Keys.Shift;
                if ((GetKeyState((int)Keys.Menu) & 0x8000) != 0) keys |= Keys.Alt;

                var keyDown = new KeyEventArgs(keys);
                s_keyDown?.Invoke(null, keyDown);
                handled = keyDown.Handled;

                if (!handled && s_keyPress != null)
                {
                    var state = new byte[256];
                    GetKeyboardState(state);
                    var text = new System.Text.StringBuilder(4);
                    if (ToUnicode((uint)data.vkCode, (uint)data.scanCode, state, text, text.Capacity, 0) == 1)
                    {
                        var keyPress = new KeyPressEventArgs(text[0]);
                        s_keyPress.Invoke(null, keyPress);
                        handled = keyPress.Handled;
                    }
                }
            }

            return handled ? (IntPtr)1 : CallNextHookEx(s_hook, nCode, wParam, lParam);
        }
    }
}
