using System;

namespace Alvatec.RenleLix.Native.Core.Physics
{
    /// <summary>
    /// The parts of the flight model's physics that update each frame.
    /// </summary>
    [Flags]
    public enum PhysicsUpdateFlags
    {
        None = 0,
        Forces = 1,
        Weights = 2,
        Contacts = 4,
        All = Forces | Weights | Contacts
    }
}
