/*
 * Log types for the IMD module; each value carries a display name and a log kind, and CommonError
 * is the only one marked as an exception.
 */
using Zalledor;
using System;

namespace ImportPlugin.Enums.Logs
{
    [AllarenLogModule("IMD")]
    [AllarenLogArguments(typeof(eDataImportLogTypeArgument))]
    public enum eDataImportLogType
    {
        [EnumDisplayName("Log")]
        [AllarenLogType(AllarenLogType.Log)]
        UnknownLog = 1,
        [EnumDisplayName("Error")]
        [AllarenLogType(AllarenLogType.Exception)]
        CommonError = 2,
        [EnumDisplayName("Info")]
        [AllarenLogType(AllarenLogType.Log)]
        CommonInfo = 3,
    }
}
