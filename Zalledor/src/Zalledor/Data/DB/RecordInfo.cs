using Zalledor.Internal.Enums;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// Points at a record: its kind and key.
    /// </summary>
    public class RecordInfo
    {
        public eDataType DataType { get; }
        public int ID { get; }

        public RecordInfo(eDataType dataType, int id)
        {
            DataType = dataType;
            ID = id;
        }

        public override string ToString() => DataType + "/" + ID;
    }
}
