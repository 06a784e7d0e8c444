/*
 * Command controller for scheme-based report pages. It declares a bar group holding a Functions
 * group, plus two commands that both call Refresh on the DesignViewModel.
 */
using Zalledor.ResourcesClasses;
using Zalledor.UI;
using Zalledor.UI.Attributes;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Design;

namespace Zalledor.App.Windows.Documents
{
	class SchemeReportPageController
	{
		[UIGroup, UIOrder(1000), UICommandSection(UICommandSection.Bar)]
		public string PageGroup => Names.Fold;

		[UIGroup("PageGroup", true), UICommandSection(UICommandSection.Bar)]
		public string FunctionsGroup => Names.Functions;

		[UIGroup(nameof(FunctionsGroup)), UICommand(UIKey.F5), AllarenUIIcon(nameof(AllarenIcons.Refresh))]
		public void Refresh(DesignViewModel model)
		{
			model.Refresh();
		}

		/// <summary>
		/// Performs the same refresh, bound to Ctrl+R with section None and no group, so the F5
		/// command and this shortcut act alike.
		/// </summary>
		[UICommand(UICommandSection.None, UIKey.Control | UIKey.R)]
		public void Refresh2(DesignViewModel model)
		{
			model.Refresh();
		}
	}
}
