/*
 * Adds to the shared relation fields the alias of the parent view on the join side and the foreign
 * key name in the parent list; the Identifier attributes allow both to be empty.
 */
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.UI.Annotations;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
	public class ReportViewSourceRelationModel : ReportViewRelationModel
	{
		private string _parentViewAlias;
		[Identifier(AllowEmpty = true)]
		[UIString(MaximumLength = 8)]
		[UILayout(14, Order = 0, Row = 2, Column = 0)]
		public virtual string ParentViewAlias
		{
			get => _parentViewAlias;
			set => SetValue(ref _parentViewAlias, value?.Trim());
		}

		private string _parentListForeignKeyName;
		[Identifier(AllowEmpty = true)]
		[UIString(MaximumLength = 64)]
		[UILayout(23, Order = 0, Row = 2, Column = 1)]
		public virtual string ParentListForeignKeyName
		{
			get => _parentListForeignKeyName;
			// Unlike ParentViewAlias, which is only trimmed, the key name goes through
			// ToIdentifier like the other names.
			set => SetValue(ref _parentListForeignKeyName, value.ToIdentifier());
		}
	}
}
