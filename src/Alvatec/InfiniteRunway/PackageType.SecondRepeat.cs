/*
 * Six package kinds; Model is 0 and SharedLiveryFiles is 5.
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
        SharedLiveryFiles
    }
}
