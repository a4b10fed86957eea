namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's Quaternion: (X, Y, Z) is the vector part, W the
    /// scalar part; a unit quaternion is a rotation.
    /// </summary>
    public struct QuaternionD
    {
        public double X;
        public double Y;
        public double Z;
        public double W;
    }
}
