/*
 * Keeps the signed-in account's details as process-wide static strings that any code can read or
 * overwrite; flag-like values such as IsEligibleForTrial and IsRefresh are strings too, so readers
 * must parse them, and every field starts as null.
 */
namespace Alvatec.InfiniteRunway
{
    public static class AuthClaims
    {
        public static string Username;
        public static string Callsign;
        public static string Email;
        public static string UserId;
        public static string LoginId;
        public static string SubscriptionName;
        public static string SubscriptionExpiry;
        public static string SubscriptionStatus;
        public static string SubscriptionId;
        public static string SubscriptionSource;
        public static string IsEligibleForTrial;
        public static string IsRefresh;
        public static string DiscourseUsername;
        public static string ShowDiscourseUsernameInGame;
        public static string VirtualOrganization;
        public static string Roles;
    }
}
