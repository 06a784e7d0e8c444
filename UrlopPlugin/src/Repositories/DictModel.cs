/*
 * A plain holder pairing a nullable integer ID with a string Value.
 */
using Zalledor.Data.DB.Tables;
using Zalledor.Data.DB;

namespace UrlopPlugin.Repositories
{
    public class DictModel
    {
        public int? ID { get; set; }
        public string Value { get; set; }
    }
}
