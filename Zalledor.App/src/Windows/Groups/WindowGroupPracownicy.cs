/*
 * Exports the Pracownicy window group with the Employees caption and User icon; Order 20 is the
 * highest value shown.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupPracownicy : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.Pracownicy;
		public string Caption => Names.Employees;
		public object Image => AllarenIcons.User;
		public float Order => 20;
	}
}
