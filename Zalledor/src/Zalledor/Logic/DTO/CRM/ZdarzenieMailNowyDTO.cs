namespace Zalledor.Logic.DTO.CRM
{
    /// <summary>
    /// A new e-mail event; with <see cref="UtworzBezZapisu"/> it is not saved, only opened.
    /// </summary>
    public class ZdarzenieMailNowyDTO
    {
        public bool UtworzBezZapisu { get; set; }
    }
}
