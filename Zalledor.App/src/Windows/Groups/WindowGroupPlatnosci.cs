/*
 * Exports the Platnosci window group, captioned with the Payments resource string, with the Coins
 * icon and Order 3.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupPlatnosci : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Platnosci;
		public string Caption => Names.Payments;
		public object Image => AllarenIcons.Coins;
		public float Order => 3;
	}
}
