namespace Alvatec.Physics
{
    /// <summary>
    /// A physics force of a given type; ForceType keeps its default until assigned.
    /// </summary>
    public class Force
    {
        public ForceType ForceType;

        /// <summary>
        /// Where the force acts and its value, both in the aircraft's local frame; fields, so
        /// that callers can set single components.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 Position;
        public Microsoft.Xna.Framework.Vector3 Value;

        public Force()
        {
        }
    }

}
