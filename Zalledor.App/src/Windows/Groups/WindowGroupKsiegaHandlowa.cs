/*
 * Exports the Ksiega handlowa window group with its localized caption, the Book icon and an Order
 * value of 17.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupKsiegaHandlowa : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.KsiegaHandlowa;
		public string Caption => Names.WindowGroupKsiegaHandlowa_Caption_Ksiega_handlowa;
		public object Image => AllarenIcons.Book;
		public float Order => 17;
	}
}
