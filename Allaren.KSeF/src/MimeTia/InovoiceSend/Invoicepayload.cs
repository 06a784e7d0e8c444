/*
 * Carries the invoice payload's type label and its body as a string.
 */
namespace MimeTia.InovoiceSend
{
    public class Invoicepayload
    {
        public string type { get; set; }
        public string invoiceBody { get; set; }
    }

}
