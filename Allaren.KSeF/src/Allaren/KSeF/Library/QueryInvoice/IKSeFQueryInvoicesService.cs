/*
 * Invoice listing contract: fetches documents for a date range within an active interactive
 * session.
 */
using System;
using System.Threading.Tasks;
using Allaren.KSeF.Authorization;

namespace Allaren.KseF.Library.QueryInvoice
{
    public enum SubjectType
    {
        subject1,
        subject2,
        subject3,
        subjectAuthorized
    }

    public interface IKSeFQueryInvoicesService
    {
        /// <summary>
        /// Subject type, limit and offset are optional and default to null when omitted.
        /// </summary>
        Task<KSeFQueryInvoicesData> GetInvoicesListAsync(KSeFInteractiveSessionToken interactiveSessionToken, DateTime dateFrom, DateTime dateTo,
            SubjectType? subjectType = null , int? limitValue = null, int? offsetValue = null);

    }
}
