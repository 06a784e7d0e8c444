/*
 * Adds to the shared relation fields an alias for the root source view, trimmed, at most eight
 * characters and marked for JSON serialization.
 */
using Newtonsoft.Json;
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.Models
{
	public class ReportViewComplexRelationModel : ReportViewRelationModel
	{
		private string _rootSourceViewAlias;
		[JsonProperty]
		[Identifier]
		[UIString(MaximumLength = 8)]
		[UILayout(14, Order = 0, Row = 2, Column = 0)]
		public virtual string RootSourceViewAlias
		{
			get => _rootSourceViewAlias;
			set => SetValue(ref _rootSourceViewAlias, value?.Trim());
		}
	}
}
