namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's Ray.
    /// </summary>
    public struct RayD
    {
        public Vector3D Position;
        public Vector3D Direction;

        public RayD(Vector3D position, Vector3D direction)
        {
            Position = position;
            Direction = direction;
        }
    }
}
