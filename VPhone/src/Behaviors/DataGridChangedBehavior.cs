/*
 * Keeps a TableSettings object in step with a DataGrid's column layout and restores that layout
 * when the grid initializes. On Initialized it applies saved ColumnsInfo to columns matched by
 * header. It also prepares per-column watchers for SortDirection and Width, which are added on
 * Loaded and removed on Unloaded. Sort changes and column reorders save at once. A width change
 * only sets a flag, and the save waits for the next PreviewMouseUp, so a resize drag produces one
 * save rather than one per width step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using VPhone.Data;
using VPhone.Settings;

namespace VPhone.Behaviors
{
    public class DataGridChangedBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Set by any watched column's Width change and cleared at the next mouse-up in the grid.
        /// </summary>
        private bool m_isColumnWidthChanging;

        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings", typeof(TableSettings), typeof(DataGridChangedBehavior), new PropertyMetadata(null));

        public TableSettings Settings
        {
            get { return (TableSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Initialized += AssociatedObject_Initialized;

            AssociatedObject.ColumnReordered += AssociatedObject_ColumnReordered;
            AssociatedObject.PreviewMouseUp += AssociatedObject_PreviewMouseUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Initialized -= AssociatedObject_Initialized;

            AssociatedObject.ColumnReordered -= AssociatedObject_ColumnReordered;
            AssociatedObject.PreviewMouseUp -= AssociatedObject_PreviewMouseUp;
        }

        private void UpdateColumnInfo()
        {
            if (Settings == null)
                return;

            // Each save replaces ColumnsInfo with a new list in Columns order, not display order,
            // with each column's DisplayIndex stored alongside it.
            var columnsInfo = new List<ColumnInfo>();
            foreach (var column in AssociatedObject.Columns)
                columnsInfo.Add(new ColumnInfo { Header = column.Header, DisplayIndex = column.DisplayIndex, WidthValue = column.Width.Value, WidthType = column.Width.UnitType });

            Settings.ColumnsInfo = columnsInfo;

            // Only the first sorted column in Columns order is recorded. When no column is sorted,
            // SortColumn keeps its previous value instead of being cleared.
            var sortColumn = AssociatedObject.Columns.Where(x => x.SortDirection != null).FirstOrDefault();
            if (sortColumn == null)
                return;

            Settings.SortColumn = new ListSortData { ColumnName = sortColumn.SortMemberPath, Direction = sortColumn.SortDirection.Value };
        }

        private void AssociatedObject_Initialized(object sender, EventArgs e)
        {
            // The handlers are created once, so the same delegate instances added on Loaded are
            // the ones removed on Unloaded.
            EventHandler sortDirectionChangedHandler = (s, ea) => UpdateColumnInfo();
            EventHandler widthPropertyChangedHandler = (s, ea) => m_isColumnWidthChanging = true;

            var sortDirectionPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.SortDirectionProperty, typeof(DataGridColumn));
            var widthPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.WidthProperty, typeof(DataGridColumn));

            // Only the columns present at Loaded are watched; columns added afterwards report no
            // sort or width changes.
            AssociatedObject.Loaded += (se, x) =>
            {
                foreach (var column in ((DataGrid)se).Columns)
                {
                    sortDirectionPropertyDescriptor.AddValueChanged(column, sortDirectionChangedHandler);
                    widthPropertyDescriptor.AddValueChanged(column, widthPropertyChangedHandler);
                }
            };

            AssociatedObject.Unloaded += (se, x) =>
            {
                foreach (var column in ((DataGrid)se).Columns)
                {
                    sortDirectionPropertyDescriptor.RemoveValueChanged(column, sortDirectionChangedHandler);
                    widthPropertyDescriptor.RemoveValueChanged(column, widthPropertyChangedHandler);
                }
            };


            // Without saved settings the grid keeps its declared column layout. The restore below
            // runs before Loaded attaches the watchers, so applying widths here does not trigger a
            // save.
            if (Settings == null || Settings.ColumnsInfo == null)
                return;

            try
            {
                foreach (var column in Settings.ColumnsInfo)
                {
                    // Columns are matched by Header equality, so a saved entry whose header no
                    // longer exists is skipped.
                    var dgColumn = AssociatedObject.Columns.Where(x => column.Header.Equals(x.Header)).FirstOrDefault();
                    if (dgColumn != null)
                    {
                        dgColumn.Header = column.Header;
                        dgColumn.DisplayIndex = column.DisplayIndex;
                        dgColumn.Width = new DataGridLength(column.WidthValue, column.WidthType);
                    }
                }

            }
            catch { }
        }

        private void AssociatedObject_ColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            UpdateColumnInfo();
        }

        private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseUp tunnels, so the grid sees the release that ends a header resize drag
            // before its children do.
            if (m_isColumnWidthChanging)
            {
                m_isColumnWidthChanging = false;
                UpdateColumnInfo();
            }
        }
    }
}
