/*
 * Exports the Srodki trwale window group with its localized caption, the House icon and an Order
 * value of 19.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupSrodkiTrwale : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.SrodkiTrwale;
		public string Caption => Names.WindowGroupSrodkiTrwale_Caption_Srodki_trwale;
		public object Image => AllarenIcons.House;
		public float Order => 19;
	}
}
