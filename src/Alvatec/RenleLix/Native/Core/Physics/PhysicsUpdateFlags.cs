namespace Alvatec.RenleLix.Native.Core.Physics
{
    /// <summary>
    /// The parts of the flight model's physics that update each frame.
    /// </summary>
    public enum PhysicsUpdateFlags
    {
        None,
        All
    }
}
