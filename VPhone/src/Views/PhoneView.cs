/*
 * Shows the phone panel, bound to a PhoneViewModel over Program.Voip only when VoIP access is
 * allowed; otherwise DataContext stays unset.
 */
using System.Windows;
using System.Windows.Controls;
using VPhone.ViewModels;

namespace VPhone.Views
{
    public partial class PhoneView : UserControl
    {
        public PhoneView()
        {
            InitializeComponent();

            if (Program.CanAccessVoip)
                this.DataContext = new PhoneViewModel(Program.Voip);
        }
    }
}
