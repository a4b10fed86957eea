/*
 * Internal, since no access modifier is given: Landing = 0 and Option = 1.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    enum LandingType
    {
        Landing,
        Option,
    }
}
