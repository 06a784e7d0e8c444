/*
 * Lists the arguments a data import log entry can carry. Each member pairs a Polish display label
 * with a log argument code that spells out the member's own name.
 */
using Zalledor;

namespace ImportPlugin.Enums.Logs
{
    public enum eDataImportLogTypeArgument
    {
        /// <summary>
        /// The argument code string matches the member name exactly, so renaming a member should
        /// keep its code in step.
        /// </summary>
        [EnumDisplayName("Wiersz")]
        [AllarenLogArgumentCode("RowId")]
        RowId,

        [EnumDisplayName("Numer etapu")]
        [AllarenLogArgumentCode("StageNumber")]
        StageNumber,

        [EnumDisplayName("Numer kroku")]
        [AllarenLogArgumentCode("StepNumber")]
        StepNumber,

        [EnumDisplayName("Metoda API")]
        [AllarenLogArgumentCode("StepMethodName")]
        StepMethodName,

        [EnumDisplayName("Wiadomość")]
        [AllarenLogArgumentCode("Message")]
        Message,
    }
}
