/*
 * Registers one system-wide hotkey for a hidden message-only window and calls the supplied
 * callback when Windows reports that it was pressed. TryRegister first clears any earlier
 * registration, then creates the window, hooks WndProc into it and asks Windows for the key
 * combination. If Windows refuses, the window is torn down straight away. Unregister and Dispose
 * undo both steps and can be called more than once, since each step checks its own state.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Foundation.Shell.Ui
{
    /// <summary>
    /// Registers a system-wide hotkey on a message-only window (parent HWND_MESSAGE) and
    /// invokes a callback when <c>WM_HOTKEY</c> arrives.
    /// </summary>
    public sealed class GlobalHotkey : IDisposable
    {
        private const int WM_HOTKEY = 0x0312;
        private const int MOD_NOREPEAT = 0x4000;
        private const int HotkeyId = 1265;
        private const int HWND_MESSAGE = -3;

        private readonly Action _onPressed;
        private HwndSource? _source;
        private bool _registered;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public GlobalHotkey(Action onPressed)
        {
            _onPressed = onPressed ?? throw new ArgumentNullException(nameof(onPressed));
        }

        public bool TryRegister(uint modifiers, uint vkey)
        {
            Unregister();

            HwndSourceParameters p = new HwndSourceParameters("Foundation.Shell.HotkeySink")
            {
                ParentWindow = new IntPtr(HWND_MESSAGE),
                WindowStyle = 0
            };
            _source = new HwndSource(p);
            _source.AddHook(WndProc);

            // MOD_NOREPEAT is always ORed into the caller's modifier bits, so holding the
            // combination down does not send a stream of repeated WM_HOTKEY messages.
            uint mods = modifiers | MOD_NOREPEAT;
            _registered = RegisterHotKey(_source.Handle, HotkeyId, mods, vkey);

            // On failure the window is disposed at once, so no hook stays attached and a later
            // Unregister has nothing left to release.
            if (!_registered)
            {
                try { _source.Dispose(); } catch { }
                _source = null;
            }

            return _registered;
        }

        public void Unregister()
        {
            // The key is released only if this instance registered it, but the window is torn down
            // whether or not registration succeeded.
            if (_registered && _source != null)
            {
                try { UnregisterHotKey(_source.Handle, HotkeyId); } catch { }
            }

            _registered = false;
            if (_source != null)
            {
                try { _source.RemoveHook(WndProc); } catch { }
                try { _source.Dispose(); } catch { }
                _source = null;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The id check ignores WM_HOTKEY messages for any other id on this window. Exceptions
            // from the callback are swallowed so they do not escape into the message loop.
            if (msg == WM_HOTKEY && wParam.ToInt32() == HotkeyId)
            {
                try { _onPressed(); } catch { }
                handled = true;
            }

            return IntPtr.Zero;
        }

        public void Dispose()
        {
            Unregister();
        }
    }
}
