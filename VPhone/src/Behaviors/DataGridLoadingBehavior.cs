/*
 * Shows a LoadingControl over a DataGrid, through an AdornerControl, while its ItemsSource is
 * null, and hides it once a source is set. ChangeAdornerVisibility runs at initialization, on
 * every ItemsSource change and whenever the grid's visibility changes. When a source is present,
 * it also selects the first row and moves keyboard focus from that row. The ItemsSource watcher is
 * added at initialization, re-added on Loaded and removed on Unloaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using VPhone.Controls;

namespace VPhone.Behaviors
{
    public class DataGridLoadingBehavior : Behavior<DataGrid>
    {
        private AdornerControl m_adornerControl;

        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(DataGridLoadingBehavior), new PropertyMetadata(true));

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Initialized += AssociatedObject_Initialized;
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Initialized -= AssociatedObject_Initialized;
            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
        }

        private void ChangeAdornerVisibility()
        {
            // A null ItemsSource is treated as still loading, so the overlay stays up.
            if (AssociatedObject.ItemsSource == null)
                m_adornerControl.Visibility = Visibility.Visible;
            else
            {
                m_adornerControl.Visibility = Visibility.Collapsed;

                // UpdateLayout generates the row containers now, so ContainerFromIndex(0) can
                // return the first row. With an empty source there is no row 0, and the method
                // returns after the selection.
                AssociatedObject.UpdateLayout();
                AssociatedObject.SelectedIndex = 0;

                if (!(AssociatedObject.ItemContainerGenerator.ContainerFromIndex(0) is DataGridRow row))
                    return;

                // BeginInvoke queues the focus move to run after the current handler finishes. The
                // move goes from the row to the next element in tab order.
                AssociatedObject.Dispatcher.BeginInvoke(new Action(() =>
                {
                    row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }));
            }
        }

        private void AssociatedObject_Initialized(object sender, EventArgs e)
        {
            // Every later call to ChangeAdornerVisibility uses this adorner, so it is created
            // before the first one.
            m_adornerControl = new AdornerControl(AssociatedObject, new LoadingControl());

            EventHandler itemsSourceChangedHandler = (s, ea) => ChangeAdornerVisibility();

            var itemsSourcePropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
            itemsSourcePropertyDescriptor.AddValueChanged(AssociatedObject, itemsSourceChangedHandler);

            AssociatedObject.Loaded += (se, x) =>
            {
                // Removing before adding leaves exactly one subscription on the first Loaded,
                // which follows the add at initialization, and on each Loaded that follows an
                // Unloaded.
                itemsSourcePropertyDescriptor.RemoveValueChanged(AssociatedObject, itemsSourceChangedHandler);
                itemsSourcePropertyDescriptor.AddValueChanged(AssociatedObject, itemsSourceChangedHandler);
            };

            AssociatedObject.Unloaded += (se, x) =>
            {
                itemsSourcePropertyDescriptor.RemoveValueChanged(AssociatedObject, itemsSourceChangedHandler);
            };

            ChangeAdornerVisibility();
        }

        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeAdornerVisibility();
        }
    }
}
