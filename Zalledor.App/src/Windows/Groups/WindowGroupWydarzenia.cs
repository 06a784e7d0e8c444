/*
 * Exports the Wydarzenia window group, captioned with the Events resource string, using the
 * Favorites icon and Order 9.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupWydarzenia : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Wydarzenia;
		public string Caption => Names.Events;
		public object Image => AllarenIcons.Favorites;
		public float Order => 9;
	}
}
