/*
 * Holds the report layout of a view, edited through ReportViewLayoutController; GetView returns
 * the owning view, or null when the parent is missing or another type.
 */
using System.ComponentModel;
using FenraNix.Reports.Data;
using FenraNix.Reports.UI.Controllers;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.Models
{
	[UIController(typeof(ReportViewLayoutController))]
	public class ReportViewLayoutModel : InfoModel
	{
		private ReportLayout _layout;
		[Browsable(false)]
		public ReportLayout Layout
		{
			get => _layout;
			set => SetValue(ref _layout, value);
		}

		internal ReportViewModel GetView()
		{
			return Parent as ReportViewModel;
		}
	}
}
