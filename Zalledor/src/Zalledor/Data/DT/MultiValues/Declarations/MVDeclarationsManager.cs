using System.Collections.Generic;
using System.Linq;
using Zalledor.Data.DB;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.DT.MultiValues.Declarations
{
    /// <summary>
    /// A custom field (multi-value) declared for a kind of records (mv.ts_multivals): its variable
    /// name and the column that holds its values (mvv.&lt;table&gt;_mv).
    /// </summary>
    public class MVDeclaration
    {
        public int ID { get; set; }
        public string VariableName { get; set; }
        public string DatabaseFieldName { get; set; }
    }

    public class MVDeclarationsManager
    {
        public static MVDeclarationsManager Instance { get; } = new MVDeclarationsManager();

        /// <summary>
        /// The custom fields declared for that kind of records (mvs_datatypefor: the kind's number);
        /// with an input type given, only the fields of that input type.
        /// </summary>
        public IEnumerable<MVDeclaration> GetDeclarationsForDataType(eDataType dataType, int? inputType)
        {
            const string sql = "SELECT mvs_id AS ID, mvs_nzmiennej AS VariableName, mvs_kolumna AS DatabaseFieldName FROM mv.ts_multivals WHERE mvs_datatypefor = {0}";
            return inputType == null
                ? DbManager.Execute<MVDeclaration>(sql, (int)dataType).ToList()
                : DbManager.Execute<MVDeclaration>(sql + " AND mvs_inputtype = {1}", (int)dataType, inputType.Value).ToList();
        }
    }
}
