/*
 * A TabPane adapter that exposes DevExpress tab pages as ITabbedControl and ITabbedPage. The
 * nested Page colours its header button. PageLayout, its visual controller, reads visibility from
 * PageVisible, and treats content as visible only when the page is the owner's active page. Page
 * selection is bracketed. OnSelectedPageChanging sets IsActivePageChanging and suspends layout.
 * OnSelectedPageChanged brings the new page forward, notifies both pages' controllers, resumes
 * layout, clears the flag and raises ActivePageChanged. Adding, removing or hiding a page calls
 * RefreshActivePage, which moves the selection to the first visible page when the current one is
 * hidden or missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors.ButtonPanel;
using FenraNix.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using INavigationPageBase = DevExpress.XtraBars.Navigation.INavigationPageBase;

namespace FenraNix.UI.DevForms.Controls.Panels
{
	internal class DvNavTabbedControl : TabPane, ITabbedControl
	{
		/// <summary>
		/// Its VisualController is a PageLayout, so visibility set through the interface maps to
		/// PageVisible.
		/// </summary>
		[DebuggerDisplay("{Caption}")]
		private class Page : TabNavigationPage, ITabbedPage
		{
			private UIColor _dataStateColor;

			public Page()
			{
				DevFormsStyleController.Register(this);
				this.VisualController = new PageLayout(this);
			}


			public IControlVisualController VisualController { get; }

			public UIColor DataStateColor
			{
				get => this._dataStateColor;
				set
				{
					if (this._dataStateColor != value)
					{
						this._dataStateColor = value;

						var foreColor = WinFormsTypesConverter.ToColor(value);

						// The header button is found by its Tag pointing back at this page. If no
						// such button exists yet, the colour is only stored.
						var appearance = (this.Owner as DevExpress.XtraBars.Navigation.INavigationPane)
							?.ButtonsPanel.Buttons.OfType<NavigationButton>()
							.FirstOrDefault(x => ReferenceEquals(x.Tag, this))
							?.Appearance;

						if (appearance != null)
						{
							// An empty colour turns the override off, so the skin's own fore
							// colour is used again.
							appearance.Options.UseForeColor = !foreColor.IsEmpty;
							appearance.ForeColor = foreColor;
						}
					}
				}
			}


			object IContentControl.Content { get => this.Controls.GetContentFormControlCollection(); set => this.Controls.SetContentFormControlCollection(value); }
			/// <summary>
			/// Pages carry no icon: reads return null and writes are ignored.
			/// </summary>
			object IControlWithIcon.Icon { get => null; set { } }


			protected override void SetVisibleCore(bool value)
			{
				// A hide request is dropped for a page that is created, marked PageVisible and
				// still in this control's Pages. Such a page is hidden only through PageVisible,
				// for example via PageLayout.IsVisible.
				if (!value && this.IsHandleCreated && this.PageVisible)
				{
					if (this.Parent is DvNavTabbedControl { Pages: { } pages } && pages.Contains(this))
						return;
				}

				base.SetVisibleCore(value);
			}


			string IControlWithCaption.Caption { get => this.Caption; set => this.Caption = value; }


			void IControlWithLayoutSuspend.SuspendLayout()
			{
				this.SuspendLayout();
			}
			void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
			{
				this.ResumeLayout(performLayout);
			}
		}
		private class PageLayout : WinFormsControlInfo
		{
			/// <summary>
			/// Setting visibility changes PageVisible and then reselects, so hiding the active page
			/// moves the selection to the first visible page.
			/// </summary>
			public override bool IsVisible { get => ((Page)this.Control).PageVisible; set { ((Page)this.Control).PageVisible = value; (((Page)this.Control).Parent as DvNavTabbedControl)?.RefreshActivePage(); } }
			public override bool IsContentVisible
			{
				get
				{
					var owner = (ITabbedControl)((Page)this.Control).Owner;
					// Content counts as visible only when the page has an owner, the owner is
					// visible, and this page is its active page.
					return owner != null && owner.VisualController.IsVisible && owner.ActivePage == this.Control;
				}
			}


			public PageLayout(Page control) : base(control)
			{
			}


			/// <summary>
			/// Selection changes IsContentVisible without touching PageVisible, so the owner raises
			/// the visibility event through this method.
			/// </summary>
			internal void RaiseVisibleChanged()
			{
				this.OnVisibleChanged();
			}
		}


		// Ctor

		public DvNavTabbedControl()
		{
			DevFormsStyleController.Register(this);
			this.VisualController = new WinFormsControlInfo(this);
		}


		// Properties

		public IControlVisualController VisualController { get; }


		// Methods

		public ITabbedPage CreatePage()
		{
			// Pages start with no background padding.
			return new Page { BackgroundPadding = Padding.Empty };
		}
		protected override void OnSelectedPageChanging(INavigationPageBase oldPage, INavigationPageBase newPage)
		{
			this.IsActivePageChanging = true;
			// Layout stays suspended until OnSelectedPageChanged resumes it, so the two must run
			// as a pair.
			this.SuspendLayout();

			base.OnSelectedPageChanging(oldPage, newPage);
		}
		protected override void OnSelectedPageChanged(INavigationPageBase oldPage, INavigationPageBase newPage)
		{
			base.OnSelectedPageChanged(oldPage, newPage);

			// Puts the new page on top of its siblings in z-order.
			if (newPage is Control c)
				c.BringToFront();

			((PageLayout)((Page)oldPage)?.VisualController)?.RaiseVisibleChanged();
			((PageLayout)((Page)newPage)?.VisualController)?.RaiseVisibleChanged();

			this.ResumeLayout();
			this.IsActivePageChanging = false;

			this.ActivePageChanged?.Invoke(this, EventArgs.Empty);
		}
		protected override void OnPageAdded(NavigationPageBase navigationPage)
		{
			base.OnPageAdded(navigationPage);
			this.RefreshActivePage();
		}
		protected override void OnPageRemoved(NavigationPageBase navigationPage)
		{
			base.OnPageRemoved(navigationPage);
			this.RefreshActivePage();
		}
		private void RefreshActivePage()
		{
			if (IsDisposed)
				return;

			// With pages A and B hidden, C visible and no selection, C is selected. If no page is
			// visible, SelectedPage becomes null.
			if (this.SelectedPage?.PageVisible != true)
				this.SelectedPage = this.Pages.FirstOrDefault(x => x.PageVisible);
		}
		protected override void OnLayout(LayoutEventArgs e)
		{
			var clientBounds = this.ViewInfo.ClientBounds;
			var skinBounds = this.Size;

			// When the client area reaches the control's bottom edge, the base layout is used;
			// otherwise visible pages are sized here.
			if (clientBounds.Y + clientBounds.Height == skinBounds.Height)
			{
				base.OnLayout(e);
				return;
			}

			foreach (var p in this.Pages)
				if (p.Visible && p.Bounds != clientBounds)
					p.SetBounds(clientBounds.X, clientBounds.Y, skinBounds.Width - clientBounds.X * 2, skinBounds.Height - clientBounds.Y - clientBounds.X);
		}


		// ITabbedControl

		IList<ITabbedPage> ITabbedControl.Pages => this._pages ?? (this._pages = this.Pages.ToCastListFormCollection<Page, ITabbedPage>());
		/// <summary>
		/// A cast view over Pages, created on first access and reused after that.
		/// </summary>
		private IList<ITabbedPage> _pages;

		/// <summary>
		/// With no selection, the first visible page is reported. A non-null value being set must
		/// be a Page, or the cast throws.
		/// </summary>
		ITabbedPage ITabbedControl.ActivePage { get => (ITabbedPage)this.SelectedPage ?? (ITabbedPage)this.Pages.FirstOrDefault(x => x.PageVisible); set => this.SelectedPage = (Page)value; }
		/// <summary>
		/// True from OnSelectedPageChanging until just before ActivePageChanged fires.
		/// </summary>
		public bool IsActivePageChanging { get; private set; }


		// Events

		public event EventHandler ActivePageChanged;
	}
}
