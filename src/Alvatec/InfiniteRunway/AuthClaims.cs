/*
 * Holds the short key strings used to name each claim about a user, covering identity, login,
 * subscription, forum account and role data. Callers read a key by its field name instead of
 * repeating the literal.
 */
namespace Alvatec.InfiniteRunway
{
    public static class AuthClaims
    {
        public static string Username = "us";
        public static string Callsign = "cs";

        public static string Email = "em";
        public static string UserId = "usi";

        public static string LoginId = "li";
        public static string SubscriptionName = "sn";
        public static string SubscriptionExpiry = "se";
        public static string SubscriptionStatus = "sst";
        public static string SubscriptionId = "si";
        public static string SubscriptionSource = "ss";
        public static string IsEligibleForTrial = "et";
        public static string IsRefresh = "isr";

        public static string DiscourseUsername = "du";
        public static string ShowDiscourseUsernameInGame = "sd";
        public static string DiscourseAvatarTemplate = "a";
        public static string VirtualOrganization = "vo";

        public static string Roles = "r";
    }
}
