/*
 * Status codes for outgoing transfers; 0, the default, is Waiting, and only Error is negative.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles
{
    public enum eOutStatus
    {
        Waiting = 0,
        Error = -1,
        Processed = 1,
        AddedToOther = 2,
        eOS_Reday_To_ExportToFile = 3,
        eOS_Exported_To_File = 4
    }
}
