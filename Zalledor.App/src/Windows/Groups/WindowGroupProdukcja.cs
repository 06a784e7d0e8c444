/*
 * Exports the Produkcja window group, captioned with the Production resource string, using the
 * Factory icon and Order 5.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupProdukcja : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Produkcja;
		public string Caption => Names.Production;
		public object Image => AllarenIcons.Factory;
		public float Order => 5;
	}
}
