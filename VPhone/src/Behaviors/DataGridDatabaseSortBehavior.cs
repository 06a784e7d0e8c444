/*
 * Replaces a DataGrid's built-in sorting with a request to the ListViewModel in its DataContext. A
 * header click is handled here: it flips that column between ascending and descending, clears the
 * other columns' arrows and stores the column's SortMemberPath and direction in the view model's
 * SortData. Ordering the rows is left to the view model. While the grid is loaded, every
 * ItemsSource change re-applies the arrow from SortData to the matching column.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using VPhone.Data;
using VPhone.ViewModels;

namespace VPhone.Behaviors
{
    public class DataGridDatabaseSortBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Initialized += AssociatedObject_Initialized;
            AssociatedObject.Sorting += AssociatedObject_Sorting;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Initialized -= AssociatedObject_Initialized;
            AssociatedObject.Sorting -= AssociatedObject_Sorting;
        }

        private void Update()
        {
            // Does nothing unless DataContext is a ListViewModel with SortData and some column's
            // SortMemberPath equals its ColumnName.
            if (!(AssociatedObject.DataContext is ListViewModel viewModel))
                return;

            if (viewModel.SortData == null)
                return;

            var column = AssociatedObject.Columns.Where(x => x.SortMemberPath == viewModel.SortData.ColumnName).FirstOrDefault();
            if (column == null)
                return;

            column.SortDirection = viewModel.SortData.Direction;
        }

        private void AssociatedObject_Initialized(object sender, EventArgs e)
        {
            EventHandler itemsSourceChangedHandler = (s, ea) => Update();

            // The watcher is added on Loaded and removed on Unloaded, so it reacts only while the
            // grid is in the visual tree.
            var itemsSourcePropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));

            AssociatedObject.Loaded += (se, x) =>
            {
                itemsSourcePropertyDescriptor.AddValueChanged(AssociatedObject, itemsSourceChangedHandler);
            };

            AssociatedObject.Unloaded += (se, x) =>
            {
                itemsSourcePropertyDescriptor.RemoveValueChanged(AssociatedObject, itemsSourceChangedHandler);
            };
        }

        private void AssociatedObject_Sorting(object sender, DataGridSortingEventArgs e)
        {
            var column = e.Column;

            // Marking Sorting handled stops the DataGrid from sorting its own view, so only the
            // arrows change here.
            e.Handled = true;
            foreach (var other in AssociatedObject.Columns)
                if (other != column)
                    other.SortDirection = null;
            // An unsorted or descending column becomes ascending, and an ascending one becomes
            // descending. For example, three clicks give Ascending, then Descending, then
            // Ascending.
            column.SortDirection = column.SortDirection == System.ComponentModel.ListSortDirection.Ascending
                ? System.ComponentModel.ListSortDirection.Descending
                : System.ComponentModel.ListSortDirection.Ascending;

            (AssociatedObject.DataContext as ListViewModel).SortData = new ListSortData { ColumnName = column.SortMemberPath, Direction = column.SortDirection.Value };
        }
    }
}
