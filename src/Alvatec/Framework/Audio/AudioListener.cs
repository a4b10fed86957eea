/*
 * Holds a 3D audio listener's position, facing, up direction and velocity as settable vectors.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.Framework.Audio
{
    public class AudioListener
    {
        public AudioListener()
        {
            // Defaults place the listener at rest at the origin, facing Forward with Up upward.
            this.Forward = Vector3.Forward;
            this.Position = Vector3.Zero;
            this.Up = Vector3.Up;
            this.Velocity = Vector3.Zero;
        }

        public Vector3 Forward { get; set; } 
        public Vector3 Position { get; set; } 
        public Vector3 Up { get; set; } 
        public Vector3 Velocity { get; set; } 
    }
}
