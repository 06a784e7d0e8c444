using System.Drawing;
using System.Windows.Forms;

namespace Zalledor.UI.Forms
{
    /// <summary>
    /// Base of the program's own WinForms windows: they carry the program's icon.
    /// </summary>
    public class ZalledorForm : Form
    {
        public ZalledorForm()
        {
            if (AllarenUIManager.Platform?.DefaultIcon is Icon icon)
                Icon = icon;
        }
    }
}
