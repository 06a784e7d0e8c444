/*
 * Register window listing department changes. SetItems asks DepartmentChangeReport for rows
 * matching the current filter and sorts them by StartDateBase. Delete is hidden.
 */
using System.Linq;
using FenraNix.UI;
using Allaren.DB.Entities;
using Allaren.ViewModels.Common.Filters;

namespace Allaren.ViewModels.Reports
{
    public class DepartmentChangeRegisterView : RegisterView<PersonelFilterView, FilterModel, DepartmentChangeItemView, Dblog>
    {
        public DepartmentChangeRegisterView()
            : base(
                headerCheckedFilter: false,
                headerSelectedKeyFilter: null
                )
        { }

        protected override void SetItems(FilterModel filterModel)
        {
            var report = new DepartmentChangeReport();
            Items = report.GetRegister(filterModel)
                .OrderBy(i => i.Entity?.StartDateBase)
                .ToList();
        }

        public override IUICommandStatus CanDeleteCommand() => UICommandStatus.UnavailableHidden;

        public override string ToString() => "Zmiany jednostki organizacyjnej";
    }
}
