// Stand-in for the customised MonoGame's array forms of Matrix.Multiply and Vector3.Length, Divide, Multiply, Transform and Subtract.
namespace Microsoft.Xna.Framework
{
    public static class VectorArrays
    {
        extension(Matrix)
        {
            /// <summary>result[i] = matrices[i] * matrix for the first count entries.</summary>
            public static void Multiply(Matrix[] matrices, Matrix matrix, Matrix[] result, int count)
            {
                for (int i = 0; i < count; i++)
                    Matrix.Multiply(ref matrices[i], ref matrix, out result[i]);
            }
        }

        extension(Vector3)
        {
            public static void Length(Vector3[] vectors, float[] result, int count)
            {
                for (int i = 0; i < count; i++)
                    result[i] = vectors[i].Length();
            }

            public static void Divide(Vector3[] vectors, float[] divisors, Vector3[] result, int count)
            {
                for (int i = 0; i < count; i++)
                    result[i] = vectors[i] / divisors[i];
            }

            public static void Multiply(Vector3[] vectors, double scale, Vector3[] result, int count)
            {
                for (int i = 0; i < count; i++)
                    result[i] = vectors[i] * (float)scale;
            }

            /// <summary>result[i] = vectors[i] transformed by matrices[i] for the first count entries.</summary>
            public static void Transform(Vector3[] vectors, Matrix[] matrices, Vector3[] result, int count)
            {
                for (int i = 0; i < count; i++)
                    result[i] = Vector3.Transform(vectors[i], matrices[i]);
            }

            public static void Subtract(Vector3[] vectors, ref Vector3 value, Vector3[] result, int count)
            {
                for (int i = 0; i < count; i++)
                    result[i] = vectors[i] - value;
            }
        }
    }
}
