/*
 * Pairs a report context with a row reader, ListReportViewData, which reads from whatever source
 * is stored in DataSourceInternal. Until that source is set, the reader reports not loaded and
 * zero rows, and GetValue and GetCellStyle return null once past the argument checks. ForceLoad
 * fills the source by building one from the context's unit and loading all of its rows.
 */
using System;
using FenraNix.Reports.Data;
using FenraNix.Reports.Settings;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components.Styles;
using FenraNix.Utils;

namespace FenraNix.Reports.UI
{
    [UIDesignTemplate(typeof(WinForms.ReportTemplate))]
    [UIViewTemplate(HasLabelDefault = false, VerticalFillDefault = true)]
    public class ListReportView
    {
        public ListReportContext Context { get; internal set; }
        public ListReportViewData DataSource { get; }
        internal ListReportDataSource DataSourceInternal { get; set; }

        public ListReportView(ListReportContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            DataSource = new ListReportViewData(this);
        }

        public void Refresh()
        {
            // Only the context's model-changed notification is raised; the loaded data source is
            // left as it is.
            Context.CallModelChanged();
        }
    }

    public sealed class ListReportViewData
    {
        private ListReportView Owner { get; }
        /// <summary>
        /// The owner is read on each access, so a replaced DataSourceInternal is seen at once.
        /// </summary>
        private ListReportDataSource DataSource => Owner.DataSourceInternal;
        public bool IsLoaded => DataSource != null;
        public int RowCount => DataSource?.RowCount ?? 0;


        internal ListReportViewData(ListReportView owner)
        {
            Owner = owner;
        }


        public bool HasProperty(string propertyFullName)
        {
            // With no source the lifted comparison null >= 0 is false, so the result is false
            // rather than an exception.
            return DataSource?.GetPropertyIndex(propertyFullName) >= 0;
        }
        public object GetKey(int rowIndex)
        {
            Guard.ArgumentIndexInRange(rowIndex, nameof(rowIndex), RowCount);
            return DataSource.GetKey(rowIndex);
        }
        public object GetValue(string propertyFullName, int rowIndex)
        {
            Guard.ArgumentNotNull(propertyFullName, nameof(propertyFullName));
            Guard.ArgumentIndexInRange(rowIndex, nameof(rowIndex), RowCount);

            if (DataSource == null) return null;
            var idx = DataSource.GetPropertyIndex(propertyFullName);
            // An index of -1 marks an unknown property, which yields null instead of an exception.
            return idx == -1 ? null : DataSource.GetProperty(rowIndex, idx);
        }

        public IGridCellStyle GetCellStyle(string propertyFullName, int rowIndex)
        {
            Guard.ArgumentNotNull(propertyFullName, nameof(propertyFullName));
            Guard.ArgumentIndexInRange(rowIndex, nameof(rowIndex), RowCount);

            if (DataSource == null) return null;
            var idx = DataSource.GetPropertyIndex(propertyFullName);
            return idx == -1 ? null : DataSource.GetPropertyStyle(rowIndex, idx);
        }

        public void ForceLoad()
        {
            // This does nothing once any source is present, even one that was only prepared and
            // not fully loaded.
            if (IsLoaded)
                return;

            var newSource = Owner.Context.GetUnit().SourceProvider.CreateDataSource(Owner.Context.CreateContext());
            newSource.LoadAll();

            // The source is stored only after LoadAll returns, so IsLoaded turns true only when
            // all rows are in.
            Owner.DataSourceInternal = newSource;
        }
    }
}
