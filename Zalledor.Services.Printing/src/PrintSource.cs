using Zalledor.Data.DB;
using Zalledor.Internal.Enums;

namespace Zalledor.Services.Printing
{
    /// <summary>
    /// What a print task prints: a document (a file, a list as it is shown) or what a print
    /// template binds its fields to (a record, an object).
    /// </summary>
    public sealed class PrintSource
    {
        /// <summary>
        /// A PrintDocument, a RecordInfo or the object.
        /// </summary>
        public object Value { get; }

        public PrintSource(object value)
        {
            Value = value;
        }

        public static PrintSource CreateFilePrintSource(string fileName) => new PrintSource(PrintDocument.CreateFileDocument(fileName));
        public static PrintSource CreateRecordSource(eDataType dataType, int id) => new PrintSource(new RecordInfo(dataType, id));
        public static PrintSource CreateObjectSource(object value) => new PrintSource(value);
    }
}
