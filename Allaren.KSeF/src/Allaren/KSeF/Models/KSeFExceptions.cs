/*
 * Models a JSON error response body and lets callers check it for a specific exception code and
 * get that detail's description.
 */
using System;
using System.Linq;

namespace Allaren.KseF.Models
{
    public class ExceptionDetail
    {
        public enum ExceptionCodes
        {
            InteractiveSessionClosed = 21324,
            NotAuthorized = 21304,
            TooManyRequests = 21401,
        }

        public int exceptionCode { get; set; }

        public string exceptionDescription { get; set; }

        /// <summary>
        /// The cast never fails, so a code like 99999 gives an unnamed enum value that matches none
        /// of the listed codes.
        /// </summary>
        public ExceptionCodes Code => (ExceptionCodes)exceptionCode;
    }

    public class ExceptionResponseData
    {
        public string serviceCtx { get; set; }

        public string serviceCode { get; set; }

        public string serviceName { get; set; }

        public DateTime timestamp { get; set; }

        public string referenceNumber { get; set; }

        public ExceptionDetail[] exceptionDetailList { get; set; }
    }

    public class ExceptionResponse
    {
        public ExceptionResponseData exception { get; set; }

        public bool HasExceptionCode(ExceptionDetail.ExceptionCodes code, out string details)
        {
            // A missing exception or a missing detail list gives false with details null; when
            // several entries match, the first one's description is returned.
            ExceptionDetail item = exception?.exceptionDetailList?.FirstOrDefault(x => x.Code == code);
            if (item != null)
            {
                details = item.exceptionDescription;
                return true;
            }

            details = null;
            return false;
        }
    }
}
