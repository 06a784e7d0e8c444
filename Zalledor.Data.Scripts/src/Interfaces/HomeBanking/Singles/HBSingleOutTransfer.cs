/*
 * Describes one outgoing transfer: the client, source and destination parties and bank accounts,
 * the amount and its currency, a proposed date and flags. Status is read-only here, so only the
 * implementing type changes it; every other property can be set by callers.
 */
using System;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles
{
    public interface HBSingleOutTransfer
    {
        eOutStatus Status { get; }

        string Key { get; set; }
        int IDKlienta { get; set; }
        string ReferencjeKlienta { get; set; }
        string DestBankAccountIBAN { get; set; }
        string DestBankSWIFT { get; set; }
        string DestBankCountry { get; set; }
        eListKtoPlaci KtoPlaci { get; set; }
        string SourceFirmaName { get; set; }
        string SourceFirmaAddress { get; set; }
        string SourceFirmaPostalCode { get; set; }
        string SourceFirmaCity { get; set; }
        string DestFirmaName { get; set; }
        string DestFirmaAddress { get; set; }
        string DestFirmaPostalCode { get; set; }
        string DestFirmaCity { get; set; }
        string DestFirmaCountry { get; set; }
        string SourceBankAccountIBAN { get; set; }
        string SourceBankSWIFT { get; set; }
        string Description { get; set; }
        /// <summary>
        /// Value is expressed in Currency, while ValueInDefaultCurrency is a separate settable
        /// figure, so nothing in this interface keeps the two amounts in step.
        /// </summary>
        decimal Value { get; set; }
        string Currency { get; set; }
        decimal ValueInDefaultCurrency { get; set; }
        bool IsSplitPayment { get; set; }
        DateTime ProposedDate { get; set; }
        bool IsForeignTransfer { get; set; }

        /// <summary>
        /// Takes an int id and answers with a bool for this transfer.
        /// </summary>
        bool ContainsPlatnosc(int idPlatnosci);
    }
}
