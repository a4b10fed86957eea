/*
 * Aircraft light kinds. None is declared last with value 14, so the default value 0 is Navigation,
 * not None.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum LightType
    {
        Navigation,
        Beacon,
        Landing,
        Taxi,
        Strobes,
        Recognition,
        Wing,
        Logo,
        Cockpit,
        Cabin,
        Custom1,
        Custom2,
        Custom3,
        Custom4,
        None
    }
}
