namespace VPhone.Data
{
    /// <summary>
    /// Which calls a history list shows: those of a user, a client and/or a client's person.
    /// </summary>
    public class HistoryFilter
    {
        public int? UserID { get; set; }
        public int? ClientID { get; set; }
        public int? ClientPersonID { get; set; }
    }
}
