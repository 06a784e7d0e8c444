namespace Zalledor.Data.DB.Custom
{
    /// <summary>
    /// The kind of a leased passenger car (tg_towary.ttw_leassamos_typ).
    /// </summary>
    public enum KHLeasingCarType
    {
        Brak,
        Spalinowe,
        Elektryczne
    }
}
