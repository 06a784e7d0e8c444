/*
 * Shows the client contact person list, creating a fresh ClientPersonListViewModel as its data
 * context when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using VPhone.ViewModels;
using UserControl = System.Windows.Controls.UserControl;

namespace VPhone.Views
{
    public partial class ClientPersonListView : UserControl
    {
        #region Constructor

        public ClientPersonListView()
        {
            InitializeComponent();
            DataContext = new ClientPersonListViewModel();
        }

        #endregion
    }
}
