using System;

namespace Allaren.KseF.Library.QueryInvoice
{
    /// <summary>
    /// Obiekt KSeF wraz z metadanymi będący wynikiem procesu masowego pobrania faktur na podstawie wzorca zapytania.
    /// https://github.com/CIRFMF/ksef-docs/blob/main/ksef-api-2.0.md#58-faktury
    /// </summary>
    public interface IKSeFDocumentData
    {
    
        /// <summary>
        /// Znacznik czasu nadania dokumentowi numeru KSeF.
        /// </summary>
        DateTime AcquisitionTimestamp { get; }
        
        /// <summary>
        /// Identyfikator nadany przez system KSeF dokumentowi.
        /// </summary>
        string ReferenceNumber { get; }
        
        /// <summary>
        /// Numer faktury sprzedawcy, w kontekście którego wystawiono dokument.
        /// </summary>
        string IssuerInvoiceNumber { get; }
        
        /// <summary>
        /// Znacznik czasu wystawienia dokumentu.
        /// </summary>
        DateTime InvoicingDate { get; }
        
        /// <summary>
        /// Identyfikator NIP wystawcy faktury lub jej odbiorcy.
        /// </summary>
        string IssuedByOrToNip { get; }
        
        /// <summary>
        /// Nazwa wystawcy faktury lub jej odbiorcy.
        /// </summary>
        string IssuedByOrToName { get; }
        
        /// <summary>
        /// Wartość netto faktury.
        /// </summary>
        decimal NetValue { get; }
        
        /// <summary>
        /// Wartość VAT dokumentu.
        /// </summary>
        decimal VatValue { get; }
        
        /// <summary>
        /// Wartość brutto faktury.
        /// </summary>
        decimal GrossValue { get; }
    }
}
