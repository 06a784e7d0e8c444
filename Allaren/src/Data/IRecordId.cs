namespace Allaren.Data
{
    /// <summary>Identifies a record: its kind and its key.</summary>
    public interface IRecordId
    {
        /// <summary>The kind of the record.</summary>
        RecordType Type { get; }

        /// <summary>The record's key (its number when it has one).</summary>
        object Key { get; }

        /// <summary>The record's number, or null when its key is not a number.</summary>
        int? Id { get; }
    }

    /// <summary>Kinds of records of the module.</summary>
    public enum RecordType
    {
        Unknown = 0,
        Employee = 1,
        Department = 2,
        Agreement = 3,
        Payroll = 4,
        Payment = 5
    }
}
