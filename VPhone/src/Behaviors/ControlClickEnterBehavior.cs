/*
 * Attached properties that let any Control run a command on a double-click or on the Enter key,
 * each with an optional parameter. Setting a command property to a non-null value adds a routed
 * handler for MouseDoubleClick or KeyDown on that control, and setting it back to null removes the
 * handler. The handlers read the command and parameter from the control that raised the event and
 * copy a list parameter into a new List<object>. They then mark the event handled and run the
 * command only if CanExecute agrees.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VPhone.Behaviors
{
    public class ControlClickEnterBehavior
    {
        /// <summary>
        /// Only the two command properties have a change callback. The parameter properties are
        /// read when the event fires, so changing a parameter needs no new subscription.
        /// </summary>
        public static DependencyProperty DoubleClickCommandProperty = DependencyProperty.RegisterAttached("DoubleClickCommand", typeof(ICommand), typeof(ControlClickEnterBehavior), new PropertyMetadata(DoubleClick_PropertyChanged));
        public static DependencyProperty DoubleClickCommandParameterProperty = DependencyProperty.RegisterAttached("DoubleClickCommandParameter", typeof(object), typeof(ControlClickEnterBehavior), new PropertyMetadata(null));

        public static DependencyProperty EnterCommandProperty = DependencyProperty.RegisterAttached("EnterCommand", typeof(ICommand), typeof(ControlClickEnterBehavior), new PropertyMetadata(Enter_PropertyChanged));
        public static DependencyProperty EnterCommandParameterProperty = DependencyProperty.RegisterAttached("EnterCommandParameter", typeof(object), typeof(ControlClickEnterBehavior), new PropertyMetadata(null));

        public static void SetDoubleClickCommand(UIElement element, ICommand value) => element.SetValue(DoubleClickCommandProperty, value);
        public static ICommand GetDoubleClickCommand(UIElement element) => (ICommand)element.GetValue(DoubleClickCommandProperty);
        public static void SetDoubleClickCommandParameter(UIElement element, object value) => element.SetValue(DoubleClickCommandParameterProperty, value);
        public static object GetDoubleClickCommandParameter(UIElement element) => element.GetValue(DoubleClickCommandParameterProperty);


        public static void SetEnterCommand(UIElement element, ICommand value) => element.SetValue(EnterCommandProperty, value);
        public static ICommand GetEnterCommand(UIElement element) => (ICommand)element.GetValue(EnterCommandProperty);
        public static void SetEnterCommandParameter(UIElement element, object value) => element.SetValue(EnterCommandParameterProperty, value);
        public static object GetEnterCommandParameter(UIElement element) => element.GetValue(EnterCommandParameterProperty);

        private static void DoubleClick_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A value set on a UIElement that is not a Control is stored but never wired to any
            // event.
            if (!(d is Control control))
                return;

            // The handler is a static method, so the new delegate passed to RemoveHandler equals
            // the one added earlier and removes it.
            if (e.NewValue != null)
                control.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(Control_MouseDoubleClick));
            else
                control.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(Control_MouseDoubleClick));
        }
        private static void Enter_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Control control))
                return;

            if (e.NewValue != null)
                control.AddHandler(Control.KeyDownEvent, new RoutedEventHandler(Control_KeyDown));
            else
                control.RemoveHandler(Control.KeyDownEvent, new RoutedEventHandler(Control_KeyDown));
        }
        /// <summary>
        /// Shared by every control that has DoubleClickCommand set; the sender identifies which
        /// control's attached values to use.
        /// </summary>
        private static void Control_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Control control))
                return;

            var command = GetDoubleClickCommand(control);
            var commandParameter = GetDoubleClickCommandParameter(control);

            // An IList parameter is copied into a new List<object>, so the command gets a snapshot
            // that later changes to the source list do not alter.
            if (commandParameter is IList)
                commandParameter = ((IList)commandParameter).Cast<object>().ToList();

            // The double-click is consumed even when CanExecute returns false, so ancestors never
            // see it.
            e.Handled = true;
            if (command.CanExecute(commandParameter))
                command.Execute(commandParameter);
        }
        private static void Control_KeyDown(object sender, RoutedEventArgs e)
        {
            if (!(sender is Control control))
                return;

            // The handler is registered as a plain RoutedEventHandler, so the args are
            // type-tested. Any key other than Return returns without handling the event, which
            // leaves it for other handlers.
            if (e is KeyEventArgs args && args.Key != System.Windows.Input.Key.Return)
                return;

            // Return is consumed before the command is checked, even when CanExecute turns out
            // false.
            e.Handled = true;

            var command = GetEnterCommand(control);
            var commandParameter = GetEnterCommandParameter(control);

            if (commandParameter is IList)
                commandParameter = ((IList)commandParameter).Cast<object>().ToList();

            if (command.CanExecute(commandParameter))
                command.Execute(commandParameter);
        }
    }
}
