/*
 * Result of an invoice query: the matched documents as an array.
 */
namespace Allaren.KseF.Library.QueryInvoice
{
    public interface IKSeFQueryInvoicesData
    {
        IKSeFDocumentData[] Items { get; }
    }
}
