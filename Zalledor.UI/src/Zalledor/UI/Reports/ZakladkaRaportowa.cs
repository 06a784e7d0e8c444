using System;
using System.Collections.Generic;

namespace Zalledor.Data.DB.Entity.Models
{
    /// <summary>
    /// Where a report page takes its content from: a list view of the company unit, or a view
    /// scheme.
    /// </summary>
    public enum ZakladkaRaportowaZrodloSzablonu
    {
        Lista,
        Widok
    }

    /// <summary>
    /// A report page (zakladka raportowa) of the main window: a list of a unit's view, or a view
    /// scheme; a row of tb_zakladkiraportowe, held by ListReportManager.Pages.
    /// </summary>
    public class ZakladkaRaportowa
    {
        public int ID { get; set; }
        public string Nazwa { get; set; }
        /// <summary>
        /// The view of the company unit the page lists.
        /// </summary>
        public string NazwaWidoku { get; set; }
        public string MenuId { get; set; }
        public Guid MenuGroupId { get; set; }
        public ZakladkaRaportowaZrodloSzablonu ZrodloSzablonuTyp { get; set; }
        public IList<int> ZrodloSchematyWidokuIds { get; set; } = new List<int>();
        public bool CzyDostepnaWTrybieCzytnika { get; set; }
        /// <summary>
        /// The users the page is for; empty is everybody.
        /// </summary>
        public IList<int> Uzytkownicy { get; set; } = new List<int>();

        public ZakladkaRaportowaUprawnienia GetPermissionValue() => new ZakladkaRaportowaUprawnienia(Uzytkownicy);
    }

    public class ZakladkaRaportowaUprawnienia
    {
        private readonly IList<int> m_users;

        public ZakladkaRaportowaUprawnienia(IList<int> users)
        {
            m_users = users ?? new List<int>();
        }

        public bool HasUser(int userId) => m_users.Count == 0 || m_users.Contains(userId);
    }
}
