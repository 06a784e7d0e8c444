/*
 * Mirrors a JSON error body: a wrapper with service context, timestamp, reference number and
 * numbered error details. Its Exception class hides System.Exception inside this namespace, so
 * code here must write System.Exception.
 */
using System;

namespace Allaren.KSeF.SessionTerminate
{
    public class SesstionTerminateException
    {
        public Exception exception { get; set; }
    }

    public class Exception
    {
        public string serviceCtx { get; set; }
        public string serviceCode { get; set; }
        public string serviceName { get; set; }
        public DateTimeOffset timestamp { get; set; }
        public string referenceNumber { get; set; }
        public Exceptiondetaillist[] exceptionDetailList { get; set; }
    }

    public class Exceptiondetaillist
    {
        public int exceptionCode { get; set; }
        public string exceptionDescription { get; set; }
    }
}
