using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors.Controls;
using FenraNix.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.DevForms.Controls.Panels
{
	/// <summary>
	/// Group box whose context menu items are shown as header buttons, with extra items behind a
	/// "more" button.
	/// </summary>
	internal class DvGroupPanelControl : DevExpress.XtraEditors.GroupControl, IGroupPanelControl, IControlWithCaption
	{
		private readonly ContextMenuController _synchManager;


		// Ctor

		public DvGroupPanelControl()
		{
			DevFormsStyleController.Register(this);
			this.VisualController = new WinFormsControlInfo(this);

			this.CustomButtonClick += this.OnCustomButtonClick;

			this._synchManager = new ContextMenuController { RefreshAction = this.RefreshMenu };
		}


        private void RefreshMenu()
        {
			var synchManager = this._synchManager;
			// The argument is passed as is; when Refresh returns false the existing buttons are
			// kept.
			if (!synchManager.Refresh(3))
				return;

			this.CustomHeaderButtonsLocation = GroupElementLocation.AfterText;
			// Buttons are rebuilt from scratch each refresh, so buttons added elsewhere are lost.
			this.CustomHeaderButtons.Clear();

			foreach (var topItem in synchManager.TopItems)
			{
				var button = new DvCustomHeaderButton();
				synchManager.SynchButton(topItem, button);
				this.CustomHeaderButtons.Add(button);
			}
			if (synchManager.MoreItems.Count > 0)
			{
				var button = new DvCustomHeaderButton { Icon = UIPlatformIcons.More };
				button.RegisterShowContextMenu(synchManager.MoreItems);
				this.CustomHeaderButtons.Add(button);
			}
		}
		private void OnCustomButtonClick(object sender, BaseButtonEventArgs e)
		{
			// Only buttons created here carry a click handler; other button types are ignored.
			if (e.Button is DvCustomHeaderButton button)
				button.RaiseClick();
		}


		// Properties

		public IControlVisualController VisualController { get; }
		public IContextMenuController ContextMenuController => this._synchManager;
		public ISectionController SectionController { get; set; }

		public string Caption { get => this.Text; set => this.Text = value; }
		public object Content { get => this.Controls.GetContentFormControlCollection(); set => this.Controls.SetContentFormControlCollection(value); }

		public bool ShowBorder { get => this.BorderStyle != BorderStyles.NoBorder; set { if (this.ShowBorder != value) this.BorderStyle = value ? BorderStyles.Default : BorderStyles.NoBorder; } }


		// Methods

		public override Size GetPreferredSize(Size proposedSize)
		{
			// Special case for one top-docked child in a top-docked group asked with a height of
			// 1: height is taken from the child's preferred height plus the group's borders,
			// caption and padding.
			if (this.Controls.Count == 1 &&
			    this.Controls[0].Dock == DockStyle.Top &&
			    proposedSize.Height == 1 &&
			    this.Dock == DockStyle.Top)
			{
				var sizeFromClientSize = this.SizeFromClientSize(Size.Empty) + this.Padding.Size;

				// The child gets the width left after the group's own chrome.
				var textboxPreferred = this.Controls[0].GetPreferredSize(new Size(proposedSize.Width - sizeFromClientSize.Width, 1));
				return new Size(proposedSize.Width, textboxPreferred.Height + sizeFromClientSize.Height);
			}

			return base.GetPreferredSize(proposedSize);
		}


		/// <summary>
		/// The content lies below the caption, as wide as the group: a control put in it with no
		/// docking of its own is docked to the top, and the group is as high as the caption and it.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control.Dock != DockStyle.None)
				return;

			var content = e.Control;
			content.Dock = DockStyle.Top;
			void Fit(object sender, System.EventArgs args)
			{
				if (this.Controls.Contains(content))
					this.Height = this.DisplayRectangle.Top + content.Height + this.ClientSize.Height - this.DisplayRectangle.Bottom;
			}
			content.SizeChanged += Fit;
			// Also when the group is resized to another height (laid out by a parent that read its
			// height before its content was laid out, as when a list's details show another item).
			this.SizeChanged += Fit;
			Fit(null, null);
		}


		// IControlWithLayoutSuspend

		void IControlWithLayoutSuspend.SuspendLayout()
		{
			this.SuspendLayout();
		}
		void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
		{
			this.ResumeLayout(performLayout);
		}
	}
}
