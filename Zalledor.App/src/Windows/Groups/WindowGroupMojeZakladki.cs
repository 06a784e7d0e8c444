/*
 * Exports MojeZakladki, the group both report definitions use; its Order of -1 is the lowest among
 * the groups shown.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Core.Resources;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupMojeZakladki : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.MojeZakladki;
		public string Caption => Names.WindowGroupMojeZakladki_Caption_Moje_zakladki;
		public object Image => AllarenIcons.Star;
		public float Order => -1;
	}
}
