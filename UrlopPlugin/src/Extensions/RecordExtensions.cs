using Zalledor.Data.DB;
using Zalledor.Data.DT;

namespace UrlopPlugin.Extensions
{
    public static class RecordExtensions
    {
        /// <summary>
        /// The identity of the event with that ID.
        /// </summary>
        public static RecordTID CreateTID(this int zdarzenieId)
        {
            var table = TableInfoDeclaration.GetInfo(typeof(DTZdarzenie));
            return new RecordTID(table.DatabaseName, (int)(table.DataType ?? 0), zdarzenieId);
        }
    }
}
