/*
 * Exports the Wynajem window group, captioned with the Rent resource string, using the Tool2 icon
 * and Order 8.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupWynajem : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Wynajem;
		public string Caption => Names.Rent;
		public object Image => AllarenIcons.Tool2;
		public float Order => 8;
	}
}
