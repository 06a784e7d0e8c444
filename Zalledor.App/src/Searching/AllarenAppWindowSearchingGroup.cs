/*
 * Matches the active desktop's window identities against a search query and returns them as search
 * results. Each identity is labelled with its group caption and its custom or default caption,
 * filtered on that combined text, and sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Searching;
using FenraNix.UI;
using ELMEVEX.App.Windows;
using FenraNix.Utils;

namespace Zalledor.App.Searching
{
	internal class AllarenAppWindowSearchingGroup : ISearchGroup
	{
		private IAppWindowsProvider WindowsProvider { get; }
		public virtual string Title => "Windows";

		public AllarenAppWindowSearchingGroup(IAppWindowsProvider windowsProvider)
		{
			AllarenGuard.ArgumentNotNull(windowsProvider, nameof(windowsProvider));
			WindowsProvider = windowsProvider;
		}


		public IList<ISearchResult> Search(string query)
		{
			// Blank query yields null, matching the command group.
			if (string.IsNullOrWhiteSpace(query))
				return null;

			var predicate = FilterBuildHelper.CreateFilter(query.Trim(), true);
			var results = new List<ISearchResult>();
			// ToDictionary throws if two groups share an Id.
			var groups = WindowsProvider.GetGroups().ToDictionary(x => x.Id);

			foreach (var wi in WindowsProvider.GetIdentities())
			{
				// Windows whose group id is unknown still appear, just without a category.
				var group = groups.TryGetValueDefault(wi.Definition.GroupId);

				var categoryName = group?.Caption;
				// A custom caption wins when set, so a renamed window is found by its new name.
				var windowTitle = wi.CustomCaption ?? wi.Definition.Caption;
				var visibleText = !string.IsNullOrWhiteSpace(categoryName) ? categoryName + " - " + windowTitle : windowTitle;
				if (!predicate(visibleText))
					continue;

				// The image falls back to the group's image when the definition has none; Value
				// keeps the identity so the chosen window can be opened.
				results.Add(new SearchResult
				{
					Title = windowTitle,
					Description = categoryName,
					Image = wi.Definition.Image ?? group?.Image,
					Value = wi
				});
			}

			if (results.Count == 0)
				return null;

			// Results with a category come first, then ordered by category and title.
			return results
				.OrderBy(x => string.IsNullOrEmpty(x.Description))
				.ThenBy(x => x.Description)
				.ThenBy(x => x.Title)
				.ToList();
		}
	}
}
