/*
 * Holds a source report view whose rows come from a required SQL construct. It also keeps a
 * row-style expression, hyperlink macros, default display and search column names, an optional
 * custom search view, and owned variant and layout collections. Text setters trim their input, so
 * whitespace-only values become empty and the name checks in Validate skip them. Validate runs the
 * inherited checks and then verifies two things: each named default column must exist among
 * Columns, and a named custom search view must be a non-source view that lists this view among its
 * sources.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using FenraNix.Reports.Data;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;

namespace FenraNix.Reports.Models
{
	/// <summary>
	/// Source view defined directly by a required SQL construct.
	/// </summary>
	[DisplayName("Source")]
	public class ReportSourceViewModel : ReportViewModel
	{
		[IgnoreDataMember]
		public override ReportViewType Type => ReportViewType.Source;

		private string _constructValue;
		[UIGroup("GroupSettingsSql")]
		[UILayout(29, Order = 0, Row = 1, Column = 0, RowSizeMode = SizeMode.AutoFill)]
		[UILabel(false)]
		[UIString(UIStringType.MultiLine, MaximumLength = 131072, CodeSyntax = "sql")]
		[Required]
		public string ConstructValue
		{
			get => _constructValue;
			set => SetValue(ref _constructValue, value?.Trim());
		}

		private string _rowStyle;
		[UIGroup("GroupSettingsStyle")]
		[UILayout(40, Row = 0, RowSizeMode = SizeMode.AutoFill)]
		[UILabel(false)]
		[UIString(UIStringType.MultiLine, MaximumLength = 1024, CodeSyntax = "csharp")]
		public string RowStyle
		{
			get => _rowStyle;
			set => SetValue(ref _rowStyle, value?.Trim());
		}

		private string _hyperlinkMacro;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(49, Row = 0)]
		public string HyperlinkMacro
		{
			get => _hyperlinkMacro;
			set => SetValue(ref _hyperlinkMacro, value?.Trim());
		}

		private string _addHyperlinkMacro;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(57, Row = 1)]
		public string AddLinkMacro
		{
			get => _addHyperlinkMacro;
			set => SetValue(ref _addHyperlinkMacro, value?.Trim());
		}

		private string _deleteHyperlinkMacro;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(65, Row = 2)]
		public string DeleteLinkMacro
		{
			get => _deleteHyperlinkMacro;
			set => SetValue(ref _deleteHyperlinkMacro, value?.Trim());
		}

		private string _customSearchView;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(73, Row = 3)]
		public string CustomSearchView
		{
			get => _customSearchView;
			set => SetValue(ref _customSearchView, value?.Trim());
		}

		private string _defaultDisplayColumn;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(81, Row = 4)]
		public string DefaultDisplayColumn
		{
			get => _defaultDisplayColumn;
			// Stored as a column name. Validate matches it against Columns by exact,
			// case-sensitive comparison, so "orderid" does not match a column named "OrderId".
			set => SetValue(ref _defaultDisplayColumn, value?.Trim());
		}

		private string _defaultSearchColumn;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(89, Row = 5)]
		public string DefaultSearchColumn
		{
			get => _defaultSearchColumn;
			set => SetValue(ref _defaultSearchColumn, value?.Trim());
		}

		private bool _treatAsExtension;
		[UIGroup("GroupSettingsSettings")]
		[UILayout(97, Row = 6)]
		public bool TreatAsExtension
		{
			get => _treatAsExtension;
			set => SetValue(ref _treatAsExtension, value);
		}

		[UIGroup("GroupSettingsVariants")]
		[UIList(UIListViewType.Tile)]
		internal TreeRelationObjectBase.ChildCollection<ReportViewVariantModel> Variants { get; }

		[UIGroup("GroupSettingsLayouts")]
		[UIList(UIListViewType.Tile)]
		internal TreeRelationObjectBase.ChildCollection<ReportViewLayoutModel> Layouts { get; }

		private ReportViewTemplate _template;
		[System.ComponentModel.Browsable(false)]
		public ReportViewTemplate Template
		{
			get => _template;
			set => SetValue(ref _template, value);
		}

		/// <summary>
		/// Variants and layouts are owned child collections with this view as parent.
		/// </summary>
		public ReportSourceViewModel()
		{
			Variants = new TreeRelationObjectBase.ChildCollection<ReportViewVariantModel>(this);
			Layouts = new TreeRelationObjectBase.ChildCollection<ReportViewLayoutModel>(this);
		}

		public override void Validate(DataStateBuilder stateBuilder)
		{
			base.Validate(stateBuilder);

			// Default display column exists?
			if (!string.IsNullOrEmpty(DefaultDisplayColumn))
			{
				// FirstOrDefault only tests existence; a miss adds an entry for the property with
				// no message.
				var relatedColumn = Columns.FirstOrDefault(x => x.Name == DefaultDisplayColumn);
				if (relatedColumn == null)
					stateBuilder.Add(nameof(DefaultDisplayColumn));
			}

			// Default search column exists?
			if (!string.IsNullOrEmpty(DefaultSearchColumn))
			{
				var relatedColumn = Columns.FirstOrDefault(x => x.Name == DefaultSearchColumn);
				if (relatedColumn == null)
					stateBuilder.Add(nameof(DefaultSearchColumn));
			}

			// Custom view search
			if (!string.IsNullOrEmpty(CustomSearchView))
			{
				// The custom search view must exist and must not be a source view; it is then
				// treated as an extension view.
				var relatedView = GetView(CustomSearchView);
				// A null lookup or a source view fails at once. Any other view is cast to the
				// extension type so its source relations can be read. The relation test uses All
				// with ViewName != Name, so it fails when no relation names this view, including
				// when the view has no relations at all. For example, a view Orders passes only if
				// the search view has a relation whose ViewName is Orders.
				if (relatedView == null || relatedView is ReportSourceViewModel)
					stateBuilder.Add(nameof(CustomSearchView));
				else if (((ReportExtensionViewModel)relatedView).ViewSourceRelations.All(x => x.ViewName != Name))
					stateBuilder.Add(nameof(CustomSearchView));
			}
		}
	}
}
