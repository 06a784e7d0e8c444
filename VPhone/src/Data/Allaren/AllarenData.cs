/*
 * Keeps a cache of employees keyed by ID. Each refresh replaces the whole cache and then raises
 * EmployeesChanged, so listeners can re-read Employees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VPhone.Models;

namespace VPhone.Data.Allaren
{
    /// <summary>
    /// The Allaren data the program keeps at hand: the employees (by id).
    /// </summary>
    public class AllarenData : IAllarenData
    {
        private IDictionary<int, EmployeeListModel> _employees = new Dictionary<int, EmployeeListModel>();

        public event EventHandler EmployeesChanged;

        public IDictionary<int, EmployeeListModel> Employees => _employees;

        public void RefreshEmployees(bool onThread)
        {
            if (onThread)
                Task.Run(() => RefreshEmployees(false));
            else
            {
                // ToDictionary throws if two employees share an ID. Because the field is
                // reassigned rather than cleared, readers holding the old dictionary keep a
                // consistent copy.
                _employees = EmployeeRepository.GetList(null, null).ToDictionary(x => x.ID);
                // On the onThread path this event fires on a thread-pool thread.
                EmployeesChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
