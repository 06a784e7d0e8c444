using System.Windows.Forms;
using Zalledor.Security;

namespace Zalledor.UI.Forms
{
    /// <summary>
    /// Base of the program's own WinForms pages; a page with a read permission is shown only to
    /// users who have it.
    /// </summary>
    public class ZalledorPage : UserControl
    {
        public PermissionRule ReadPermission { get; protected set; }
    }
}
