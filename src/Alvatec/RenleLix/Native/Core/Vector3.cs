namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// Three values, one per landing gear leg (nose, left, right) or per axis.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int Count
        {
            get { return 3; }
        }

        public float this[int index]
        {
            get { return index == 0 ? X : index == 1 ? Y : Z; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
    }
}
