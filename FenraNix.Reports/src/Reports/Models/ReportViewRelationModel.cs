/*
 * Base for relations that join a report view to another view under a relation name and an alias.
 * Validation checks that the named view can be related to and that the alias does not clash with a
 * column of the parent view; ToString renders the relation as "name: view AS alias".
 */
using System.ComponentModel;
using System.Linq;
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.Reports.Data;
using FenraNix.Reports.Design.Resources;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
	[DefaultProperty("ListName")]
	public abstract class ReportViewRelationModel : BaseModel
	{
		private string _relationName;
		[Identifier(AllowEmpty = true)]
		[UIString(MaximumLength = 64)]
		[UILayout(20, Order = 0, Row = 0, Column = 0, ColumnSpan = 2)]
		public virtual string RelationName
		{
			get => _relationName;
			set => SetValue(ref _relationName, value.ToIdentifier());
		}

		private string _viewName;
		[Identifier]
		[UIString(MaximumLength = 64)]
		[UILayout(29, Order = 0, Row = 1, Column = 0)]
		public virtual string ViewName
		{
			get => _viewName;
			set => SetValue(ref _viewName, value.ToIdentifier());
		}

		/// <summary>
		/// The alias is only trimmed, not passed through ToIdentifier like the two names above.
		/// </summary>
		private string _alias;
		[Identifier]
		[UIString(MaximumLength = 8)]
		[UILayout(38, Order = 0, Row = 1, Column = 1)]
		public virtual string Alias
		{
			get => _alias;
			set => SetValue(ref _alias, value?.Trim());
		}

		public override void Validate(DataStateBuilder stateBuilder)
		{
			base.Validate(stateBuilder);

			var parentView = GetParent<ReportViewModel>();
			// A relation not under a ReportViewModel skips every check, the alias check included.
			if (parentView == null)
				return;

			// View exists?
			if (!string.IsNullOrEmpty(ViewName))
			{
				var relatedView = GetView(ViewName);
				// Rejects a target that is missing, is the parent view itself or is complex, and
				// rejects extensions only for source relations, so complex relations may point at
				// extension views.
				if (relatedView == null ||
					relatedView == parentView ||
					relatedView.Type == ReportViewType.Complex ||
					(relatedView.Type == ReportViewType.Extension && this is ReportViewSourceRelationModel))
					stateBuilder.Add(nameof(ViewName), message: ExceptionNames.ViewNotExistsExceptionF.ErrorSafeFormat(ViewName));
			}

			// Same alias as column
			if (GetParent<ReportViewModel>().Columns.Any(x => x.Name == Alias))
				stateBuilder.Add(nameof(Alias), message: "Alias can not have the same name as a column.");
		}
		public override string ToString()
		{
			// Null parts print empty, e.g. RelationName null, ViewName Orders, Alias o gives ":
			// Orders AS o".
			return $"{RelationName ?? string.Empty}: {ViewName ?? string.Empty} AS {Alias ?? string.Empty}";
		}
	}
}
