/*
 * Declares the public GridTreeNode class, which has no members.
 */
using FenraNix.UI.Controls.Lists;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    public class GridTreeNode
    {
    }
}
