/*
 * Exports the ReklamacjeKj group with a fractional Order of 13.5, which falls between Spedycja's
 * 11 and Swiadectwa's 14.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Groups
{
	[AllarenAppWindowGroupExport]
	class WindowGroupReklamacjeKj : IAppWindowGroup
	{
		public Guid Id => AllarenAppWindowGroupIds.ReklamacjeKj;
		public string Caption => Names.ComplaintsAndQC;
		public object Image => AllarenIcons.ComplaintClient;
		public float Order => 13.5f;
	}
}
