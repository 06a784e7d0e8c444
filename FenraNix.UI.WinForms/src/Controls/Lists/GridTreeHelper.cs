/*
 * Declares the public GridTreeHelper class, which has no members.
 */
namespace FenraNix.UI.WinForms.Controls.Lists
{
    public class GridTreeHelper
    {
    }
}
