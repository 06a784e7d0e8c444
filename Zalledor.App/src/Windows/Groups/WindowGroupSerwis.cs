/*
 * Exports the Serwis window group, captioned with the Service resource string, using the Tool1
 * icon and Order 7.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupSerwis : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Serwis;
		public string Caption => Names.Service;
		public object Image => AllarenIcons.Tool1;
		public float Order => 7;
	}
}
