/*
 * After the base handling, the previously active window gets a deactivation. When nothing becomes
 * active, the last visible window other than the one just left is activated instead.
 */
using System.Linq;
using FenraNix.UI.Windows;

namespace FenraNix.UI.BlazorForms.Windows
{
    internal class BlazorWindowManager : WindowManager
    {
        protected override void OnActiveWindowChanged(IWindowHandle oldWindow, IWindowHandle newWindow)
        {
            base.OnActiveWindowChanged(oldWindow, newWindow);

            if (oldWindow != null)
                GetBlazorWindow(oldWindow).RaiseDeactivatedInternal();
            if (newWindow == null)
                Windows.Select(GetBlazorWindow).LastOrDefault(x => x.IsVisible && x.Container != oldWindow)?.RaiseActivatedInternal();
        }

        /// <summary>
        /// Expects every handle to be a WindowContainer holding a BlazorWindow; any other type
        /// makes the cast throw.
        /// </summary>
        private BlazorWindow GetBlazorWindow(IWindowHandle handle)
            => (BlazorWindow)((WindowContainer)handle).Window;
    }
}
