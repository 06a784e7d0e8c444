/*
 * Holds a downloaded invoice's content as a stream; only library code can set it, and callers just
 * read it.
 */
using System.IO;

namespace Allaren.KseF.Library.GetInvoice
{
    public class KSeFInvoiceContentData : IKSeFInvoiceContentData
    {
        private Stream invoiceContent;

        public Stream InvoiceContent { get => invoiceContent; internal set => invoiceContent = value; }
    }
}
