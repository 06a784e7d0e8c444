using System.Collections.Generic;
using System.Windows.Forms;
using FenraNix.UI;

namespace Zalledor.UI.Views.Native
{
    // Managed side of the old native views. The native core is not part of this build, so no
    // native view is ever created and its commands are reported as not available.

    /// <summary>
    /// Top container hosting a native view; its first child is the view's container.
    /// </summary>
    public class NativeViewTopContainer : Control
    {
    }

    /// <summary>
    /// Container of one native view with the commands the view offers.
    /// </summary>
    public class NativeViewContainer : Control
    {
        public NativeCommandInfoCollection CommandInfoCollection { get; set; }
        public object ViewContext { get; set; }
        public Zalledor.UI.Menu.IMenuContext MenuContext { get; set; }

        /// <summary>
        /// Tells the native view its page became active or inactive; there is no native view to tell.
        /// </summary>
        public void OnActiveStatusChanged(bool isActive)
        {
        }
    }

    /// <summary>
    /// Commands of a native view.
    /// </summary>
    public class NativeCommandInfoCollection : List<NativeCommandInfo>
    {
        /// <summary>
        /// Re-reads the command states from the native view; with no native view there is nothing to read.
        /// </summary>
        public void Refresh()
        {
        }
    }

    /// <summary>
    /// One command of a native view.
    /// </summary>
    public class NativeCommandInfo
    {
        public string Caption { get; set; }
        public string GroupName { get; set; }
        public string PageName { get; set; }
        public object Image { get; set; }
        public bool IsCheckedType { get; set; }
        public bool? IsChecked { get; set; }
        public IUICommandStatus Status { get; set; }

        public void Execute()
        {
            AllarenUIManager.ShowMessage(null, UIMessageType.Warning, "Native commands are not available in this version.");
        }
    }
}
