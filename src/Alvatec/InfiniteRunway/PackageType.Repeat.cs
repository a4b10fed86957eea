/*
 * Values run Model 0 to SharedLiveryFiles 5; reordering renumbers them.
 */
namespace Alvatec.InfiniteRunway
{
    public enum PackageType
    {
        Model,
        Livery,
        Sound,
        Configuration,
        Generic,
        SharedLiveryFiles,
    }
}
