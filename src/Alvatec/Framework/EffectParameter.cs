/*
 * Caches shader effect parameters in small structs so that values can be set without looking the
 * parameter up by name each time. Bind finds the parameter by name, checks its shape and gives it
 * a new float array padded to four floats per column. It then stores the binding in the effect's
 * Bindings table at the index from EffectBinding.GetIndex. Each setter writes straight into that
 * array and takes a fresh StateKey from the global EffectParameter.NextStateKey counter to mark
 * the value as changed. When the effect has no parameter of that name, the binding keeps a null
 * parameter and every setter does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Alvatec.Framework
{
    public struct AlvatecEffectParameter
    {
        /// <summary>
        /// The buffer holds 4 floats per column, and size counts bytes at 4 per float; rows enters
        /// neither. Example: a float3 bound with rows 3 and columns 1 gets 4 floats and size 16,
        /// and a 4x4 matrix gets 16 floats and size 64.
        /// </summary>
        public static void Bind(Effect source, string name, ref EffectBinding binding, EffectParameter parameter, int rows, int columns)
        {
            binding.parameter = parameter;
            binding.data = new float[4 * columns];
            binding.size = 4 * columns * 4;

            // Storing the binding in Bindings lets the static Set helpers find an already bound
            // parameter later.
            source.Bindings[EffectBinding.GetIndex(source, name)] = binding;
            // The parameter is handed the same array that the setters later write into through
            // binding.data.
            parameter.Data = binding.data;
        }

        /// <summary>
        /// A missing parameter is not an error: the binding is left untouched, so its setters stay
        /// no-ops.
        /// </summary>
        public static void BindVector(Effect source, string name, ref EffectBinding binding, int rows, int columns)
        {
            var parameter = source.Parameters[name];

            if (parameter != null)
            {
                // Vectors are checked with rows and columns crossed. BindVector called with rows 3
                // and columns 1 needs a parameter whose RowCount is 1 and ColumnCount is 3, unlike
                // BindMatrix below.
                if (parameter.RowCount != columns || parameter.ColumnCount != rows)
                    throw new InvalidCastException();

                Bind(source, name, ref binding, parameter, rows, columns);
            }
        }

        public static void BindMatrix(Effect source, string name, ref EffectBinding binding, int rows, int columns)
        {
            var parameter = source.Parameters[name];

            if (parameter != null)
            {
                // Matrices must match rows to RowCount and columns to ColumnCount exactly, or
                // InvalidCastException is thrown.
                if (parameter.RowCount != rows || parameter.ColumnCount != columns)
                    throw new InvalidCastException();

                Bind(source, name, ref binding, parameter, rows, columns);
            }
        }

        /// <summary>
        /// Binds a whole parameter rather than a float buffer, and parameter is assigned even when
        /// it is null. Object-class parameters pass whatever their type; all others must have
        /// exactly the given EffectParameterType.
        /// </summary>
        public static void Bind(Effect source, string name, ref EffectParameter parameter, EffectParameterType type)
        {
            parameter = source.Parameters[name];

            if (parameter != null && (parameter.ParameterClass != EffectParameterClass.Object && parameter.ParameterType != type))
                throw new InvalidCastException();
        }
    }

    /// <summary>
    /// binding is the only state, and Set does nothing until Bind has found the parameter.
    /// </summary>
    public struct AlvatecEffectParamInt
    {
        public EffectBinding binding;

        public void Bind(Effect source, string name)
        {
            AlvatecEffectParameter.BindVector(source, name, ref binding, 1, 1);
        }

        public void Set(int value)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                // Stores the integer's bit pattern in the first float slot instead of converting
                // it, so 3 is kept as the int bits of 3, not as 3.0f.
                unsafe
                {
                    fixed (float* src = binding.data)
                        *(int*)src = value;
                }

                // NextStateKey is global, so every set takes a new key even when the value did not
                // change.
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        /// <summary>
        /// One-off set by name: a GetIndex result of int.MaxValue means the name has no slot, and
        /// the call does nothing.
        /// </summary>
        public static void Set(Effect source, string name, int value)
        {
            int index = EffectBinding.GetIndex(source, name);

            if (index != int.MaxValue)
            {
                AlvatecEffectParamInt parameter = new AlvatecEffectParamInt();
                EffectBinding binding = source.Bindings[index];

                // A slot whose binding has no parameter is bound now, which allocates a buffer and
                // stores it in Bindings; otherwise the cached binding is reused so the same array
                // is written.
                if (binding.parameter == null)
                    parameter.Bind(source, name);
                else
                    parameter.binding = binding;

                parameter.Set(value);
            }
        }
    }

    public struct AlvatecEffectParamFloat
    {
        public EffectBinding binding;

        public void Bind(Effect source, string name)
        {
            AlvatecEffectParameter.BindVector(source, name, ref binding, 1, 1);
        }

        public void SetF(float value)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = value;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void Set(double value)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = (float)value;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public static void Set(Effect source, string name, float value)
        {
            int index = EffectBinding.GetIndex(source, name);

            if (index != int.MaxValue)
            {
                AlvatecEffectParamFloat parameter = new AlvatecEffectParamFloat();
                EffectBinding binding = source.Bindings[index];

                if (binding.parameter == null)
                    parameter.Bind(source, name);
                else
                    parameter.binding = binding;

                // There is no instance Set(float), so this float widens to double and goes through
                // Set(double); the round trip gives back the exact float.
                parameter.Set(value);
            }
        }
    }

    public struct AlvatecEffectParamVector2
    {
        /// <summary>
        /// Private here, unlike in the int, float and vector4 structs, so only Bind can fill it.
        /// </summary>
        EffectBinding binding;

        public void Bind(CommonEffect source, string name)
        {
            AlvatecEffectParameter.BindVector(source, name, ref binding, 2, 1);
        }

        public void SetF(ref Vector2 value)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = value.X;
                data[1] = value.Y;

                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetF(float x, float y)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = x;
                data[1] = y;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        /// <summary>
        /// Doubles are narrowed to float, so precision beyond about seven digits is lost:
        /// 16777217.0 is stored as 16777216.
        /// </summary>
        public void SetD(double x, double y)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = (float)x;
                data[1] = (float)y;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetD(ref Vector2D value)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = (float)value.X;
                data[1] = (float)value.Y;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }
    }

    public struct AlvatecEffectParamVector3
    {
        EffectBinding binding;

        public void Bind(CommonEffect source, string name)
        {
            AlvatecEffectParameter.BindVector(source, name, ref binding, 3, 1);
        }

        /// <summary>
        /// Writes x to all three components; the fourth padded float is never written by these
        /// setters and stays at the zero it was allocated with.
        /// </summary>
        public void Set3F(float x)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = x;
                data[1] = x;
                data[2] = x;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetF(float x, float y, float z)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = x;
                data[1] = y;
                data[2] = z;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetF(ref Vector3 value)
        {
            var parameter = binding.parameter;
            
            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = value.X;
                data[1] = value.Y;
                data[2] = value.Z;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetD(double x, double y, double z)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = (float)x;
                data[1] = (float)y;
                data[2] = (float)z;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetD(ref Vector3D value)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = (float)value.X;
                data[1] = (float)value.Y;
                data[2] = (float)value.Z;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }
    }

    public struct AlvatecEffectParamVector4
    {
        public EffectBinding binding;

        public void Bind(CommonEffect source, string name)
        {
            AlvatecEffectParameter.BindVector(source, name, ref binding, 4, 1);
        }

        /// <summary>
        /// Writes x to all four components.
        /// </summary>
        public void Set4F(float x)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = x;
                data[1] = x;
                data[2] = x;
                data[3] = x;

                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetF(float x, float y, float z, float w)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = x;
                data[1] = y;
                data[2] = z;
                data[3] = w;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetF(ref Vector4 value)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = value.X;
                data[1] = value.Y;
                data[2] = value.Z;
                data[3] = value.W;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        public void SetD(double x, double y, double z, double w)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = (float)x;
                data[1] = (float)y;
                data[2] = (float)z;
                data[3] = (float)w;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }

        /// <summary>
        /// Each component is narrowed to float in the same way as in the double overload above.
        /// </summary>
        public void SetD(ref Vector4D value)
        {
            var parameter = binding.parameter;

            if (parameter != null)
            {
                float[] data = binding.data;
                data[0] = (float)value.X;
                data[1] = (float)value.Y;
                data[2] = (float)value.Z;
                data[3] = (float)value.W;
                parameter.StateKey = EffectParameter.NextStateKey++;
            }
        }
    }
}
