/*
 * Presents one page of a workspace desktop. It creates the page's content on first use, restores
 * saved state into it, and saves that state back and raises Closed when the page closes. Closing
 * goes first to the UI manager; only if that declines is the page removed from its desktop's list.
 * The type descriptor exposes the content as the only property, so the page renders just its
 * content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Zalledor.UI;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using ELMEVEX.App.Windows;
using ELMEVEX.IO;

namespace Zalledor.App.UI
{
	[UIFeatureController(typeof(AllarenAppWorkspaceWindowController))]
	internal class AllarenAppWorkspaceWindowVM : AllarenAppWindowElementVM, AppDesktopWindow, ICustomTypeDescriptorProvider
	{
		public event EventHandler Closed;

		public AllarenAppWorkspaceVM Desktop { get; }
		AppDesktop AppDesktopWindow.Desktop => Desktop;
		public Guid Id => Identity.Id;
		public AppWindowIdentity Identity { get; }
		public bool IsClosed { get; private set; }
		/// <summary>
		/// True for Toolbox and FloatingToolbox windows.
		/// </summary>
		public bool IsPanel => Identity.Definition.WindowType.In(AppWindowType.Toolbox, AppWindowType.FloatingToolbox);

		/// <summary>
		/// A change (the tab renamed) is told, so that the window's tab shows it.
		/// </summary>
		public string Caption
		{
			get => _caption;
			set => SetValue(ref _caption, value);
		}
		/// <summary>
		/// Created once, on first read; reading it, including from GetTypeDescriptor, is what
		/// builds the content.
		/// </summary>
		public object Content => _content ?? (_content = LoadContent());
		public IStateStore StateStore => _stateStore ?? (_stateStore = Desktop?.MainWindow.WindowStateStoreProvider.GetWindowStore(Identity));
		private IStateStore _stateStore;
		private object _content;
		private string _caption;

		internal AllarenAppWorkspaceWindowVM(AllarenAppWorkspaceVM desktop, AppWindowIdentity identity)
		{
			Desktop = desktop ?? throw new ArgumentNullException(nameof(desktop));
			Identity = identity ?? throw new ArgumentNullException(nameof(identity));
			// A caption set on the identity takes precedence over the definition's default.
			Caption = Identity.CustomCaption ?? Identity.Definition.Caption;
		}

		public void Activate() => Desktop.ActiveWindow = this;
		/// <summary>
		/// A window of a desktop is a page of it, not a window of the UI manager: it closes by
		/// leaving its desktop's windows.
		/// </summary>
		public void Close()
		{
			// The close steps run only when the removal succeeds, so a page that is not in the
			// list fires nothing.
			if (!AllarenUIManager.CloseWindow(this) && Desktop.Windows.Remove(this))
				OnWindowClosed();
		}

		private object LoadContent()
		{
			var content = Identity.Definition.CreateContent(this);
			if (content is IAppWindowWithState stateContent)
				RestoreWindowState(stateContent);

			// Custom layout
			if (content is Control control)
				control.Dock = DockStyle.Fill;

			return content;
		}
		private void RestoreWindowState(IAppWindowWithState stateContent)
		{
			// Read and write failures are ignored, so a bad stored state never stops the page from
			// opening or closing.
			try
			{
				StateStore.Read(stateContent.RestoreState);
			}
			catch { }
		}

		/// <summary>
		/// The error-level Obsolete mark stops C# code from compiling calls to it.
		/// </summary>
		[Obsolete("Internal use only. Called by FenraNix.UI.", true)]
		public void OnClosed() => OnWindowClosed();

		/// <summary>
		/// Checks the field rather than Content, so closing a page whose content was never shown
		/// does not create it just to save its state.
		/// </summary>
		private void OnWindowClosed()
		{
			// Save state
			if (_content is IAppWindowWithState stateContent)
				SaveWindowState(stateContent);

			IsClosed = true;
			Closed?.Invoke(this, EventArgs.Empty);
		}

		private void SaveWindowState(IAppWindowWithState stateContent)
		{
			try
			{
				StateStore.Write(stateContent.SaveState);
			}
			catch { }
		}

		public override string ToString() => Caption;



		ITypeDescriptor ICustomTypeDescriptorProvider.GetTypeDescriptor()
		{
			var descriptor = new TypeDescriptorBuilder(GetType(), exportAttributes: false, exportProperties: false);

			// Content
			if (Content is { } content)
			{
				var attrs = new List<Attribute>
				{
					new UILayoutAttribute(109) {RowSizeMode = SizeMode.Absolute100},
					new UILabelAttribute {Show = false}
				};
				if (content is Control)
					attrs.Add(new UIControlAttribute());
				else
					attrs.Add(new UIViewAttribute());
				DelegatePropertyDescriptor propertyDescriptor = DelegatePropertyDescriptor
					.Create<AllarenAppWorkspaceWindowVM>(nameof(Content), content.GetType(),
						x => x.Content, null, attrs);
				descriptor.Properties.Add(propertyDescriptor);
			}

			return descriptor.Create();
		}
	}
}
