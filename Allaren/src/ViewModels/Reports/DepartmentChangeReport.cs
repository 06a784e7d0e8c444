/*
 * Builds one employee's department history from the audit log. It fetches log entries recorded for
 * the employee's EmployeeModel and decodes each entry's JSON snapshot to find the department. It
 * writes "code - name" into the entry's Model field, then keeps only the entries where that text
 * changes from the previous one in date order.
 */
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
            // A missing employee id gives an empty list without any query.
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
                // Placeholder that stays when the JSON doesn't decode to an EmployeeModel or the
                // department isn't found in the cache.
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

            // wpisy wg daty; z każdej serii wpisów z tą samą jednostką (tej z json) wybieramy pierwszy, powrót do jednostki to nowy wiersz
            foreach (var logEntry in dataset.OrderBy(i => i.Date).ThenBy(i => i.Id))
                if (items.Count == 0 || items[items.Count - 1].Model != logEntry.Model)
                    items.Add(logEntry);
            return items;
        }
    }
}
