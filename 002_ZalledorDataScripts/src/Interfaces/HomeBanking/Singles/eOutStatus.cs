namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles
{
    public enum eOutStatus
    {
        Waiting = 0,
        /// <summary>
        /// Error is the only negative value, so any value below zero means the transfer failed.
        /// </summary>
        Error = -1,
        Processed = 1,
        AddedToOther = 2
    }
}
