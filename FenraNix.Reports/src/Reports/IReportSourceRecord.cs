namespace FenraNix.Reports
{
    /// <summary>
    /// The interface that provides information about the report source record.
    /// </summary>
    public interface IReportSourceRecord
    {
        /// <summary>
        /// Gets the record key.
        /// </summary>
        object Key { get; }
        /// <summary>
        /// Gets the record index.
        /// </summary>
        int Index { get; }
        /// <summary>
        /// Gets the record display text.
        /// </summary>
        string Display { get; }
        /// <summary>
        /// Gets the record model.
        /// </summary>
        object Model { get; }

        /// <summary>
        /// Gets the value of the property with the specified name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        object this[string propertyName] { get; }
    }
}
