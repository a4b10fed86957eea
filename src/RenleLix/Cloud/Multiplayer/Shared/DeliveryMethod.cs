/*
 * Delivery methods stored in a single byte, with explicit values that must stay within 0 to 255.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum DeliveryMethod : byte
    {
        Unknown = 0,
        Unreliable = 1,
        UnreliableSequenced = 2,
        ReliableUnordered = 34,
        ReliableSequenced = 35,
        ReliableOrdered = 67
    }
}
