/*
 * Opens one search screen over commands, open windows and the provider's groups, and runs the
 * picked result once the screen closes. A static flag blocks a second screen while one is open,
 * and the search provider is held only through a weak reference.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zalledor.App.Commands;
using Zalledor.App.UI;
using Zalledor.Searching;
using Zalledor.UI;
using Zalledor.UI.Searching;
using FenraNix.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Searching
{
	internal static class AllarenSearchScreen
	{
		private static bool s_searchOpen;
		private static WeakReference<AllarenAppSearchProvider> s_searchProvider;

		public static void Show()
		{
			if (s_searchOpen)
				return;

			var groups = new List<ISearchGroup>();
			var executed = false;

			// Reuses the provider while something else keeps it alive; otherwise a new one is
			// made.
			if (s_searchProvider == null || !s_searchProvider.TryGetTarget(out var searchProvider))
				s_searchProvider = new WeakReference<AllarenAppSearchProvider>(searchProvider = new AllarenAppSearchProvider(null));
			groups.AddRange(searchProvider.GetSearchGroups());

			var mainWindow = (AllarenAppWindowVM)AllarenAppInfo.MainWindow;
			if (mainWindow != null)
			{
				var desktop = mainWindow.ActiveDesktop;
				if (desktop != null)
					groups.Insert(0, new AllarenAppWindowSearchingGroup(desktop.WindowsProvider));
				// Both inserts go to index 0, so commands come first and windows second, ahead of
				// the provider's groups.
				groups.Insert(0, new AllarenAppCommandSearchingGroup(mainWindow.CommandProvider));
			}

			var searchScreen = new DvSearchScreen(groups);
			searchScreen.Show();
			searchScreen.Shown += (s, e) => s_searchOpen = true;
			searchScreen.Disposed += (s, e) => s_searchOpen = false;
			searchScreen.Closed += (s, e) =>
			{
				s_searchOpen = false;
				if (executed)
					return;
				// Stops the selection from running twice if Closed is raised more than once.
				executed = true;

				var value = searchScreen.SelectedResult?.Value;
				if (value == null)
					return;

				try
				{
					UIAction action = value switch
					{
						Action actionMethod => new UIAction(actionMethod),
						Func<Task> methodAsync => new UIAction(methodAsync),
						UIAction actionValue => actionValue,
						_ => null
					};
					// Values that are not already actions become actions: a window identity opens
					// on the active desktop, a command info runs its command, and anything else
					// goes to the link resolver.
					action ??= value switch
					{
						AppWindowIdentity identity => new Action(() => mainWindow?.ActiveDesktop?.AddWindow(identity, true)),
						AllarenAppCommandInfo info => new Action(() => info.Command.Execute()),
						_ => DefaultLinkResolver.Instance.Resolve(value)
					};

					if (action != null)
						AllarenUIManager.Post(() => UIManager.ExecuteAsync(ownerWindow: null, action));
				}
				catch (Exception ex)
				{
					AllarenUIManager.ShowException(null, ex);
				}
			};
		}
	}
}
