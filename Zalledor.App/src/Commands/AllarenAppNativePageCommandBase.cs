/*
 * Command base exposing the menu context of the native view container shown in the owning desktop
 * window, or null.
 */
using Zalledor.UI.Menu;
using Zalledor.UI.Views.Native;

namespace Zalledor.App.Commands
{
    public abstract class AllarenAppNativePageCommandBase : AllarenAppCommand
    {
        #region Protected

        protected IMenuContext MenuContext => (DesktopWindow?.Content as NativeViewContainer)?.MenuContext;
        #endregion
    }
}
