/*
 * Shows the cached employees as read-only rows, optionally only the B2B ones, under two captions
 * that share one list. EmployeeListViewBase filters the list once, in its constructor, using the
 * model's GetB2BOnly flag. The two subclasses differ only in the text ToString returns.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.Helpers;
using Allaren.ViewModels.Common;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.Personel.EmployeeViewModels
{
    public class EmployeeItemView : ItemViewModel<EmployeeModel>
    {
        [UIListColumn(10)]
        [DisplayName("Nazwisko")]
        public string LastName => Entity.Nazwisko;

        [UIListColumn(14)]
        [DisplayName("Imię")]
        public string FirstName => Entity.Imie;

        [UIListColumn(18)]
        [DisplayName("PESEL")]
        public string Pesel => Entity.Pesel;

        [UIListColumn(22)]
        [DisplayName("Jednostka org.")]
        public string Department => Entity.DepartmentEntity?.Code + " - " + Entity.DepartmentEntity?.Name;

        [UIListColumn(26)]
        [DisplayName("Aktywny")]
        public bool Active => Entity.CzyAktywny;
    }

    /// <summary>The employees the model selects (B2B contractors only if it asks).</summary>
    public abstract class EmployeeListViewBase : BaseViewModel
    {
        protected EmployeeListViewBase(EmployeeModel model, object parent)
        {
            Items = CacheHelper<EmployeeModel>.GetList()
                .Where(i => !model.GetB2BOnly || i.B2b)
                .Select(i => new EmployeeItemView { Entity = i })
                .ToList();
        }

        [UILayout(0, 0, RowSizeMode = SizeMode.Fill)]
        [UILabel(Show = false)]
        [UIList(Editable = false, ReadOnly = true, ShowFind = true)]
        public List<EmployeeItemView> Items { get; }
    }

    public class PersonelDTAListView : EmployeeListViewBase
    {
        public PersonelDTAListView(EmployeeModel model, object parent) : base(model, parent) { }
        public override string ToString() => "Kadry";
    }

    public class PersonelECPListView : EmployeeListViewBase
    {
        public PersonelECPListView(EmployeeModel model, object parent) : base(model, parent) { }
        public override string ToString() => "Ewidencja czasu pracy";
    }
}
