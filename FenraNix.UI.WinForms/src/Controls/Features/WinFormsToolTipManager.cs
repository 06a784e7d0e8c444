using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Features;

namespace FenraNix.UI.WinForms.Controls.Features
{
    /// <summary>
    /// Shows the tooltips of the controls of a view through one WinForms ToolTip, also while its
    /// window is not the active one (Mono takes a window without a window manager for inactive).
    /// </summary>
    public class WinFormsToolTipManager : IToolTipManager
    {
        private readonly ToolTip _toolTip = new ToolTip { ShowAlways = true };

        public void SetToolTip(object control, string text)
        {
            var c = control as Control ?? (control as IControl)?.VisualController.Control as Control;
            if (c != null)
                _toolTip.SetToolTip(c, text);
            // The box a control wraps (an editor's text box, which covers it) shows it too.
            if ((control as IWrappedControl)?.Content is Control inner)
                _toolTip.SetToolTip(inner, text);
        }
    }
}
