using Microsoft.Xna.Framework.Input;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A key that went down or up this frame.
    /// </summary>
    public struct KeyEvent
    {
        public Keys Key;
        public KeyInputState State;

        public KeyEvent(Keys key, KeyInputState state)
        {
            Key = key;
            State = state;
        }
    }
}
