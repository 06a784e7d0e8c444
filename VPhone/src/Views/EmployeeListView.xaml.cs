/*
 * Shows the employee list, creating an EmployeeListViewModel at construction and exposing it
 * through a typed DataContext property.
 */
using System.Windows;
using System.Windows.Controls;
using VPhone.ViewModels;
using UserControl = System.Windows.Controls.UserControl;

namespace VPhone.Views
{
    public partial class EmployeeListView : UserControl
    {
        /// <summary>
        /// Hides the base DataContext with a typed version. The getter returns null when the base
        /// holds any other type, and the setter writes straight to the base property.
        /// </summary>
        public new EmployeeListViewModel DataContext
        {
            get => base.DataContext as EmployeeListViewModel;
            set { base.DataContext = value; }
        }


        #region Constructor

        public EmployeeListView()
        {
            InitializeComponent();
            DataContext = new EmployeeListViewModel();
        }

        #endregion
    }
}
