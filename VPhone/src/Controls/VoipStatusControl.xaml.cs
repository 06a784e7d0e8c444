/*
 * Code-behind for a user control that exposes a Text string and a VoipStatus value as dependency
 * properties, so both can be bound, styled or animated from XAML. The markup loaded by
 * InitializeComponent presents them.
 */
using System.Windows;
using System.Windows.Controls;

namespace VPhone.Controls
{
    /// <summary>
    /// Interaction logic for VoipStatusControl.xaml
    /// </summary>
    public partial class VoipStatusControl : UserControl
    {
        /// <summary>
        /// Text property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(VoipStatusControl),
            new PropertyMetadata(string.Empty));
        /// <summary>
        /// Status property.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(
            "Status",
            typeof(VoipStatus),
            typeof(VoipStatusControl),
            new PropertyMetadata(VoipStatus.None));

        /// <summary>
        /// From the registered metadata, Text starts as an empty string rather than null, and
        /// Status starts as VoipStatus.None, until a value is set or bound.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public VoipStatus Status
        {
            get { return (VoipStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public VoipStatusControl()
        {
            // Loads the markup, so the bindings that read Text and Status are in place.
            InitializeComponent();
        }
    }
}
