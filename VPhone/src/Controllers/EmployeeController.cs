/*
 * Opens the employee dialog through Integration, using the employee view model's model ID.
 */
using FenraNix.UI.Annotations;
using VPhone.Data.Allaren;
using VPhone.ResourcesClasses;
using VPhone.ViewModels.Object.Client;
using VPhone.ViewModels.Object.Employee;

namespace VPhone.Controllers
{
    [UIDisplay(typeof(EmployeeNames))]
    public class EmployeeController
    {
        public void ShowDialog(EmployeeViewModel employee)
        {
            Integration.ShowEmployeeAllarenDialog(employee.Model.ID);
        }
    }

}
