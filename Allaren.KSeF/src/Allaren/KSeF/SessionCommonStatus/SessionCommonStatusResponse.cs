/*
 * Maps a paged status reply that carries an integer invoice status list and a upo string in
 * addition to the paging and processing fields.
 */
using System;

namespace Allaren.KSeF.SessionCommonStatus
{
    public class SessionCommonStatusResponse
    {
        public DateTimeOffset timestamp { get; set; }
        public string referenceNumber { get; set; }
        public int numberOfElements { get; set; }
        public int pageSize { get; set; }
        public int pageOffset { get; set; }
        public int processingCode { get; set; }
        public string processingDescription { get; set; }
        public int[] invoiceStatusList { get; set; }
        public string upo { get; set; }
    }
}
