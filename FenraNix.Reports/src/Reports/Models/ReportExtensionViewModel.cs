/*
 * Defines the extension kind of report view, which owns two child lists of relations to other
 * views. Validation requires at least one source relation unless the object is a
 * ReportComplexViewModel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;

namespace FenraNix.Reports.Models
{
	[DisplayName("Extension")]
	public class ReportExtensionViewModel : ReportViewModel
	{
		[IgnoreDataMember]
		public override ReportViewType Type => ReportViewType.Extension;

		[UIRecursiveValidation]
		[UIGroup("GroupSettingsSourcesRelations")]
		[UIList(UIListViewType.Tile, ShowMenu = true)]
		public IList<ReportViewSourceRelationModel> ViewSourceRelations { get; }

		[UIRecursiveValidation]
		[UIGroup("GroupSettingsExtensionsRelations")]
		[UIList(UIListViewType.Tile, ShowMenu = true)]
		public IList<ReportViewComplexRelationModel> ViewComplexRelations { get; }

		/// <summary>
		/// Both lists are created once, with this view passed as owner, and the properties have no
		/// setter, so the collections cannot be swapped for others later.
		/// </summary>
		public ReportExtensionViewModel()
		{
			ViewSourceRelations = new TreeRelationObjectBase.ChildCollection<ReportViewSourceRelationModel>(this);
			ViewComplexRelations = new TreeRelationObjectBase.ChildCollection<ReportViewComplexRelationModel>(this);
		}
		public override void Validate(DataStateBuilder stateBuilder)
		{
			base.Validate(stateBuilder);

			// An empty source list is an error only for plain extensions; a
			// ReportComplexViewModel, which reaches here only by deriving from this class, is
			// exempt.
			if (ViewSourceRelations.Count == 0 && !(this is ReportComplexViewModel))
				stateBuilder.Add(nameof(ViewSourceRelations), message: "At least one relation is required.");
		}
	}
}
