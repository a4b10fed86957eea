/*
 * Roles with explicit numbers, so reordering the members keeps stored values intact. The values
 * are not contiguous: two are negative, zero is not a member, and gaps lie between 3 and 10,
 * between 14 and 41, and further on. A cast from an arbitrary int may therefore match no named
 * member.
 */
namespace RenleLix.Cloud.Models.DataTransfer
{
    public enum Role
    {
        CommunityStaff = -2,
        Developer = -1,
        Admin = 1,
        Moderator = 2,
        IFCStaff = 3,
        TrustLevel0 = 10,
        TrustLevel1 = 11,
        TrustLevel2 = 12,
        TrustLevel3 = 13,
        TrustLevel4 = 14,
        Beta = 41,
        Alpha = 43,
        Support = 46,
        RenleLixWomen = 47,
        AirportEditingManagers = 48,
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
        RestrictedAccess = 65,
        Diagnostics = 66,
        AirportEditors = 67,
        SceneryEditors = 68
    }
}
