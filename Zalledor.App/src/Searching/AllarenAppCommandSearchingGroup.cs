/*
 * Lists the app's commands that match a search query, each with its group path as the description.
 * Commands in hidden groups and unavailable commands are skipped, and the query filter is tested
 * on the category and caption together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.App.Commands;
using Zalledor.App.UI;
using Zalledor.Searching;
using FenraNix.UI;
using FenraNix.Utils;

namespace Zalledor.App.Searching
{
	internal class AllarenAppCommandSearchingGroup : ISearchGroup
	{
		private AllarenAppCommandProvider CommandProvider { get; }
		public virtual string Title => "Commands";

		public AllarenAppCommandSearchingGroup(AllarenAppCommandProvider commandProvider)
		{
			AllarenGuard.ArgumentNotNull(commandProvider, nameof(commandProvider));
			CommandProvider = commandProvider;
		}


		public IList<ISearchResult> Search(string query)
		{
			if (string.IsNullOrWhiteSpace(query))
				return null;

			var predicate = FilterBuildHelper.CreateFilter(query.Trim(), true);
			var results = new List<ISearchResult>();
			// A repeated group Id would make ToDictionary throw.
			var groups = CommandProvider.GetGroups().ToDictionary(x => x.Id);

			foreach (var cmdInfo in CommandProvider.GetCommands())
			{
				var cmd = cmdInfo.Command;
				// A null Status keeps the command; only an explicit unavailable status skips it.
				if (cmd.GroupId == AllarenAppCommandGroupIds.Status ||
				    cmd.GroupId == AllarenAppCommandGroupIds.NaglowekZakladek ||
				    cmd.Status?.IsAvailable == false)
					continue;

				// Follows ParentId upward from the command's own group; reversing the list puts
				// the outermost group first, so the path reads from the top down.
				var recursiveGroups = groups.TryGetValueDefault(cmd.GroupId).Recursive(x => groups.TryGetValueDefault(x.ParentId)).ToList();
				recursiveGroups.Reverse(); // From largest
				var categoryName = (recursiveGroups.FirstOrDefault()?.ParentId == AllarenAppCommandGroupIds.Menu ? "# Menu -> " : string.Empty)
				                   + string.Join(" -> ", recursiveGroups.Select(x => x.Caption));

				var commandName = cmd.Caption;
				// For example, "Save" in group "File" under Menu is tested as "# Menu -> File -
				// Save"; a command with no groups is tested by its caption alone.
				var visibleText = !string.IsNullOrWhiteSpace(categoryName) ? categoryName + " - " + commandName : commandName;
				if (!predicate(visibleText))
					continue;

				results.Add(new SearchResult
				{
					Title = commandName,
					Description = categoryName,
					Image = cmd.Image,
					Value = cmdInfo
				});
			}

			if (results.Count == 0)
				return null;

			// false sorts before true, so results outside the Menu come first, and those with a
			// category come before those without; ties are ordered by category, then caption.
			return results
				.OrderBy(x => (x.Description ?? string.Empty).StartsWith("# Menu -> "))
				.ThenBy(x => string.IsNullOrEmpty(x.Description))
				.ThenBy(x => x.Description)
				.ThenBy(x => x.Title)
				.ToList();
		}
	}
}
