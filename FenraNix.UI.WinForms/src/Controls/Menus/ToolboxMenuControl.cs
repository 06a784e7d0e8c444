/*
 * A right-to-left strip of 21-pixel icon buttons, rebuilt whenever its context menu controller
 * invokes the refresh action. Each rebuild asks the controller for at most MaximumItems top items
 * and disposes the old buttons. It then adds an overflow button that carries the remaining items
 * as a context menu, followed by one button per top item, synced and given a tooltip through
 * SectionController.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms.Controls.Common;
using FenraNix.UI.WinForms.Controls.Layouts;
using FenraNix.UI.WinForms.Utils;

namespace FenraNix.UI.WinForms.Controls.Menus
{
	internal class ToolboxMenuControl : HorizontalStackLayoutControl, IToolboxMenuControl
	{
		private readonly ContextMenuController _contextMenuController;

		public IContextMenuController ContextMenuController => _contextMenuController;
		public int MaximumItems { get; set; } = 2;
		public ISectionController SectionController { get; set; }

		internal bool DrawBottomLine { get; set; }

	    public ToolboxMenuControl()
	    {
			Margin = new Padding(5, 0, 0, 0);
			AutoSize = true;
			MinimumSize = new Size(0, 21);
			RightToLeft = RightToLeft.Yes;

			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// Rebuilds happen when the controller invokes this action.
			_contextMenuController = new ContextMenuController { RefreshAction = RefreshMenu };
		}

        void IControlWithLayoutSuspend.SuspendLayout()
        {
			// Fix: Do not suspend
        }
        void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
        {
			// Fix: Do not suspend
        }

        private void RefreshMenu()
        {
	        var controller = _contextMenuController;
	        // A false result from Refresh leaves the existing buttons untouched.
	        if (!controller.Refresh(MaximumItems, null, true, true, true))
		        return;
	        
			SuspendLayout();

			var isCreated = IsHandleCreated;
			if(isCreated)
				Win32Native.Suspend(this);

			// Visible buttons are counted before and after the rebuild to decide whether the
			// parent must lay out again.
			var visibleCount0 = Controls.Count > 0 ? Controls.Cast<Control>().Count(x => x.Visible) : 0;
	        try
	        {
		        Controls.ClearAndDispose();

				if (controller.MoreItems.Count > 0)
		        {
			        var moreButton = CreateButton();
			        moreButton.Icon = UIPlatformIcons.More;
			        moreButton.RegisterShowContextMenu(controller.MoreItems);
			        Controls.Add(moreButton);
		        }

			    // Top items are added in reverse, after the overflow button, so the control
			    // collection holds them last to first; SectionController must be set by now or
			    // this throws.
			    for (var i = controller.TopItems.Count - 1; i >= 0; i--)
				{
					var item = controller.TopItems[i];

					var button = CreateButton();
					controller.SynchButton(item, button);
					SectionController.RegisterToolTip(button);

					Controls.Add(button);
				}
		    }
	        finally
	        {
		        ResumeLayout(false);

		        var visibleCount1 = Controls.Count > 0 ? Controls.Cast<Control>().Count(x => x.Visible) : 0;
		        if (isCreated)
		        {
			        // A change in the number of visible buttons can change this auto-sized
			        // control's width, so the parent lays out; otherwise only this control does.
			        if (Parent != null && visibleCount1 != visibleCount0)
				        Parent.PerformLayout();
			        else
				        PerformLayout();
		        }

		        // Win32Native suspension is undone only when a handle existed at the start,
		        // matching the Suspend call above.
		        if (isCreated)
			        Win32Native.Resume(this, true);
			}
        }

        private static ButtonControl CreateButton()
        {
			return new ButtonControl
			{
				IconOnly = true,
				Size = new Size(21, 21),
				Margin = new Padding(1, 0, 0, 0)
			};
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var buttonPen = new Pen(Color.Silver))
            {
	            var rect = new Rectangle(0, 0, Width - 1, Height - 1);

                if (DrawBottomLine)
                    e.Graphics.DrawLine(buttonPen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
            }
        }
    }
}
