/*
 * Values 0 to 3 name the statuses of a subscription still in effect, and every other status is
 * negative, from -1 down to -11, so a sign test separates the two groups. default(PurchaseStatus)
 * is ActiveWithAutoRenew.
 */
namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Represents the potential statuses of a subscription (in-app purchase) status.
    /// </summary>
    public enum PurchaseStatus {
        NonRenewingSubscription = 3,
        InGracePeriod = 2,
        ActiveWithoutAutoRenew = 1,
        ActiveWithAutoRenew = 0,
        PurchaseIssue = -1,
        ExpiredOutsideGraceInRetryPeriod = -2,
        ExpiredFromBilling = -3,
        FailureToAcceptPriceChange = -4,
        ProductUnavailable = -5,
        VoluntaryExpiration = -6,
        Upgraded = -7,
        RefundedDueToIssue = -8,
        Refunded = -9,
        ExpiredInRetry = -10,
        Paused = -11
    }
}
