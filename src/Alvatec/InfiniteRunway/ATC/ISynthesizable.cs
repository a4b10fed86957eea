/*
 * Declares a ToString overload that takes a bool named synthesizable.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    public interface ISynthesizable
    {
        string ToString(bool synthesizable);
    }
}
