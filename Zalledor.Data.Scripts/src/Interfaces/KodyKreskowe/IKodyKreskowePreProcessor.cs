using System.Runtime.InteropServices;

namespace Zalledor.Data.Scripts.Interfaces.KodyKreskowe
{
    /// <summary>
    /// Interface preprocesora kodów paskowych
    /// </summary>
    [Guid("9D05EF72-D650-4C98-A2F3-2C611C303E09")]
    public interface IKodyKreskowePreProcessor
    {
        /// <summary>
        /// Metoda zwraca skonwertowany kod. Metoda powinna zwrócić oryginalny kod, jeżeli nie miała potrzeby go zmienić.
        /// </summary>
        /// <param name="kodWejsciowy">Kod oryginalny</param>
        /// <returns>Kod skonwertowany lub oryginalny</returns>
        string KonwertujKod(string kodWejsciowy);
    }
}
