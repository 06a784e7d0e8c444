/*
 * Top-level JSON body for sending an invoice, pairing hash data with the payload.
 */
namespace MimeTia.InovoiceSend
{
    public class InvoiceSendRequestJsonBody
    {
        /// <summary>
        /// Both parts are created up front so callers can set nested fields without null checks.
        /// </summary>
        public InvoiceSendRequestJsonBody()
        {
            invoiceHash = new Invoicehash();
            invoicePayload = new Invoicepayload();
        }
        public Invoicehash invoiceHash { get; set; }
        public Invoicepayload invoicePayload { get; set; }
    }

}
