/*
 * Transaction status codes: the negative values are rejections, 0 (Unknown) is the default, 1 to
 * 10 cover the other states, and the two final accepted states sit apart at 1000 and 1001.
 */
namespace Zalledor.Data.Scripts.Interfaces.HomeBanking.Singles
{
    public enum eTransactionStatus
    {
        RejectedCancellationRequest = -2,
        Rejected = -1,
        Unknown = 0,
        AcceptedTechnicalValidation = 1,
        Received = 2,
        PartiallyAccepted = 3,
        Pending = 4,
        AcceptedCustomerProfile = 5,
        AcceptedSettlementInProcess = 6,
        AcceptedCancellationRequest = 7,
        AcceptedWithChange = 8,
        PartiallyAcceptedCancellationRequest = 9,
        PendingCancellationRequest = 10,
        Accepted = 1000,
        AcceptedSettlementCompleted = 1001,
    }
}
