/*
 * Builds the employee form from nested view models. The root holds one tab page, and that page
 * holds the general, company and contact sections in that group order, without labels.
 * GetOrCreateChild creates each child on first access and caches it in its backing field.
 */
using VPhone.ResourcesClasses;
using FenraNix.UI.Annotations;
using VPhone.Controllers;
using VPhone.Models;

namespace VPhone.ViewModels.Object.Employee
{
    [UIDisplay(typeof(EmployeeNames))]
    [UIGroupOrder("/General", "/Company", "/Contact")]
    public class EmployeeGeneralPageViewModel : UIViewModelElement<EmployeeModel>
    {
        EmployeeGeneralViewModel _general;
        EmployeeCompanyViewModel _company;
        EmployeeContactViewModel _contact;

        [UILayout(15), UILabel(Show = false), UIGroup("General")]
        public EmployeeGeneralViewModel General => GetOrCreateChild(ref _general);

        [UILayout(20), UILabel(Show = false), UIGroup("Company")]
        public EmployeeCompanyViewModel Company => GetOrCreateChild(ref _company);

        [UILayout(25), UILabel(Show = false), UIGroup("Contact")]
        public EmployeeContactViewModel Contact => GetOrCreateChild(ref _contact);
    }

    [UIController(typeof(EmployeeController))]
    [UIGroupOrder("/Tabs/General")]
    [UIDisplay(typeof(EmployeeNames))]
    public class EmployeeViewModel : UIViewModel<EmployeeModel>
    {
        EmployeeGeneralPageViewModel _general;


        [UILayout(16), UIGroup("Tabs/General")]
        public EmployeeGeneralPageViewModel General => GetOrCreateChild(ref _general);

        public EmployeeViewModel(EmployeeModel model) : base(model) { }

        /// <summary>
        /// Goes from the root page to its general section, so the text is a fixed prefix followed
        /// by that section's own string form.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Pracownik: {0}" ,General.General.ToString());
        }
    }
       
}
