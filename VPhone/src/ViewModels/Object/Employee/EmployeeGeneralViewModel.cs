/*
 * Shows an employee's first name and surname side by side in one row.
 */
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.Employee
{
    [UIDisplay(typeof(EmployeeNames))]
    public class EmployeeGeneralViewModel : UIViewModelElement<EmployeeModel>
    {
        [UILayout(Row = 0, Column = 0)]
        public string Firstname => Model.Firstname;

        [UILayout(Row = 0, Column = 1)]
        public string Surname => Model.Surname;

        /// <summary>
        /// Always joins with one space, so a null surname leaves a trailing space, as in "Ann ".
        /// </summary>
        public override string ToString()
        {
            return $"{Firstname} {Surname}";
        }
    }
}
