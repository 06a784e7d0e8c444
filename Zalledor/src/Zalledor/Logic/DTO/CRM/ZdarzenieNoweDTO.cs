namespace Zalledor.Logic.DTO.CRM
{
    /// <summary>
    /// A new event of a procedure (it starts in the procedure's first stage).
    /// </summary>
    public class ZdarzenieNoweDTO
    {
        public int IDProcedury { get; set; }
        public string Temat { get; set; }
    }
}
