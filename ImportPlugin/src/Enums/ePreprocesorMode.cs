using System.ComponentModel;

namespace ImportPlugin.Enums
{
    /// <summary>
    /// Określa sposób definicji wartości parameteru
    /// </summary>
    public enum ePreprocesorMode
    {
        /// <summary>
        /// Wartość stała
        /// </summary>
        [Description("Wartość")]
        ConstansValue = 1,
        /// <summary>
        /// Zapytanie SQL
        /// </summary>
        [Description("Zapytanie SQL")]
        SqlQuery = 2
    }
}
