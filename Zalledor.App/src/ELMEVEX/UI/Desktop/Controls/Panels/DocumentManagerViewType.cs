/*
 * Ways a document manager can lay out its windows, with explicitly fixed numbers.
 */
namespace ELMEVEX.UI.Desktop.Controls.Panels
{
    public enum DocumentManagerViewType
    {
        Tabbed = 0,
        Mdi = 1,
        Widget = 2,
        WindowsUI = 3
    }
}
