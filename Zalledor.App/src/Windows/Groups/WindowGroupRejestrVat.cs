/*
 * Exports the Rejestr VAT window group with its localized caption, the Stamp icon and an Order
 * value of 18.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupRejestrVat : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.RejestrVat;
		public string Caption => Names.WindowGroupRejestrVat_Caption_Rejestr_VAT;
		public object Image => AllarenIcons.Stamp;
		public float Order => 18;
	}
}
