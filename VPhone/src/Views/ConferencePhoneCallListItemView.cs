/*
 * Code-behind for one conference call list item; it only loads its markup layout.
 */
using System.Windows.Controls;
using VPhone.ViewModels;


namespace VPhone.Views
{
    public partial class ConferencePhoneCallListItemView : UserControl
    {
        public ConferencePhoneCallListItemView()
        {
            InitializeComponent();
        }
    }
}
