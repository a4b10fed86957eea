// Stands in for Lidgren.Network's NetDeliveryMethod; values match the project's DeliveryMethod enum.
namespace Lidgren.Network
{
    /// <summary>
    /// A method plus a sequence channel gives the lane a message travels on: Unreliable is 1,
    /// UnreliableSequenced 2..33, ReliableUnordered 34, ReliableSequenced 35..66, ReliableOrdered 67..98.
    /// </summary>
    public enum NetDeliveryMethod : byte
    {
        Unknown = 0,
        Unreliable = 1,
        UnreliableSequenced = 2,
        ReliableUnordered = 34,
        ReliableSequenced = 35,
        ReliableOrdered = 67
    }
}
