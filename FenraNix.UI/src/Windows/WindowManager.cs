/*
 * Tracks the open windows of one app context and which of them is active. RegisterWindow adds a
 * container and, when its content is an IWindow, hooks that window's Activated, Deactivated and
 * Closed events, so activation and removal follow the platform window without further calls.
 * SetActiveWindow is the only place that changes the active window, and it raises
 * ActiveWindowChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Controls;

namespace FenraNix.UI.Windows
{
    /// <summary>
    /// The windows of one app context, in the order they were opened, and the one that is active.
    /// A window leaves the list when it closes.
    /// </summary>
    public class WindowManager
    {
        private readonly List<IWindowHandle> _windows = new List<IWindowHandle>();
        private IWindowHandle _activeWindow;

        public IList<IWindowHandle> Windows => _windows.AsReadOnly();
        public IWindowHandle ActiveWindow => _activeWindow;
        /// <summary>
        /// The window that was active last; kept after it lost activation, until it closes.
        /// </summary>
        public IWindowHandle LastActiveWindow { get; private set; }

        public event EventHandler ActiveWindowChanged;

        public void RegisterWindow(WindowContainer container)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));
            // A repeated registration is ignored, so the event handlers are never attached twice
            // to the same window.
            if (_windows.Contains(container))
                return;

            _windows.Add(container);

            if (container.Window is IWindow window)
            {
                window.Container = container;
                window.Activated += (s, e) => SetActiveWindow(container);
                window.Deactivated += (s, e) =>
                {
                    // Deactivation clears the active window only if this container still holds it,
                    // so a late Deactivated arriving after another window was activated does not
                    // wipe the new one.
                    if (_activeWindow == container)
                        SetActiveWindow(null);
                };
                window.Closed += (s, e) => UnregisterWindow(container);
            }
        }
        public void UnregisterWindow(IWindowHandle handle)
        {
            if (!_windows.Remove(handle))
                return;

            // LastActiveWindow falls back to the most recently opened window still listed, or to
            // null when the list is empty.
            if (LastActiveWindow == handle)
                LastActiveWindow = _windows.LastOrDefault();
            if (_activeWindow == handle)
                SetActiveWindow(null);
        }

        public IWindowHandle FindWindowByContext(object context)
        {
            if (context == null)
                return null;

            // Matches by reference on either the view model or the container's content; when
            // several match, the latest opened wins.
            return _windows.LastOrDefault(x => ReferenceEquals(x.ViewModel, context) || ReferenceEquals((x as WindowContainer)?.Content, context));
        }

        private void SetActiveWindow(IWindowHandle handle)
        {
            if (_activeWindow == handle)
                return;

            var oldWindow = _activeWindow;
            _activeWindow = handle;
            if (handle != null)
                LastActiveWindow = handle;

            OnActiveWindowChanged(oldWindow, handle);
        }
        protected virtual void OnActiveWindowChanged(IWindowHandle oldWindow, IWindowHandle newWindow)
        {
            ActiveWindowChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
