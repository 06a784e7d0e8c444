/*
 * Exports the Swiadectwa window group with the Certificates caption and Order 14; it shares the
 * Certificate icon with Kpo.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupSwiadectwa : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Swiadectwa;
		public string Caption => Names.Certificates;
		public object Image => AllarenIcons.Certificate;
		public float Order => 14;
	}
}
