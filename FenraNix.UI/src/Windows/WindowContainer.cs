/*
 * Pairs a platform window (Content) and its view model with the options and app context it was
 * opened in, and exposes them through IWindowHandle.
 */
using FenraNix.UI.Controls;
using FenraNix.UI.Runtime;

namespace FenraNix.UI.Windows
{
    /// <summary>
    /// Holds a platform window (Content) with the options it is shown with, inside one app
    /// context.
    /// </summary>
    public class WindowContainer : IWindowHandle
    {
        public UIAppContext AppContext { get; }
        public UIWindowOptions Options { get; }
        public object ViewModel { get; set; }
        public object Content { get; set; }
        public IWindow Window => Content as IWindow;
        public DynamicViewManager Manager { get; set; }
        public bool? Result { get; set; }
        /// <summary>
        /// Derived, not stored: true only while the context's WindowManager still lists this
        /// container, which that manager stops doing on the window's Closed event.
        /// </summary>
        public bool IsOpen => AppContext.WindowManager.Windows.Contains(this);

        public WindowContainer(UIAppContext appContext, UIWindowOptions options)
        {
            AppContext = appContext;
            Options = options ?? new UIWindowOptions();
        }

        public void Close()
        {
            (Content as IControlWithClose)?.Close();
        }
    }
}
