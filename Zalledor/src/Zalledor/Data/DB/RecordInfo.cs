using System;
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
        /// <summary>
        /// The record from its text form "kind/key" (as ToString gives it).
        /// </summary>
        public RecordInfo(string text)
        {
            var parts = (text ?? throw new ArgumentNullException(nameof(text))).Split('/');
            if (parts.Length != 2 || !Enum.TryParse(parts[0], out eDataType dataType) || !int.TryParse(parts[1], out var id))
                throw new FormatException($"Niepoprawny rekord: {text}");
            DataType = dataType;
            ID = id;
        }

        public override string ToString() => DataType + "/" + ID;
    }
}
