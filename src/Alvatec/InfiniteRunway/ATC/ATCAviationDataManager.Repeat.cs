/*
 * Holds one static, abstract provider that reports whether soft and hard ghosting are allowed.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    public abstract class ATCAviationDataManager
    {
        public static ATCAviationDataManager AviationDataManger;

        public abstract bool CanSoftGhost { get; }

        public abstract bool CanHardGhost { get; }
    }
}
