/*
 * Maps a reply with a timestamp, a reference number and a processing code with its description.
 */
using System;

namespace Allaren.KSeF.SessionTerminate
{
    public class SessionTerminateResponse
    {
        public DateTimeOffset timestamp { get; set; }
        public string referenceNumber { get; set; }
        public int processingCode { get; set; }
        public string processingDescription { get; set; }
    }
}
