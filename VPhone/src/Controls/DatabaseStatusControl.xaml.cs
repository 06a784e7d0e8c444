/*
 * A WPF user control that exposes a text and a DatabaseStatus value as bindable dependency
 * properties for its XAML. The code-behind only stores and returns them.
 */
using System.Windows;
using System.Windows.Controls;

namespace VPhone.Controls
{
    /// <summary>
    /// Interaction logic for DatabaseStatusControl.xaml
    /// </summary>
    public partial class DatabaseStatusControl : UserControl
    {
        /// <summary>
        /// Text property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(DatabaseStatusControl),
            new PropertyMetadata(string.Empty));
        /// <summary>
        /// Status property.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(
            "Status",
            typeof(DatabaseStatus),
            typeof(DatabaseStatusControl),
            new PropertyMetadata(DatabaseStatus.None));

        /// <summary>
        /// Until a value is set or bound, this returns the registered default, string.Empty, rather
        /// than null.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Until a value is set or bound, this returns DatabaseStatus.None. The cast unboxes the
        /// enum value stored under the registered type.
        /// </summary>
        public DatabaseStatus Status
        {
            get { return (DatabaseStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public DatabaseStatusControl()
        {
            InitializeComponent();
        }
    }
}
