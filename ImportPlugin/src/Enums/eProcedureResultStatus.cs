using System.ComponentModel;

namespace ImportPlugin.Enums
{
    /// <summary>
    /// Opisuje rezultat wykonania procedury składowanej
    /// </summary>
    public enum eProcedureResultStatus
    {
        /// <summary>
        /// Brak
        /// </summary>
        [Description("Brak")]
        Unkown = 0,
        /// <summary>
        /// Wykonano
        /// </summary>
        [Description("Wykonano")]
        Success = 1,
        /// <summary>
        /// Błąd
        /// </summary>
        [Description("Błąd")]
        Error = 2
    }
}
