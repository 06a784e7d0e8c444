/*
 * Maps a paged status reply: paging counters, a processing code with its description, and an
 * invoice status list whose elements are left untyped as object.
 */
using System;

namespace Allaren.KSeF.SessionActiveStatus
{
    public class SessionActiveStatusResponse
    {
        public DateTimeOffset timestamp { get; set; }
        public string referenceNumber { get; set; }
        public int numberOfElements { get; set; }
        public int pageSize { get; set; }
        public int pageOffset { get; set; }
        public int processingCode { get; set; }
        public string processingDescription { get; set; }
        public object[] invoiceStatusList { get; set; }
    }
}
