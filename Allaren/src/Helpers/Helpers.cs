using System.Collections.Generic;
using System.Linq;
using Allaren.DB;
using Allaren.DB.Entities;
using Allaren.HrDB;
using Zalledor;
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DT;

namespace Allaren.Helpers
{
    public static class CacheHelper
    {
        /// <summary>The namespace of the entities (Dblog names them by type name).</summary>
        public const string DbNamespace = "Allaren.DB.Entities";
    }

    /// <summary>
    /// The rows of an entity's table, read once and kept until the table is written.
    /// </summary>
    public static class CacheHelper<T> where T : BaseEntity, new()
    {
        private static List<T> s_list;

        public static List<T> GetList() => s_list ?? (s_list = DbUnit<T>.Repository.GetList());
        public static T Get(int? id) => id.HasValue ? GetList().FirstOrDefault(i => i.Id == id) : null;
        public static void Clear() => s_list = null;
    }

    /// <summary>The logged-in company of the app (Zalledor's context) as the module shows it.</summary>
    public static class SessionHelper
    {
        public static int? CurrentCompanyId => AllarenAppContext.CompanyID != 0 ? AllarenAppContext.CompanyID : (int?)null;

        public static string GetVersionInfo() => $"{ApplicationInfo.ProductName} {ApplicationInfo.AllarenBuildVersionWithPatchString}";

        public static string GetCompanyData()
        {
            var company = CurrentCompanyId.HasValue ? DTManager.Default.GetDT<IFirma>(CurrentCompanyId.Value) as DTFirma : null;
            return company?.Record.Nazwa ?? string.Empty;
        }
    }

    public static class SessionData
    {
        /// <summary>
        /// Drops the cached rows so that a screen opened next reads the database again.
        /// </summary>
        public static void UpdateData(bool onlyIfEmpty)
        {
            if (onlyIfEmpty)
                return;
            CacheHelper<EmployeeModel>.Clear();
            CacheHelper<Department>.Clear();
            CacheHelper<Dzial>.Clear();
            CacheHelper<Agreement>.Clear();
            CacheHelper<Payroll>.Clear();
            CacheHelper<Payment>.Clear();
        }
    }

    /// <summary>The records the open screens work on.</summary>
    public static class ParamsHelper
    {
        public static Department Department { get; set; }
    }
}
