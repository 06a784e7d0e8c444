using Zalledor.Data.DT;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// A record of a table.
    /// </summary>
    public interface ITableRecordDefinition
    {
        int ID { get; }
        RecordTID TID { get; }
    }
}
