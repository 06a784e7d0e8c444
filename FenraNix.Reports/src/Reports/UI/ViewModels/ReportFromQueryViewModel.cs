/*
 * Backs a dialog that creates or replaces a report view from an SQL query. The display name drives
 * the identifier-style report name until the user edits that name directly. Validate looks up an
 * existing view with the same name and checks its kind against CreateAsReport. It then calls
 * RefreshQueryStructure whenever a query is present and records any exception it throws as an
 * error on Query. It also flags an empty column list. Column rows are colored by their
 * synchronization status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.Reports.Models;
using FenraNix.Reports.UI.Controllers;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using System.ComponentModel.DataAnnotations;
using FenraNix.DB;
using FenraNix.UI.Components;
using FenraNix.UI.Components.Styles;

namespace FenraNix.Reports.UI.ViewModels
{
    /// <summary>
    /// One grid row per query column; Alias and ExistingColumn carry no list column attribute and
    /// are not displayed.
    /// </summary>
    internal class ReportFromQueryColumnViewModel
    {
        [UIListColumn(0, ColumnType = UIListColumnType.Image)]
        public ReportViewColumnModelType ModelType { get; set; }

        [UIListColumn(1)]
        public string DisplayName { get; set; }

        [UIListColumn(2)]
        public string Name { get; set; }

        [UIListColumn(3)]
        public string TypeName { get; set; }

        [UIListColumn(4)]
        public string DictionaryOrViewName { get; set; }

        [UIListColumn(5)]
        public ReportFromQueryColumnStatus Status { get; set; }


        public string Alias { get; set; }
        public ReportViewColumnModel ExistingColumn { get; set; }
    }
    [UIController(typeof(ReportFromQueryController))]
    [UIWindowLayout(MinWidth = 750, MinHeight = 580)]
    internal partial class ReportFromQueryViewModel : TreeRelationModelBase
    {
        private readonly IDbLinkProvider m_linkProvider;
        private readonly ReportUnitModel m_unitModel;
        /// <summary>
        /// Starts true and stays true until ReportName is assigned through its setter; while true,
        /// display name edits rewrite the report name.
        /// </summary>
        private bool m_isAutoName = true;
        private string _reportName;
        private string _reportDisplayName;
        private bool _replaceColumnTypes;
        private bool _removeNotExistingColumns;
        private bool _createAsReport;
        private string _query;
        /// <summary>
        /// Starts as an empty list so that Validate can read Columns.Count before any query
        /// structure is loaded.
        /// </summary>
        private IList<ReportFromQueryColumnViewModel> _columns = new List<ReportFromQueryColumnViewModel>();


        [UILayout(0, 0)]
        [UIString(MaximumLength = 128)]
        public string ReportDisplayName
        {
            get => _reportDisplayName;
            set
            {
                // The name follows only when SetValue reports a change. It is written through
                // SetValue, not the ReportName setter, so automatic naming stays switched on.
                if (SetValue(nameof(ReportDisplayName), ref _reportDisplayName, value?.Trim()) && m_isAutoName)
                    SetValue(nameof(ReportName), ref _reportName, _reportDisplayName.ToIdentifier());
            }
        }
        [UILayout(0, 1)]
        [UIString(MaximumLength = 64)]
        [Required]
        public string ReportName
        {
            get => _reportName;
            set
            {
                // Any direct assignment switches automatic naming off, even when the value is
                // unchanged.
                SetValue(nameof(ReportName), ref _reportName, value.ToIdentifier());
                m_isAutoName = false;
            }
        }
        [UILayout(1, 0, ColumnSpan = 2)]
        public bool RemoveNotExistingColumns
        {
            get => _removeNotExistingColumns;
            set => SetValue(nameof(RemoveNotExistingColumns), ref _removeNotExistingColumns, value);
        }
        [UILayout(2, 0, ColumnSpan = 2)]
        public bool ReplaceColumnTypes
        {
            get => _replaceColumnTypes;
            set => SetValue(nameof(ReplaceColumnTypes), ref _replaceColumnTypes, value);
        }
        [UILayout(3, 0, ColumnSpan = 2)]
        public bool CreateAsReport
        {
            get => _createAsReport;
            set => SetValue(nameof(CreateAsReport), ref _createAsReport, value);
        }
        [UILayout(4, 0, ColumnSpan = 2, RowSizeMode = SizeMode.AutoFill)]
        [Required]
        [UIString(UIStringType.MultiLine, CodeSyntax = "SQL")]
        public string Query
        {
            get => _query;
            set => SetValue(nameof(Query), ref _query, value?.Trim());
        }

        [UIList(ViewType = UIListViewType.Grid, ReadOnly = true, Editable = false, ShowMenu = false)]
        [UILayout(5, 0, ColumnSpan = 2, RowSizeMode = SizeMode.AutoFill)]
        public IList<ReportFromQueryColumnViewModel> Columns
        {
            get => _columns;
            set => SetValue(nameof(Columns), ref _columns, value);
        }


        [Browsable(false)]
        public ReportViewModel ExistingView { get; private set; }


        public ReportFromQueryViewModel(IDbLinkProvider linkProvider, ReportUnitModel unitModel)
        {
            Guard.ArgumentNotNull(linkProvider, nameof(linkProvider));
            Guard.ArgumentNotNull(unitModel, nameof(unitModel));

            m_linkProvider = linkProvider;
            m_unitModel = unitModel;
        }

        public override void Validate(DataStateBuilder stateBuilder)
        {
            base.Validate(stateBuilder);

            // Matched by exact, case-sensitive name, and kept in ExistingView for later use.
            ExistingView = m_unitModel.Views.FirstOrDefault(x => x.Name == ReportName);
            // A source view with CreateAsReport off, or a complex view with it on, is replaced and
            // gives a warning. Any other existing kind is an error.
            if (ExistingView != null)
                if ((ExistingView is ReportSourceViewModel && !CreateAsReport) ||
                    (ExistingView is ReportComplexViewModel && CreateAsReport))
                    stateBuilder.Add(nameof(ReportName), DataStateType.Warning, "View will be replaced.");
                else
                    stateBuilder.Add(nameof(ReportName), DataStateType.Error, "View type conflict (CreateAsReport - True: 'R', False: 'S').");
            // A display name is required only when no existing view is being replaced.
            if (ExistingView == null && string.IsNullOrWhiteSpace(ReportDisplayName))
                stateBuilder.Add(nameof(ReportDisplayName), DataStateType.Error);

            if (!string.IsNullOrWhiteSpace(Query))
            {
                try
                {
                    // Failures while reading the query structure become a validation error on
                    // Query carrying the exception message, rather than propagating.
                    RefreshQueryStructure(ExistingView);
                }
                catch (Exception ex)
                {
                    stateBuilder.Add(nameof(Query), DataStateType.Error, ex.Message);
                }
            }
            // Checked whether or not a query was given, so a blank query also reports that no
            // columns were found.
            if (Columns.Count == 0)
                stateBuilder.Add(nameof(Query), DataStateType.Error, "No columns found.");
        }
        /// <summary>
        /// Wraps the name in double quotes when it starts with a digit, contains an uppercase
        /// letter or any character other than a letter, digit or underscore, or already starts and
        /// ends with a quote. "order_id" stays unchanged, "OrderId" and "1st" get quoted, and an
        /// empty name is returned as is.
        /// </summary>
        internal static string AddQuotesIfNeeded(string name)
        {
            if ((name.Length > 0 && Char.IsNumber(name[0]))
                || name.Any(x => Char.IsUpper(x) || !(char.IsLetterOrDigit(x) || x == '_'))
                || (name.StartsWith("\"") && name.EndsWith("\"")))
            {
                return "\"" + name + "\"";
            }

            return name;
        }
        public override string ToString()
        {
            return "Report View From Query";
        }


        private class ColumnCollection : List<ReportFromQueryColumnViewModel>, IGridRowStyleProvider
        {
            public IGridRowStyle GetRowStyle(int rowIndex)
            {
                // Out-of-range indexes get no style instead of throwing.
                if (rowIndex < 0 || rowIndex >= Count)
                    return null;

                UIColor color;
                // Remove and Error share the danger color; any status not listed gets no row
                // style.
                switch (this[rowIndex].Status)
                {
                    case ReportFromQueryColumnStatus.NoChanges: color = UIColors.Success; break;
                    case ReportFromQueryColumnStatus.Skip: color = UIColors.Info; break;
                    case ReportFromQueryColumnStatus.ChangeType: color = UIColors.Warning; break;
                    case ReportFromQueryColumnStatus.Remove:
                    case ReportFromQueryColumnStatus.Error: color = UIColors.Danger; break;
                    default: return null;
                }
                return new GridCellStyle { BackColor = color };
            }
        }
    }
}
