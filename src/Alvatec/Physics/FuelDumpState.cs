namespace Alvatec.Physics
{
    /// <summary>
    /// Whether fuel is being dumped overboard.
    /// </summary>
    public enum FuelDumpState
    {
        None,
        Dumping
    }
}
