/*
 * Shows one department-change log entry as a report row. The employee name columns read
 * EmployeeModel, and the date and department text come straight from the log entry. SetItemView
 * resolves the name of the user who made the change once and stores it in UserName.
 */
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;
using System;
using System.ComponentModel;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;

namespace Allaren.ViewModels.Reports
{
    public class DepartmentChangeItemView : ReportItemView<Dblog>
    {
        internal override void SetItemView()
        {
            // Looks the user up by the entry's UserId. The null-conditional on the next line
            // leaves UserName null when the lookup gives null.
            var userdt = (DTPracownik)DTManager.Default.GetDT<IPracownik>(Entity.UserId);
            UserName = userdt?.Record.ImieNazwisko;
        }

        /// <summary>
        /// GroupIndex 0 groups rows by "surname firstname", so each employee's changes are listed
        /// together.
        /// </summary>
        [UIListColumn(17, GroupIndex = 0)]
        [DisplayName("Osoba")]
        public string EmployeeGroup
        {
            get => $"{EmployeeModel.Nazwisko} {EmployeeModel.Imie}";
        }

        [UIListColumn(21, Hidden = true)]
        [DisplayName("Nazwisko")]
        public string EmployeeLastName
        {
            get => EmployeeModel.Nazwisko;
        }

        [UIListColumn(25, Hidden = true)]
        [DisplayName("Imię")]
        public string EmployeeFirstName
        {
            get => EmployeeModel.Imie;
        }

        [UIListColumn(29)]
        [DisplayName("Od dnia")]
        [UIDateTime(UIDateTimeType.Date)]
        public DateTime StartDate
        {
            get => Entity.Date;
        }

        [UIListColumn(34)]
        [DisplayName("Jednostka org.")]
        public string Department
        {
            // Entity.Model is not a model object here. DepartmentChangeReport overwrites it with
            // "code - name" text, or " - brak -" when the department can't be resolved.
            get => Entity.Model;
        }

        [UIListColumn(38)]
        [DisplayName("Kto zmieniał")]
        public string UserName { get; private set; }
    }
}
