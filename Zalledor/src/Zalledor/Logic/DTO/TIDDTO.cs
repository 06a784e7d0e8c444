namespace Zalledor.Logic.DTO
{
    /// <summary>
    /// The kinds of records the API names (e.g. as the owner of an attachment).
    /// </summary>
    public enum TypDanychRekordu
    {
        Nieokreslony,
        Zdarzenie,
        PozycjaReklamacji
    }

    /// <summary>
    /// A record named by its kind and key.
    /// </summary>
    public class TIDDTO
    {
        public TypDanychRekordu DataType { get; set; }
        public int ID { get; set; }
    }
}
