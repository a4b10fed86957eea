using System;

namespace Alvatec.Physics
{
    /// <summary>
    /// Raised by a wheel when it touches the ground.
    /// </summary>
    public class ContactEventArgs : EventArgs
    {
    }
}
