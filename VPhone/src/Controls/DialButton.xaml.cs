/*
 * A keypad key that exposes its digit, its letters and a DTMF value as dependency properties.
 * Pressing the mouse on its inner button starts a tone through Program.Voip.StartDtmf, and
 * releasing it stops the tone with StopDtmf. Both handlers ignore events whose sender is not a
 * Button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VPhone.Controls
{
    public partial class DialButton : UserControl
    {
        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register("Number", typeof(string), typeof(DialButton),
            new FrameworkPropertyMetadata { DefaultValue = string.Empty });
        public static readonly DependencyProperty LettersProperty = DependencyProperty.Register("Letters", typeof(string), typeof(DialButton),
            new FrameworkPropertyMetadata { DefaultValue = string.Empty });

        /// <summary>
        /// DtmfValue defaults to 0, so a key whose value is never set starts and stops the tone for
        /// 0.
        /// </summary>
        public static readonly DependencyProperty DtmfValueProperty = DependencyProperty.Register("DtmfValue", typeof(int), typeof(DialButton),
            new FrameworkPropertyMetadata { DefaultValue = 0 });

        public string Number
        {
            get { return (string)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }
        public string Letters
        {
            get { return (string)GetValue(LettersProperty); }
            set { SetValue(LettersProperty, value); }
        }

        public int DtmfValue
        {
            get { return (int)GetValue(DtmfValueProperty); }
            set { SetValue(DtmfValueProperty, value); }
        }

        public DialButton()
        {
            InitializeComponent();
        }

        #region UI Events

        /// <summary>
        /// DtmfValue is read again on each press and each release. StartDtmf and StopDtmf pair up
        /// only while the value stays the same between the two events.
        /// </summary>
        private void B_Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            Program.Voip.StartDtmf(this.DtmfValue);
        }
        private void B_Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            Program.Voip.StopDtmf(this.DtmfValue);
        }

        #endregion
    }
}
