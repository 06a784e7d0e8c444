/*
 * A window shown without activation that takes over hotkey handling while it is open and gives it
 * back to the active window once it closes.
 */
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Screens;
using FenraNix.UI.Windows;

namespace FenraNix.UI.BlazorForms.Windows
{
    internal class WaitScreen : BlazorWindow, IWaitScreen
    {
        #region Static

        internal static readonly RenderTemplate RenderTemplate = new(typeof(WaitScreen));

        #endregion

        public override bool ShowWithoutActivation
            => true;

        public object Target { get; set; }

        /// <summary>
        /// Registers its own container, sends hotkeys to it, and adds a Closed handler that
        /// restores hotkeys and refreshes; then it shows the window and refreshes the windows.
        /// </summary>
        async void IWaitScreen.Show()
        {
            var context = (BlazorFormsAppContext)UIAppContext.Current;
            var containter = new WindowContainer(context, new UIWindowOptions { ShowWithoutActivation = true });
            containter.Content = this;
            context.WindowManager.RegisterWindow(containter);

            context.App.ReplaceActiveHotkeys(containter);
            Closed += (_, _) =>
            {
                // ActiveWindow that is not a WindowContainer is passed on as null.
                context.App.ReplaceActiveHotkeys(context.WindowManager.ActiveWindow as WindowContainer);
                context.App.RefreshWindows();
            };

            Show();
            context.App.RefreshWindows();
        }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            if (!IsOpen || !IsVisible)
                return;

            RenderTemplate.Render(builder, RenderContentCore, GetAttributes());
        }

        public void Dispose()
        {
        }
    }
}
