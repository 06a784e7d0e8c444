/*
 * Makes an element focusable with no focus rectangle and focuses it each time it becomes visible.
 * On the first key other than Shift or Ctrl, it passes focus on to the next element in tab order.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VPhone.Behaviors
{
    public class ListFocusBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;

            AssociatedObject.Focusable = true;
            AssociatedObject.FocusVisualStyle = null;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
        }

        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue is the new IsVisible value; only becoming visible takes focus, and hiding
            // leaves focus alone.
            if ((bool)e.NewValue)
                AssociatedObject.Focus();
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing only Shift or Ctrl keeps focus here; any other key, such as a letter or an
            // arrow, moves focus onward.
            if (e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl)
                AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
