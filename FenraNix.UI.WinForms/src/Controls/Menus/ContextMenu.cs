/*
 * A WinForms context menu strip that acts as the platform menu. It shows at an optional point and
 * takes menu buttons as ToolStripMenuItem entries. It also adds mouse-wheel scrolling by invoking
 * the strip's non-public scroll method through reflection.
 */
using FenraNix.UI.Drawing;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Menus
{
	public class ContextMenu : ContextMenuStrip, IWinFormsContextMenu
    {
	    public ContextMenu()
	    {
		    RightToLeft = RightToLeft.No;
		    MaximumSize = new Size(400, 800);
		    RenderMode = ToolStripRenderMode.System;
		}

        /// <summary>
        /// A null point falls back to the parameterless Show.
        /// </summary>
        public void Show(Point? point)
        {
            if (point == null)
                Show();
            else
                base.Show(point.Value);
        }
        void IWinFormsContextMenu.Show(Control control, Point point)
        {
	        Show(control, point, ToolStripDropDownDirection.BelowRight);
        }

        public void Add(IContextMenuButton item)
        {
	        Items.Add((ToolStripMenuItem)item);
        }

        public Size GetPreferredSize()
	    {
		    return GetPreferredSize(Size.Empty);
	    }

        // Fix WinForms - mouse wheel in ContextMenuStrip
        protected override void OnMouseWheel(MouseEventArgs e)
        {
	        base.OnMouseWheel(e);

	        // When no method named ScrollInternal taking one bool is found, only the base wheel
	        // handling runs.
	        var scrollInternal = TypeUtils.GetMethod(this, "ScrollInternal", true, null, new[] { typeof(bool) });
			if (scrollInternal == null)
				return;

			// A positive wheel delta scrolls up, and any other value scrolls down.
			var up = e.Delta > 0;
	        if (!up)
	        {
				// Scrolling down goes ahead only while the DownScrollButton property yields an
				// enabled ToolStripItem; a null or disabled value stops here.
				var downScrollButton = TypeUtils.GetPropertyValue(this, "DownScrollButton", true) as ToolStripItem;
		        if (downScrollButton?.Enabled != true)
			        return;
			}

	        scrollInternal.Invoke(this, new object[] { up });
        }
    }
}
