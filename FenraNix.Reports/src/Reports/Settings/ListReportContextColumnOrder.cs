/*
 * Column entry that adds a SortDescending flag, false by default and notified through SetValue;
 * both constructors forward to the base, so the column path resolves the inherited way.
 */
using FenraNix.UI.Annotations;
using FenraNix.Reports.Data;

namespace FenraNix.Reports.Settings
{
    public sealed class ListReportContextColumnOrder : ListReportContextColumn
    {
        #region Properties

        private bool _sortDescending;
        [UILayout(10)]
        public bool SortDescending
        {
            get => _sortDescending;
            set => this.SetValue(nameof(SortDescending), ref _sortDescending, value);
        }

        #endregion
        #region Constructors

        public ListReportContextColumnOrder()
        {
        }
        public ListReportContextColumnOrder(ReportViewColumnLocation column) : base(column)
        {
        }

        #endregion
    }
}
