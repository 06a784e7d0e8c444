/*
 * Moves keyboard focus to the next element in tab order when Up or Down is pressed on the element,
 * or on any child whose KeyDown bubbles up to it. Other keys are left alone, and the event is not
 * marked handled.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VPhone.Behaviors
{
    public class SearchPanelFocusBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
                AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
