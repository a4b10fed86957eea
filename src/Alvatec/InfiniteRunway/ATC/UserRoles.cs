/*
 * Role identifiers with explicit, non-contiguous values; numbers are skipped, and the values are
 * not powers of two, so they cannot be combined as flags.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    public enum UserRoles
    {
        /// <summary>
        /// Numbering starts at 1, so default(UserRoles), which is 0, is no named member.
        /// </summary>
        Admin = 1,
        Moderator = 2,
        Staff = 3,
        /// <summary>
        /// Trust levels sit at 10 to 14, so level number equals value minus 10.
        /// </summary>
        TrustLevel0 = 10,
        TrustLevel1 = 11,
        TrustLevel2 = 12,
        TrustLevel3 = 13,
        TrustLevel4 = 14,
        Beta = 41,
        Alpha = 43,
        Support = 46,
        RenleLixWomen = 47,
        AirportEditing = 48,
        IFVARB = 49,
        Trainers = 50,
        Appeals = 52,
        ThirdPartyDevelopers = 53,
        Staging = 54,
        Recruiters = 55,
        Testers = 56,
        Supervisors = 57,
        Safeguarding = 58,
        WebStaging = 62,
        OpenBeta = 63,
        IFATC = 64,
        RestrictedAccess = 65
    }
}
