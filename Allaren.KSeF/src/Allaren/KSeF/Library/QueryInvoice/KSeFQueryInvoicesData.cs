/*
 * Result of an invoice query: the matching documents as an array of IKSeFDocumentData.
 */
using Allaren.KseF.Library.QueryInvoice;

namespace Allaren.KseF.Library.QueryInvoice
{
    public class KSeFQueryInvoicesData : IKSeFQueryInvoicesData
    {
        public IKSeFDocumentData[] Items { get; set; }
    }
}
