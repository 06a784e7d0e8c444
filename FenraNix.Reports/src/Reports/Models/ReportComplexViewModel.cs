/*
 * Holds the settings of a complex report view: a base SQL query with its arguments, hyperlink
 * macros, a row-style expression, a template, and owned variant and layout collections. Every text
 * setter trims its value before passing it to SetValue, so surrounding whitespace never reaches
 * validation or storage. Validate runs the inherited checks first. Then, only when the view has
 * source relations, it checks that the base query carries each of its four placeholders exactly
 * once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.Reports.Data;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
	/// <summary>
	/// Complex view: an extension view with its own base query, arguments, variants and layouts.
	/// </summary>
	[DisplayName("Complex")]
	public class ReportComplexViewModel : ReportExtensionViewModel
	{
		/// <summary>
		/// Excluded from data contract serialization; the value is fixed by the class, so it needs
		/// no storage.
		/// </summary>
		[IgnoreDataMember]
		public override ReportViewType Type => ReportViewType.Complex;

		private string _queryBase;
		[UIGroup("GroupSettingsSql")]
		[UILayout(26, RowSizeMode = SizeMode.AutoFill)]
		[UILabel(false)]
		[UIString(UIStringType.MultiLine, MaximumLength = 131072, CodeSyntax = "sql")]
		public string QueryBase
		{
			get => _queryBase;
			// A null value stays null through the ?. operator. An all-whitespace query becomes an
			// empty string, which Validate treats like no query, so the placeholder checks are
			// skipped.
			set => SetValue(ref _queryBase, value?.Trim());
		}

		/// <summary>
		/// Get-only: the list instance is set once in the constructor, and callers change its
		/// contents, not the reference.
		/// </summary>
		[UIGroup("GroupSettingsArguments")]
		[UIList(UIListViewType.Tile, ShowMenu = true)]
		[Unique(PropertyName = "Name")]
		public IList<ReportViewArgumentModel> Arguments { get; }

		private string _hyperlinkMacro;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(40, Row = 0)]
		public string HyperlinkMacro
		{
			get => _hyperlinkMacro;
			set => SetValue(ref _hyperlinkMacro, value?.Trim());
		}

		private string _addHyperlinkMacro;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(48, Row = 1)]
		public string AddLinkMacro
		{
			get => _addHyperlinkMacro;
			set => SetValue(ref _addHyperlinkMacro, value?.Trim());
		}

		private string _deleteHyperlinkMacro;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(56, Row = 2)]
		public string DeleteLinkMacro
		{
			get => _deleteHyperlinkMacro;
			set => SetValue(ref _deleteHyperlinkMacro, value?.Trim());
		}

		private string _rowStyle;
		[UIGroup("GroupSettingsStyle")]
		[UILayout(65, RowSizeMode = SizeMode.AutoFill)]
		[UILabel(false)]
		[UIString(UIStringType.MultiLine, MaximumLength = 1024, CodeSyntax = "csharp")]
		public string RowStyle
		{
			get => _rowStyle;
			// Only trimmed here; this class's Validate does not check the expression text.
			set => SetValue(ref _rowStyle, value?.Trim());
		}

		private ReportViewTemplate _template;
		[Browsable(false)]
		public ReportViewTemplate Template
		{
			get => _template;
			set => SetValue(ref _template, value);
		}

		[UIGroup("GroupSettingsVariants")]
		[UIList(UIListViewType.Tile)]
		internal TreeRelationObjectBase.ChildCollection<ReportViewVariantModel> Variants { get; }

		[UIGroup("GroupSettingsLayouts")]
		[UIList(UIListViewType.Tile)]
		internal TreeRelationObjectBase.ChildCollection<ReportViewLayoutModel> Layouts { get; }

		public ReportComplexViewModel()
		{
			// Arguments, variants and layouts are child collections owned by this view so their
			// items can reach it as parent.
			Arguments = new TreeRelationObjectBase.ChildCollection<ReportViewArgumentModel>(this);
			Variants = new TreeRelationObjectBase.ChildCollection<ReportViewVariantModel>(this);
			Layouts = new TreeRelationObjectBase.ChildCollection<ReportViewLayoutModel>(this);
		}

		public override void Validate(DataStateBuilder stateBuilder)
		{
			// Inherited checks run first. The placeholder checks below use ContainsCount, which is
			// ordinal and case-sensitive, so a lower-case {select} counts as missing. Each failing
			// placeholder adds its own entry under QueryBase; for example, a query lacking both
			// {JOIN} and {WHERE} gets two entries.
			base.Validate(stateBuilder);

			// The four macros are checked only when source relations exist and a base query is
			// given; each must occur exactly once, e.g. two {JOIN} markers fail.
			if (ViewSourceRelations.Count > 0 && !string.IsNullOrEmpty(QueryBase))
			{
				// One {SELECT}
				if (QueryBase.ContainsCount("{SELECT}") != 1)
					stateBuilder.Add(nameof(QueryBase), message: "Macro {SELECT} not found or too many.");

				// One {JOIN}
				if (QueryBase.ContainsCount("{JOIN}") != 1)
					stateBuilder.Add(nameof(QueryBase), message: "Macro {JOIN} not found or too many.");

				// One {WHERE}
				if (QueryBase.ContainsCount("{WHERE}") != 1)
					stateBuilder.Add(nameof(QueryBase), message: "Macro {WHERE} not found or too many.");

				// One {ORDERBY}
				if (QueryBase.ContainsCount("{ORDERBY}") != 1)
					stateBuilder.Add(nameof(QueryBase), message: "Macro {ORDERBY} not found or too many.");
			}
		}
	}
}
