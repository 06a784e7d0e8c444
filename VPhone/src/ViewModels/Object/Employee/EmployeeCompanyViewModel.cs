/*
 * Shows an employee model's department and position as read-only fields placed side by side in one
 * row.
 */
using FenraNix.UI.Annotations;
using VPhone.ResourcesClasses;
using VPhone.Models;

namespace VPhone.ViewModels.Object.Employee
{
    [UIDisplay(typeof(EmployeeNames))]
    public class EmployeeCompanyViewModel : UIViewModelElement<EmployeeModel>
    {
        [UILayout(10, Row = 0, Column = 0)]
        public string Department => this.Model.Department;

        [UILayout(13, Row = 0, Column = 1)]
        public string Position => this.Model.Position;
    }
}
