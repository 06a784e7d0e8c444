namespace Zalledor.Logic.DTO.Media
{
    /// <summary>
    /// An attachment of a record (tb_zalaczniki).
    /// </summary>
    public class ZalacznikDTO
    {
        public int ID { get; set; }
        public string Nazwa { get; set; }
    }

    /// <summary>
    /// A new file attachment: its name, owner and content (Base64).
    /// </summary>
    public class ZalacznikPlikNowyDTO
    {
        public string Nazwa { get; set; }
        public TIDDTO Wlasciciel { get; set; }
        public string Zawartosc { get; set; }
    }
}
