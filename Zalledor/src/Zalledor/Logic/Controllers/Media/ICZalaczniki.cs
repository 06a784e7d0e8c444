using System;
using System.ComponentModel.Composition;
using Zalledor.Data.DB;
using Zalledor.Logic.Attributes;
using Zalledor.Logic.DTO.Media;

namespace Zalledor.Logic.Controllers.Media
{
    /// <summary>
    /// The attachments of records; contents travel as Base64.
    /// </summary>
    public interface ICZalaczniki : IController
    {
        /// <summary>
        /// The content of the attachment (Base64).
        /// </summary>
        string Zawartosc(int id);
        /// <summary>
        /// Adds a file to its owner; returns the new attachment's ID.
        /// </summary>
        int DodajPlik(ZalacznikPlikNowyDTO plik);
        void Usun(int id);
    }

    [Export(typeof(IController))]
    [ControllerUrl("/Media/Zalaczniki")]
    public class CZalaczniki : ICZalaczniki
    {
        public string Zawartosc(int id) => Convert.ToBase64String(DbManager.ExecuteScalar<byte[]>("SELECT za_zawartosc FROM tb_zalaczniki WHERE za_id = {0}", id) ?? new byte[0]);

        public int DodajPlik(ZalacznikPlikNowyDTO plik) =>
            DbManager.ExecuteScalar<int>("INSERT INTO tb_zalaczniki (za_typdanych, za_idwlasciciela, za_nazwa, za_zawartosc) VALUES ({0}, {1}, {2}, {3}) RETURNING za_id",
                (int)plik.Wlasciciel.DataType, plik.Wlasciciel.ID, plik.Nazwa, Convert.FromBase64String(plik.Zawartosc ?? string.Empty));

        public void Usun(int id) => DbManager.ExecuteNonQuery("DELETE FROM tb_zalaczniki WHERE za_id = {0}", id);
    }
}
