using System.IO;
using System.Threading.Tasks;
using Allaren.KSeF.Authorization;

namespace Allaren.KseF.Library.GetInvoice
{
    public interface IKSeFInvoiceContentData
    {
        /// <summary>
        /// The caller reads the XML from this stream.
        /// </summary>
        System.IO.Stream InvoiceContent { get; }
    }

    /// <summary>
    /// Downloads one invoice's XML by its KSeF number inside an active session.
    /// </summary>
    public interface IKSeFGetInvoiceContentService
    {
        /// <summary>
        /// Pozyskuje zawartość faktury w formacie xml na podstawie wartości nrKSeF
        /// </summary>
        Task<KSeFInvoiceContentData> GetInvoiceContentAsync(KSeFInteractiveSessionToken interactiveSessionToken, string referenceNumber);
    }
}
