namespace Zalledor.Logic.DTO
{
    /// <summary>
    /// A record's key and code, e.g. for a pick list (columns "ID" and "Kod").
    /// </summary>
    public class RekordDTO
    {
        public int ID { get; set; }
        public string Kod { get; set; }

        public override string ToString() => Kod;
    }
}
