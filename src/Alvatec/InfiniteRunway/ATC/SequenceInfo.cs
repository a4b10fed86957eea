/*
 * Has no access modifier, so it is internal to its assembly; holds First and InSequence.
 */
using System.ComponentModel.DataAnnotations;

namespace Alvatec.InfiniteRunway.ATC
{
    enum SequenceInfo
    {
        First = 0,
        InSequence = 1
    }
}
