/*
 * Describes which employees a register shows and applies it to the cached employee list; a null id
 * or OnlyActive false drops that condition. PersonelFilterView edits OnlyActive on its Model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.Helpers;

namespace Allaren.ViewModels.Common.Filters
{
    /// <summary>Which employees a register covers.</summary>
    public class FilterModel
    {
        public int? EmployeeId { get; set; }
        public int? DepartmentId { get; set; }
        public bool OnlyActive { get; set; }

        /// <summary>
        /// Example: DepartmentId 3 and OnlyActive true keep the active employees of department 3;
        /// with nothing set every cached employee is returned.
        /// </summary>
        public List<EmployeeModel> GetEmployees() => CacheHelper<EmployeeModel>.GetList()
            .Where(i => (EmployeeId == null || i.Id == EmployeeId) && (DepartmentId == null || i.DepartmentId == DepartmentId) && (!OnlyActive || i.CzyAktywny))
            .ToList();
    }

    /// <summary>The filter of a register, edited above its rows.</summary>
    public class FilterView<TFilterModel> where TFilterModel : new()
    {
        [Browsable(false)]
        [UIBrowsable(false)]
        public TFilterModel Model { get; } = new TFilterModel();
    }

    public class PersonelFilterView : FilterView<FilterModel>
    {
        [UILayout(0, 0)]
        [DisplayName("Tylko aktywni")]
        public bool OnlyActive { get => Model.OnlyActive; set => Model.OnlyActive = value; }
    }
}
