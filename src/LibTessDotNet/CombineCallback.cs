/*
 * This delegate takes a position, per-source data and matching weights, and returns one combined
 * object.
 */
namespace LibTessDotNet
{
    public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);
}
