/*
 * Internal stack layout that inherits StackLayoutControl unchanged and adds no members.
 */
using FenraNix.UI.WinForms.Controls.Layouts;

namespace FenraNix.UI.DevForms.Controls.Layouts
{
    internal class DvStackLayoutControl : StackLayoutControl
    {
    }
}
