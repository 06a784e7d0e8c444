/*
 * WinForms context menu that shows at an optional point or over a control, and reports its
 * preferred size.
 */
using FenraNix.UI.Controls.Menus;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.Menus
{
    public interface IWinFormsContextMenu : IContextMenu
    {
        void Show(Point? point);
        void Show(Control control, Point point);
        Size GetPreferredSize();
    }
}
