using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.Inputs
{
    /// <summary>
    /// The mouse as read once an update: where it points and how far the wheel turned since the last update.
    /// </summary>
    public class MouseDevice
    {
        int _lastWheel;

        public Vector2 Position { get; private set; }

        public int ScrollWheelOffset { get; private set; }

        public void Update(float dt)
        {
            MouseState state = Mouse.GetState();
            Position = new Vector2(state.X, state.Y);
            ScrollWheelOffset = state.ScrollWheelValue - _lastWheel;
            _lastWheel = state.ScrollWheelValue;
        }
    }
}
