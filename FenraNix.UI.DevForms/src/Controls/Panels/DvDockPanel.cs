/*
 * Wraps a DevExpress DockPanel as an IDockPanelLegacy, passing caption, dock style and the Allow*
 * options straight through to the wrapped panel's Text, Dock and Options. Closing depends on three
 * pieces of state. Close sets _closed and closes the panel once. OnClosing, hooked only by the
 * public constructor, hands a user close to CloseButtonClicked and cancels it unless a handler
 * called Close. The panel's Disposed event raises Closed at most once through RaiseClosed. Loaded
 * is raised on the first LoadContent call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using FenraNix.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
// ReSharper disable TooManyArguments

namespace FenraNix.UI.DevForms.Controls.Panels
{
	internal class DvDockPanel : ControlContainer, IDockPanelLegacy
	{
		// Fields

		private readonly WinFormsControlInfo _controlInfo;
		/// <summary>
		/// Created on the first read of CustomHeaderButtons and reused after that, so every caller
		/// gets the same proxy list.
		/// </summary>
		private IList<ICustomHeaderButton> _customHeaderButtons;
        /// <summary>
        /// Set by Close before the panel is closed, so OnClosing lets that close through and a
        /// second Close does nothing.
        /// </summary>
        private bool _closed;


		// Ctor

		internal DvDockPanel(DockPanel dockPanel)
		{
			this._controlInfo = new WinFormsControlInfo(this);

            this.DockPanel = dockPanel;
			this.DockManager = dockPanel.DockManager;
			// This constructor leaves Id null and does not hook ClosingPanel, so this instance
			// does not route close clicks to CloseButtonClicked.
			this.DockPanel.Disposed += (s, e) => this.RaiseClosed();
		}
		public DvDockPanel(string id, DockPanel dockPanel, DockManager dockManager)
		{
			this._controlInfo = new WinFormsControlInfo(this);

			this.Id = id;
			this.DockPanel = dockPanel;
			this.DockManager = dockManager;

			// Lets a user close be intercepted; see OnClosing.
			this.DockPanel.ClosingPanel += this.OnClosing;
			this.DockPanel.Disposed += (s, e) => this.RaiseClosed();
		}


		// Properties

		internal DockPanel DockPanel { get; }
		internal DockManager DockManager { get; }

		public string Id { get; }
		public bool IsLoaded { get; private set; }
		public bool IsClosed { get; private set; }

		public string Caption { get => this.DockPanel.Text; set => this.DockPanel.Text = value; }
		public object Content { get => this.Controls.GetContentFormControlCollection(); set => this.Controls.SetContentFormControlCollection(value); }

		public bool AllowClose { get => this.DockPanel.Options.ShowCloseButton; set => this.DockPanel.Options.ShowCloseButton = value; }
		public bool AllowFloating { get => this.DockPanel.Options.AllowFloating; set => this.DockPanel.Options.AllowFloating = value; }
		public bool AllowDockAsTabbedDocument { get => this.DockPanel.Options.AllowDockAsTabbedDocument; set => this.DockPanel.Options.AllowDockAsTabbedDocument = value; }
		public bool AllowDockFill { get => this.DockPanel.Options.AllowDockFill; set => this.DockPanel.Options.AllowDockFill = value; }
		public bool AllowDockLeft { get => this.DockPanel.Options.AllowDockLeft; set => this.DockPanel.Options.AllowDockLeft = value; }
		public bool AllowDockRight { get => this.DockPanel.Options.AllowDockRight; set => this.DockPanel.Options.AllowDockRight = value; }
		public bool AllowDockTop { get => this.DockPanel.Options.AllowDockTop; set => this.DockPanel.Options.AllowDockTop = value; }
		public bool AllowDockBottom { get => this.DockPanel.Options.AllowDockBottom; set => this.DockPanel.Options.AllowDockBottom = value; }


		public IControlVisualController VisualController => this._controlInfo;

		/// <summary>
		/// The two enums are converted by numeric cast, so each value maps to the member of the
		/// other enum that has the same underlying number.
		/// </summary>
		public DockPanelStyle Dock { get => (DockPanelStyle)this.DockPanel.Dock; set => this.DockPanel.Dock = (DockingStyle)value; }

		public IList<ICustomHeaderButton> CustomHeaderButtons
		{
			get
			{
				if (this._customHeaderButtons == null)
				{
					// The three converters cast to ICustomHeaderButton, throw
					// NotSupportedException, and cast to DvCustomHeaderButton, in that order. An
					// item that goes through the last converter must therefore be a
					// DvCustomHeaderButton, or the cast fails.
					this._customHeaderButtons = this.DockPanel.CustomHeaderButtons.ToTransformProxyListFormCollection<DevExpress.XtraBars.Docking2010.IButton, ICustomHeaderButton>(
						x => (ICustomHeaderButton)x,
						x => throw new NotSupportedException(),
						x => (DvCustomHeaderButton)x);
				}
				return this._customHeaderButtons;
			}
		}


		// Methods

		public ICustomHeaderButton CreateCustomHeaderButton()
		{
			return new DvCustomHeaderButton();
		}
		public void Activate()
		{
			// A panel that is no longer attached to a DockManager cannot become active, so it is
			// closed instead.
			if (this.DockPanel.DockManager == null)
			{
				this.Close();
				return;
			}
			this.DockPanel.DockManager.ActivePanel = this.DockPanel;
		}
		public void Close()
		{
            if (this._closed)
				return;

            this._closed = true;
            this.DockPanel.Close();
		}
		private void OnClosing(object sender, DockPanelCancelEventArgs e)
		{
			var closeButtonClicked = this.CloseButtonClicked;
			// The close goes ahead unchanged when Close started it, when the panel is being
			// disposed, or when no handler is attached to CloseButtonClicked.
			if (this._closed || e.Panel.Disposing || closeButtonClicked == null)
				return;

			closeButtonClicked(this, EventArgs.Empty);
            // A handler that wants the panel gone calls Close, which sets _closed; otherwise the
            // close is cancelled and the panel stays open.
            e.Cancel = !this._closed;
        }
		internal object LoadContent()
		{
			// Loaded fires only on the first call; later calls just return this.
			if (!this.IsLoaded)
			{
				this.IsLoaded = true;
				this.Loaded?.Invoke(this, EventArgs.Empty);
			}
			return this;
		}
		internal void RaiseClosed()
		{
			// Closed fires at most once, even if RaiseClosed is called both directly and by the
			// Disposed handler.
			if (!this.IsClosed)
			{
				this.IsClosed = true;
				this.Closed?.Invoke(this, EventArgs.Empty);
			}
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


		// Events 

		public event EventHandler Loaded;
		public event EventHandler CloseButtonClicked;
		public event EventHandler Closed;
    }
}
