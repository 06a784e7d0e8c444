using System.Collections.Generic;
using System.Linq;
using Allaren.DB.Entities;
using Allaren.Helpers;
using Allaren.Helpers.Extensions;
using Allaren.ViewModels.Common.Filters;

namespace Allaren.ViewModels.Reports
{
    public class DepartmentChangeReport : PersonelReport<DepartmentChangeItemView, Dblog>
    {
        protected override List<Dblog> GetEmployeeDataModels(int? employeeId, FilterModel filterModel)
        {
            var items = new List<Dblog>();
            if (!employeeId.HasValue)
                return items;

            // jsony
            var model = new Dblog
            {
                RecordId = employeeId,
                LogTableName = "EmployeeModel"
            };
            var dataset = HrDB.DbUnit<Dblog>.Repository.GetListFor(model);
            foreach (var logEntry in dataset)
            {
                logEntry.Model = " - brak -";
                var entityName = $"{CacheHelper.DbNamespace}.{model.LogTableName}";
                var data = JsonHelper.GetModel(logEntry.Data, entityName) as EmployeeModel;
                if (data != null)
                {
                    var dep = CacheHelper<Department>.Get(data.DepartmentId);
                    if (dep != null)
                        logEntry.Model = $"{dep.Code} - {dep.Name}";
                }
            }

            // grupujemy rekordy po nazwie jednostki (tej z json) i z każdej grupy wybieramy pierwszy wg danych json
            var selected = dataset.GroupBy(
                i => i.Model,
                (key, groupItems) => new { Items = groupItems.OrderBy(i => i.Data) });
            foreach (var g in selected)
                items.Add(g.Items.First());
            return items;
        }
    }
}
