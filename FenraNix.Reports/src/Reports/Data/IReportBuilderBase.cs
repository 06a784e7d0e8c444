namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Defines a methods that support a report source object builders.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IReportBuilderBase<out T>
    {
        /// <summary>
        /// Validates this instance.
        /// </summary>
        void Validate();
        /// <summary>
        /// Validates and returns an instance.
        /// </summary>
        /// <param name="validate"></param>
        /// <returns></returns>
        T Create(bool validate = true);
    }
}
