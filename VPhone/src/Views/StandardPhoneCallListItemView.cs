/*
 * Code-behind for one standard call list item; it only loads its markup layout.
 */
using System.Windows.Controls;
using VPhone.ViewModels;

namespace VPhone.Views
{
    public partial class StandardPhoneCallListItemView : UserControl
    {
        public StandardPhoneCallListItemView()
        {
            InitializeComponent();
        }
    }
}
