/*
 * Kind of tree designer button: Add or Remove.
 */
namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    public enum TreeDesignerButtonType
    {
        Add,
        Remove
    }
}
