/*
 * Exports the Magazyn window group, captioned with the Warehouse resource string, using the Boxes
 * icon and Order 2.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupMagazyn : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Magazyn;
		public string Caption => Names.Warehouse;
		public object Image => AllarenIcons.Boxes;
		public float Order => 2;
	}
}
