/*
 * Exports the KPO window group with its localized caption, the Certificate icon (also used by
 * Swiadectwa) and Order 15.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupKpo : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Kpo;
		public string Caption => Names.WindowGroupKpo_Caption_KPO;
		public object Image => AllarenIcons.Certificate;
		public float Order => 15;
	}
}
