/*
 * Picker of employees to attach to the department given as ParentId. Candidates are cached
 * employees with no department. FillUsedIds collects the ids of the department's current
 * employees, and GetUpdateEntity stamps a chosen employee with ParentId so it can be saved.
 */
using System.Linq;
using FenraNix.UI.Annotations;
using Allaren.DB.Entities;
using Allaren.ViewModels.Common.Components;
using Allaren.Helpers;
using Allaren.Helpers.Extensions;
using Allaren.HrDB;

namespace Allaren.ViewModels.Settings.DepartmentViewModels
{
    [UIWindowLayout(MinWidth = 600, MinHeight = 400)]
    public class EmployeesGroupView : GroupViewComponent<DepartmentEmployeesItemView, EmployeeModel, EmployeeModel>
    {
        public EmployeesGroupView(int? parentId)
            : base(parentId)
        { }

        internal override void FillUsedIds()
        {
            // The query example carries only DepartmentId, set to the parent department.
            var employees = DbUnit<EmployeeModel>.Repository.GetListFor(new EmployeeModel { DepartmentId = ParentId });
            UsedIds = employees.Select(i => i.Id).ToList();
        }

        internal override void FillGroupList()
        {
            // Reads the cache, not the database, and keeps only employees whose DepartmentId is
            // null.
            GroupList = CacheHelper<EmployeeModel>.GetList().Where(i => !i.DepartmentId.HasValue).ToList();
        }

        internal override EmployeeModel GetUpdateEntity(DepartmentEmployeesItemView item)
        {
            var emp = item.Entity;
            // Mutates the row's entity in place, so the row's model already carries the new
            // department before anything is saved.
            emp.DepartmentId = ParentId;
            return emp;
        }

        public override string ToString() => "Wybierz pracownika";
    }
}
