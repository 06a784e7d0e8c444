/*
 * Builds a modeless module window for a window ID, using the registered definition's caption and
 * the custom app icon or the stock icon, then centres and shows it.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Zalledor.App.UI;
using Zalledor.App.Windows.ModuleWindows;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Windows
{
	[Export(typeof(AllarenAppWindowManager))]
	class AllarenAppWindowManagerInstance : AllarenAppWindowManager
	{
		#region CreateModuleWindow

		protected override ELMEVEX.App.Windows.IAppMainWindow CreateModuleWindow(Guid windowId)
		{
			var windowDefinition = GetModuleWindowsDefinition(windowId);
			if (windowDefinition == null)
				throw new ArgumentException(Resources.Names.AllarenAppWindowManagerInstance_CreateModuleWindow_Invalid_window_ID_);

			var window = new AllarenAppWindowVM(windowId)
			{
				Caption = windowDefinition.Definition.Caption,
				AppMenuIcon = (object)AllarenIconManager.GetCustomAppIcon() ?? AllarenIcons.Allaren
			};
			// Blocks on the preparation task so that the form and ribbon exist before they are
			// configured below.
			var handle = UIManager.PrepareWindowAsync(window, UIWindowOptions.Modeless).Result;

			window.Form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			// Only a DevExpress ribbon is changed, and then F10 no longer opens its menu.
			if (window.Ribbon is DevExpress.XtraBars.Ribbon.RibbonControl ribbon) ribbon.Manager.UseF10KeyForMenu = false;

			UIManager.ShowWindowAsync(handle);

			return window;
		}

		#endregion
	}
}
