/*
 * Lists an employee's contact entries: private, internal and cell phone numbers, followed by the
 * e-mail addresses.
 */
using System.Collections.Generic;
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.Employee
{
    [UIDisplay(typeof(EmployeeNames))]
    public class EmployeeContactViewModel : UIContactViewModel<EmployeeModel>
    {
        /// <summary>
        /// Always yields exactly four items in this order, whatever the model holds. Values are
        /// neither split nor formatted, so a null number is passed on as is and the e-mail string
        /// goes out whole.
        /// </summary>
        protected override IEnumerable<UIContactViewModelItem> GetItems()
        {
            // Each phone item carries an Employee identity with the model's name and ID, which
            // ties the number back to the employee.
            yield return new UIContactViewModelItem("PrivatePhoneNumber", ContactType.PhoneNumber, new IdentityModel
            {
                Type = IdentityType.Employee,
                Name = Model.Name,
                ID = Model.ID,
                Number = Model.PrivatePhoneNumber
            });
            yield return new UIContactViewModelItem("InnerPhoneNumber", ContactType.PhoneNumber, new IdentityModel
            {
                Type = IdentityType.Employee,
                Name = Model.Name,
                ID = Model.ID,
                Number = Model.InnerPhoneNumber
            });
            yield return new UIContactViewModelItem("CellPhoneNumber", ContactType.PhoneNumber, new IdentityModel
            {
                Type = IdentityType.Employee,
                Name = Model.Name,
                ID = Model.ID,
                Number = Model.CellPhoneNumber
            });
            yield return new UIContactViewModelItem("EmailAddresses", ContactType.Email, Model.EmailAddresses);
        }
    }
}
