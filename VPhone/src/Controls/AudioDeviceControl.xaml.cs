/*
 * A WPF user control that exposes two images and a device view model as dependency properties, so
 * its XAML and its host can bind to them. The code-behind only stores and returns these values.
 * Nothing reacts here when a value changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VPhone.ViewModels;

namespace VPhone.Controls
{
    /// <summary>
    /// Interaction logic for AudioDeviceControl.xaml
    /// </summary>
    public partial class AudioDeviceControl : UserControl
    {
        /// <summary>
        /// Both icon properties are registered with empty metadata, so each defaults to null and
        /// has no change callback. The getters use "as", which returns null when nothing has been
        /// set.
        /// </summary>
        public static readonly DependencyProperty IconOnProperty = DependencyProperty.Register(
            "IconOn",
            typeof(ImageSource),
            typeof(AudioDeviceControl),
            new FrameworkPropertyMetadata());
        public static readonly DependencyProperty IconOffProperty = DependencyProperty.Register(
            "IconOff",
            typeof(ImageSource),
            typeof(AudioDeviceControl),
            new FrameworkPropertyMetadata());

        /// <summary>
        /// No metadata is given, so Device is null until it is set or bound. The getter's direct
        /// cast accepts that null.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register(
            "Device",
            typeof(DeviceViewModel),
            typeof(AudioDeviceControl));

        public ImageSource IconOn
        {
            get { return GetValue(IconOnProperty) as ImageSource; }
            set { SetValue(IconOnProperty, value); }
        }
        public ImageSource IconOff
        {
            get { return GetValue(IconOffProperty) as ImageSource; }
            set { SetValue(IconOffProperty, value); }
        }
        public DeviceViewModel Device
        {
            get { return (DeviceViewModel)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }

        public AudioDeviceControl()
        {
            InitializeComponent();
        }
    }
}
