/*
 * Internal grid layout that inherits GridLayoutControl unchanged and adds no members.
 */
using FenraNix.UI.WinForms.Controls.Layouts;

namespace FenraNix.UI.DevForms.Controls.Layouts
{
    internal class DvGridLayoutControl : GridLayoutControl
    {
    }
}
