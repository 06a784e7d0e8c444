using System.IO;
using System.Threading.Tasks;
using Allaren.KSeF.Authorization;
using Allaren.KSeF.Library;

namespace Allaren.KSeF.SendingInvoices
{
    /// <summary>
    /// Result of a status check; NumerKSeF and AcquisitionTime are meaningful only when IsCompleted
    /// is true, otherwise they may be empty or null.
    /// </summary>
    public interface IKSeFInvoiceData
    {
        /// <summary>
        /// Czy przesyłanie przebiegało pomyślnie?
        /// </summary>
        bool IsCompleted { get; }

        /// <summary>
        /// Numer KSeF przydzielony do przesłanego dokumentu
        /// Ważny tylko, gdy IsCompleted == true
        /// </summary>
        string NumerKSeF { get; }

        /// <summary>
        /// Czas przyjęcia wysłanego dokumentu
        /// Ważny tylko, gdy IsCompleted == true
        /// </summary>
        System.DateTime? AcquisitionTime { get; }
    }

    /// <summary>
    /// Sending is two steps: SendInvoiceAsync returns a processing token, and GetInvoiceStatusAsync
    /// is then polled with it until IsCompleted is true.
    /// </summary>
    public interface IKSeFSendingInvoicesService
    {
        /// <summary>
        /// Rozpoczyna proces wysyłania pojedynczej faktury do KSeF
        ///
        /// Uwaga: wymagana aktywna sesja - BeginInteractiveSessionAsync
        /// </summary>
        /// <param name="environmentType"></param>
        /// <param name="interactiveSessionToken">aktywna sesja</param>
        /// <param name="xmlDataStream">dane wejściowe</param>
        /// <returns></returns>
        Task<KSeFInvoiceProcessingToken> SendInvoiceAsync(
            KSeFInterfaceEnvironmentType environmentType,
            KSeFInteractiveSessionToken interactiveSessionToken,
            Stream xmlDataStream);

        /// <summary>
        /// Zwraca status przetwarzania pojedynczej faktury wysłanej do KSeF 
        /// </summary>
        /// <param name="interactiveSessionToken">aktywna sesja</param>
        /// <param name="processingToken">token przetwarzania</param>
        /// <returns></returns>
        Task<IKSeFInvoiceData> GetInvoiceStatusAsync(KSeFInteractiveSessionToken interactiveSessionToken, KSeFInvoiceProcessingToken processingToken);
    }
}
