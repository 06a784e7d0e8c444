/*
 * Describes one booked transfer with its account numbers, references, date, amount, currency
 * symbol and counterparty data. IDWaluty is the only read-only member, so its value comes from the
 * implementing type rather than from callers.
 */
using System;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles
{
    public interface HBSingleTransfer
    {
        string NumerNaszegoRachunku { get; set; }
        DateTime DataKsiegowania { get; set; }
        string ReferencjeKlienta { get; set; }
        string ReferencjeBanku { get; set; }
        string ReferencjeBankuAlt { get; set; }
        string SymbolWaluty { get; set; }
        decimal Kwota { get; set; }
        string IDWaluty { get; }
        string NumerRachunkuKlienta { get; set; }
        string NazwaKlienta { get; set; }
        string AdresKlienta { get; set; }
        string OpisPrzelewu { get; set; }
        string IDKlientaNiepewne { get; set; }
        string IDKlientaPewne { get; set; }
        /// <summary>
        /// Holds an eHBWplyw value of -1, 0 or 1.
        /// </summary>
        eHBWplyw Wplyw { get; set; }

    }
}
