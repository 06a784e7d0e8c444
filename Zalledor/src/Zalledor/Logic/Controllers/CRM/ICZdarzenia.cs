using System.ComponentModel.Composition;
using Zalledor.Data.DB;
using Zalledor.Internal.Enums;
using Zalledor.Logic.Attributes;
using Zalledor.Logic.DTO.CRM;

namespace Zalledor.Logic.Controllers.CRM
{
    /// <summary>
    /// The events (CRM).
    /// </summary>
    public interface ICZdarzenia : IController
    {
        /// <summary>
        /// Adds an event of the procedure for the logged-in user, in its first stage; returns its ID.
        /// </summary>
        int Dodaj(ZdarzenieNoweDTO zdarzenie);
        /// <summary>
        /// Adds an e-mail event of the logged-in user; one created without saving has ID 0.
        /// </summary>
        RecordInfo DodajMail(ZdarzenieMailNowyDTO mail);
    }

    [Export(typeof(IController))]
    [ControllerUrl("/CRM/Zdarzenia")]
    public class CZdarzenia : ICZdarzenia
    {
        public int Dodaj(ZdarzenieNoweDTO zdarzenie) =>
            DbManager.ExecuteScalar<int>("INSERT INTO tb_zdarzenia (zd_temat, zd_idprocedury, zd_idetapu, zd_idpracownika) VALUES ({0}, {1}, "
                + "(SELECT pe_id FROM tb_proceduryetapy WHERE pe_idprocedury = {1} ORDER BY pe_kolejnosc, pe_id LIMIT 1), {2}) RETURNING zd_id",
                zdarzenie.Temat, zdarzenie.IDProcedury, AllarenAppContext.UserID);
        public RecordInfo DodajMail(ZdarzenieMailNowyDTO mail) =>
            new RecordInfo(eDataType.Zdarzenie, mail.UtworzBezZapisu ? 0
                : DbManager.ExecuteScalar<int>("INSERT INTO tb_zdarzenia (zd_idpracownika) VALUES ({0}) RETURNING zd_id", AllarenAppContext.UserID));
    }
}
