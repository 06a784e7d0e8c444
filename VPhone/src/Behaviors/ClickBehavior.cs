/*
 * Turns a left-button press and release on any FrameworkElement into a click. The press captures
 * the mouse. A release that still finds the element captured and lands over it runs the bound
 * command and raises ButtonBase.ClickEvent. Command and CommandParameter are dependency properties
 * so XAML can bind them. When a command is present at attach time, its CanExecuteChanged drives
 * the element's IsEnabled.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VPhone.Behaviors
{
    public class ClickBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ClickBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ClickBehavior), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;

            // Only the command present when the behavior attaches is watched; a Command assigned
            // or rebound later does not drive IsEnabled.
            if (Command != null)
                Command.CanExecuteChanged += Command_CanExecuteChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp -= AssociatedObject_MouseLeftButtonUp;

            if (Command != null)
                Command.CanExecuteChanged -= Command_CanExecuteChanged;
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled keeps it from bubbling to ancestors, and capturing the
            // mouse makes the matching release arrive here even if the pointer has left the
            // element.
            e.Handled = true;
            AssociatedObject.CaptureMouse();
        }

        private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release with no capture from a press on this element is ignored, so a press that
            // starts elsewhere and is released here does not click.
            if (!AssociatedObject.IsMouseCaptured)
                return;

            e.Handled = true;
            AssociatedObject.ReleaseMouseCapture();

            // InputHitTest at the release point returns null when the pointer was let go outside
            // the element, which cancels the click as a normal button does.
            if (AssociatedObject.InputHitTest(e.GetPosition(AssociatedObject)) != null)
            {
                if (Command != null && Command.CanExecute(CommandParameter))
                    Command.Execute(CommandParameter);

                // Click is raised whether or not a command ran, so XAML listeners on
                // ButtonBase.Click still fire.
                AssociatedObject.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            if (!(sender is ICommand command))
                return;

            // The sender is the command itself, and its CanExecute for the current parameter
            // becomes the element's IsEnabled.
            AssociatedObject.IsEnabled = command.CanExecute(CommandParameter);
        }
    }
}
