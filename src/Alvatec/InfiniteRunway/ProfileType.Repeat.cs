/*
 * Values Low 0, Medium 1, High 2 ascend in declaration order.
 */
namespace Alvatec.InfiniteRunway
{
    public enum ProfileType
    {
        Low,
        Medium,
        High
    }
}
