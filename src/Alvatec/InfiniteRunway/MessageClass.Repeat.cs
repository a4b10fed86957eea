/*
 * Navigation has value 0, so unset fields read as Navigation.
 */
namespace Alvatec.InfiniteRunway
{
    public enum MessageClass
    {
        Navigation,
        Other,
    }
}
