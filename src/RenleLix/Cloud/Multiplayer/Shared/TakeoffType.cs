/*
 * Internal, since no access modifier is given: Departing = 0 and Pattern = 1.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    enum TakeoffType
    {
        Departing,
        Pattern,
    }
}
