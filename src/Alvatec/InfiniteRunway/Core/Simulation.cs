namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The switches set on the running simulation.
    /// </summary>
    public class Simulation
    {
        GameFlags flags;

        public void AddFlags(GameFlags value)
        {
            flags |= value;
        }

        public void RemoveFlags(GameFlags value)
        {
            flags &= ~value;
        }
    }
}
