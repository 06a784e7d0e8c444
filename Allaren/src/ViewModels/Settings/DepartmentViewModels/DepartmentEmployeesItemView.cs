/*
 * Row view of an employee in the department employee lists. Rows are grouped into active and
 * inactive by CzyAktywny. The Code and Name columns show surname and first name, and the group and
 * department columns join code and name with " - ".
 */
using System.ComponentModel;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.ViewModels.Common;
using Allaren.Helpers.Extensions;

namespace Allaren.ViewModels.Settings.DepartmentViewModels
{
    public class DepartmentEmployeesItemView : ItemViewModel<EmployeeModel>
    {
        [UIListColumn(10, GroupIndex = 0)]
        [DisplayName("Pracownicy")]
        public string Active { get => Entity.CzyAktywny ? "Aktywni" : "Nieaktywni"; }

        [UIListColumn(14)]
        [DisplayName("Nazwisko")]
        public string Code { get => Entity.Nazwisko; }

        [UIListColumn(18)]
        [DisplayName("Imię")]
        public string Name { get => Entity.Imie; }

        [UIListColumn(22, Hidden = true)]
        [DisplayName("Dział")]
        public string Group { get => Entity.DzialEntity?.GrCode + " - " + Entity.DzialEntity?.GrName; }

        [UIListColumn(26)]
        [DisplayName("Jednostka org.")]
        public string Department { get => Entity.DepartmentEntity?.Code + " - " + Entity.DepartmentEntity?.Name; }

        public override string ToString() => "Pracownik";
    }
}
