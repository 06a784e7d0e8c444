using System;

namespace Allaren.KSeF.InvoiceStatus
{
    /// <summary>
    /// Processing status of one sent invoice; invoiceStatus is filled once a KSeF number is given.
    /// </summary>
    public class InvoiceStatusResponse
    {
        public DateTimeOffset timestamp { get; set; }
        public string referenceNumber { get; set; }
        public int processingCode { get; set; }
        public string processingDescription { get; set; }
        public string elementReferenceNumber { get; set; }
        public Invoicestatus invoiceStatus { get; set; }
    }

    public class Invoicestatus
    {
        public string invoiceNumber { get; set; }
        public string ksefReferenceNumber { get; set; }
        public DateTimeOffset? acquisitionTimestamp { get; set; }
    }
}
