/*
 * Internal, since no access modifier is given: First = 0 and InSequence = 1.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    enum SequenceInfo
    {
        First,
        InSequence
    }
}
