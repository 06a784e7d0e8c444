/*
 * Shows a log list, creating its own LogListViewModel as DataContext when the control is
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using VPhone.Data;
using VPhone.ViewModels;

namespace VPhone.Views
{
    public partial class LogListView : UserControl
    {
        public LogListView()
        {
            InitializeComponent();
            DataContext = new LogListViewModel();
        }
    }
}
