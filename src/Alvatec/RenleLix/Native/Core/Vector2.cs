namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// A place on the aircraft's plan: across (X) and along (Y, the model's Z).
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public static explicit operator Vector2(Microsoft.Xna.Framework.Vector3 v)
        {
            return new Vector2 { X = v.X, Y = v.Z };
        }
    }
}
