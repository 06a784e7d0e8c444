/*
 * Shows the client list, with its own ClientListViewModel created at construction as the data
 * context.
 */
using System.Windows;
using System.Windows.Controls;
using VPhone.ViewModels;
using UserControl = System.Windows.Controls.UserControl;

namespace VPhone.Views
{
    public partial class ClientListView : UserControl
    {
        public ClientListView()
        {
            InitializeComponent();
            DataContext = new ClientListViewModel();
        }
    }
}
