/*
 * Code-behind for one secretary call list item; it only loads its markup layout.
 */
using System.Windows.Controls;
using VPhone.ViewModels;

namespace VPhone.Views
{
    public partial class SecretaryPhoneCallListItemView : UserControl
    {
        public SecretaryPhoneCallListItemView()
        {
            InitializeComponent();
        }
    }
}
