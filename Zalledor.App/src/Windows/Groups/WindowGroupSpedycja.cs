/*
 * Exports the Spedycja window group, captioned with the Spedition resource string, using the Truck
 * icon and Order 11.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupSpedycja : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Spedycja;
		public string Caption => Names.Spedition;
		public object Image => AllarenIcons.Truck;
		public float Order => 11;
	}
}
