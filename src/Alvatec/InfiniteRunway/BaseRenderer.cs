using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The renderer of one control type.
    /// </summary>
    public class BaseRenderer
    {
        public Type ControlType { get; private set; }

        public BaseRenderer(Type controlType)
        {
            ControlType = controlType;
        }
    }
}
