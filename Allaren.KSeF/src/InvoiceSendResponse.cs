/*
 * Maps an invoice send reply; it is declared outside any namespace, so it is visible without a
 * using directive.
 */
using System;

public class InvoiceSendResponse
{
    public DateTimeOffset timestamp { get; set; }
    public string referenceNumber { get; set; }
    public int processingCode { get; set; }
    public string processingDescription { get; set; }
    public string elementReferenceNumber { get; set; }
}
