/*
 * Turns the library's services into Demo-environment tasks: sending one invoice stream and
 * resolving its KSeF number, listing invoices in a date range, and reading one invoice's content
 * as text. Each public method opens its own interactive session from the given tax number and API
 * token. The listing and content methods retry session opening once per second while the failure
 * is a communication error. Between the send step and the status step, processing tokens travel as
 * XML strings made by the private serializer helpers.
 */
using Allaren.KSeF.Authorization;
using Allaren.KSeF.Library;
using Allaren.KSeF.SendingInvoices;
using Allaren.KseF.Library.GetInvoice;
using Allaren.KseF.Library.QueryInvoice;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Allaren.KseF
{
    public class KSeFWorker
    {
        /// <summary>
        /// The caller keeps ownership of the invoice stream, which this method does not dispose.
        /// The XML round trip between the two local functions shows that the token can be stored as
        /// text and resolved later with the same session.
        /// </summary>
        public async Task<string> SendInvoiceDemoWithSerialization(Stream invoice, string nip, string apiToken)
        {
            IKSeFAuthorizationService authorizationService = KSeFProvider.CreateAuthorizationService();
            IKSeFSendingInvoicesService invoicesService = KSeFProvider.CreateSendingInvoicesService();

            KSeFInteractiveSessionToken interactiveSessionToken = await authorizationService.BeginInteractiveSessionAsync(KSeFInterfaceEnvironmentType.Demo, nip, apiToken);

            async Task<string> SendAndSerializeAsync()
            {
                KSeFInvoiceProcessingToken processingToken = await invoicesService.SendInvoiceAsync(KSeFInterfaceEnvironmentType.Demo, interactiveSessionToken, invoice);
                return SerializeXml(processingToken);
            }

            async Task<string> GetKSeFNumberAsync(string processingToken)
            {
                var token = DeserializeXml<KSeFInvoiceProcessingToken>(processingToken);
                var invoiceData = await invoicesService.GetInvoiceStatusAsync(interactiveSessionToken, token);
                return invoiceData.NumerKSeF;
            }

            var serializedToken = await SendAndSerializeAsync();
            return await GetKSeFNumberAsync(serializedToken);
        }

        public async Task<KSeFQueryInvoicesData> GetInvoicesDemoAsync(string nip, string apiToken, DateTime dateFrom, DateTime dateTo)
        {
            KSeFInteractiveSessionToken interactiveSessionToken = null;
            // Only CommunicationError during session opening is retried, after a one-second pause
            // and with no retry limit. Any other exception, and any failure of the listing call
            // itself, propagates to the caller. Once a session exists, the loop returns on its
            // first pass past this block.
            while (true)
            {
                if (interactiveSessionToken == null)
                {
                    IKSeFAuthorizationService authorizationService = KSeFProvider.CreateAuthorizationService();
                    try
                    {
                        interactiveSessionToken = await authorizationService.BeginInteractiveSessionAsync(KSeFInterfaceEnvironmentType.Demo, nip, apiToken);
                    }
                    catch (KSeFException exc) when (exc.Kind == KSeFExceptionKind.CommunicationError)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                }
                IKSeFQueryInvoicesService quereyService = KSeFProvider.CreateQueryInvoicesService();
                return await quereyService.GetInvoicesListAsync(interactiveSessionToken, dateFrom, dateTo);
            }
        }

        /// <summary>
        /// Uses the same session retry loop as GetInvoicesDemoAsync, followed by one content
        /// download for the given reference number.
        /// </summary>
        public async Task<string> GetInvoiceContentDemoAsync(string nip, string apiToken, string referenceNumber)
        {
            KSeFInteractiveSessionToken interactiveSessionToken = null;
            while (true)
            {
                if (interactiveSessionToken == null)
                {
                    IKSeFAuthorizationService authorizationService = KSeFProvider.CreateAuthorizationService();
                    try
                    {
                        interactiveSessionToken = await authorizationService.BeginInteractiveSessionAsync(KSeFInterfaceEnvironmentType.Demo, nip, apiToken);
                    }
                    catch (KSeFException exc) when (exc.Kind == KSeFExceptionKind.CommunicationError)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                }
                IKSeFGetInvoiceContentService invoiceGetterService = KSeFProvider.GetInvoiceContentService();
                KSeFInvoiceContentData response = await invoiceGetterService.GetInvoiceContentAsync(interactiveSessionToken, referenceNumber);
                // The content stream is decoded as UTF-8 and disposed together with the reader
                // once the text is read.
                using (StreamReader reader = new StreamReader(response.InvoiceContent, Encoding.UTF8))
                {
                    return await reader.ReadToEndAsync();
                }
            }
        }

        /// <summary>
        /// Writes the object with XmlSerializer into memory and turns the bytes into a string with
        /// Encoding.Default. DeserializeXml reverses this with the same encoding, so the two must
        /// change together or the round trip no longer gives back the same bytes.
        /// </summary>
        private static string SerializeXml<T>(T obj)
        {
            XmlSerializer myXmlSerializer = new XmlSerializer(typeof(T)); ;

            using (MemoryStream myMemoryStream = new MemoryStream())
            {
                myXmlSerializer.Serialize(myMemoryStream, obj);                

                return Encoding.Default.GetString(myMemoryStream.ToArray());
            }
        }

        private static T DeserializeXml<T>(string value)
        {
            XmlSerializer myXmlSerializer = new XmlSerializer(typeof(T)); ;

            using (MemoryStream myMemoryStream = new MemoryStream(Encoding.Default.GetBytes(value)))
            {
                return (T)myXmlSerializer.Deserialize(myMemoryStream);
            }
        }

        private static string SerializeJson<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        private static T DeserializeJson<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
