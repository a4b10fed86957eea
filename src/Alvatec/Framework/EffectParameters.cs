/*
 * Typed wrappers that bind to one named parameter of a CommonEffect and write values into it. The
 * matrix structs copy an XNA Matrix or a MatrixD into the binding's float array as groups of four
 * slots, each group taken from one column of the source, then give the parameter a new state key.
 * The texture structs hold the bound EffectParameter, a sampler-slot index and a SamplerState: Set
 * stores the texture and remembers the sampler, and ApplyTo later copies that sampler into a
 * collection. Bind must run before any setter, since the setters do nothing while the parameter is
 * unbound. All are mutable structs, so binding and setting must go through the same stored
 * variable, not a copy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Full 4x4 layout: all sixteen slots are written. Reading down one column of value fills four
    /// consecutive slots, so data[0..3] is M11, M21, M31, M41, which is the transpose of the
    /// Matrix's row order.
    /// </summary>
    public struct AlvatecEffectParamMatrix44
    {
        /// <summary>
        /// Holds the parameter found by Bind and the float array the setters fill. Here data needs
        /// at least 16 floats, or the writes throw IndexOutOfRangeException.
        /// </summary>
        public EffectBinding binding;
        public void Bind(CommonEffect source, string name)
        {
            AlvatecEffectParameter.BindMatrix(source, name, ref binding, 4, 4);
        }
        public void SetF(ref Matrix value)
        {
            // An unbound or missing parameter turns the set into a silent no-op rather than an
            // error.
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = value.M11;
            data[1] = value.M21;
            data[2] = value.M31;
            data[3] = value.M41;
            data[4] = value.M12;
            data[5] = value.M22;
            data[6] = value.M32;
            data[7] = value.M42;
            data[8] = value.M13;
            data[9] = value.M23;
            data[10] = value.M33;
            data[11] = value.M43;
            data[12] = value.M14;
            data[13] = value.M24;
            data[14] = value.M34;
            data[15] = value.M44;
            // Filling data alone leaves the parameter's key unchanged. The fresh key from the
            // shared counter sets this write apart from earlier ones.
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
        /// <summary>
        /// Same layout as SetF. Each double is narrowed to float, so precision past float's roughly
        /// seven digits is lost, and values beyond float range become infinity.
        /// </summary>
        public void SetD(ref MatrixD value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = (float)value.M11;
            data[1] = (float)value.M21;
            data[2] = (float)value.M31;
            data[3] = (float)value.M41;
            data[4] = (float)value.M12;
            data[5] = (float)value.M22;
            data[6] = (float)value.M32;
            data[7] = (float)value.M42;
            data[8] = (float)value.M13;
            data[9] = (float)value.M23;
            data[10] = (float)value.M33;
            data[11] = (float)value.M43;
            data[12] = (float)value.M14;
            data[13] = (float)value.M24;
            data[14] = (float)value.M34;
            data[15] = (float)value.M44;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
    }
    /// <summary>
    /// Keeps three columns of the Matrix in twelve contiguous slots. The fourth column, M14 to M44,
    /// is dropped, while the fourth row, which holds translation M41 to M43 in XNA convention, is
    /// kept.
    /// </summary>
    public struct AlvatecEffectParamMatrix43
    {
        /// <summary>
        /// Unlike the other matrix structs, this binding is private, so only Bind and the setters
        /// reach it.
        /// </summary>
        EffectBinding binding;
        public void Bind(CommonEffect source, string name)
        {
            AlvatecEffectParameter.BindMatrix(source, name, ref binding,4,3);
        }
        public void SetF(ref Matrix value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = value.M11;
            data[1] = value.M21;
            data[2] = value.M31;
            data[3] = value.M41;
            data[4] = value.M12;
            data[5] = value.M22;
            data[6] = value.M32;
            data[7] = value.M42;
            data[8] = value.M13;
            data[9] = value.M23;
            data[10] = value.M33;
            data[11] = value.M43;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
        public void SetD(ref MatrixD value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = (float)value.M11;
            data[1] = (float)value.M21;
            data[2] = (float)value.M31;
            data[3] = (float)value.M41;
            data[4] = (float)value.M12;
            data[5] = (float)value.M22;
            data[6] = (float)value.M32;
            data[7] = (float)value.M42;
            data[8] = (float)value.M13;
            data[9] = (float)value.M23;
            data[10] = (float)value.M33;
            data[11] = (float)value.M43;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
    }
    /// <summary>
    /// Writes four groups of three values at stride four. Slots 3, 7, 11 and 15 are skipped and
    /// keep whatever they held, and the fourth row M41 to M44, the XNA translation, never reaches
    /// the parameter.
    /// </summary>
    public struct AlvatecEffectParamMatrix34
    {
        public EffectBinding binding;
        public void Bind(CommonEffect source, string name)
        {
            AlvatecEffectParameter.BindMatrix(source, name, ref binding, 3, 4);
        }
        public void SetF(ref Matrix value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            // The stride stays four although only three values are written: M12 goes to data[4],
            // not data[3]. The highest index written is 14, so data needs at least 15 floats.
            data[0] = value.M11;
            data[1] = value.M21;
            data[2] = value.M31;
            data[4] = value.M12;
            data[5] = value.M22;
            data[6] = value.M32;
            data[8] = value.M13;
            data[9] = value.M23;
            data[10] = value.M33;
            data[12] = value.M14;
            data[13] = value.M24;
            data[14] = value.M34;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
        public void SetD(ref MatrixD value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = (float)value.M11;
            data[1] = (float)value.M21;
            data[2] = (float)value.M31;
            data[4] = (float)value.M12;
            data[5] = (float)value.M22;
            data[6] = (float)value.M32;
            data[8] = (float)value.M13;
            data[9] = (float)value.M23;
            data[10] = (float)value.M33;
            data[12] = (float)value.M14;
            data[13] = (float)value.M24;
            data[14] = (float)value.M34;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
    }
    /// <summary>
    /// Writes only the upper-left 3x3, at stride four, into slots 0-2, 4-6 and 8-10. Slots 3 and 7
    /// and everything past 10 are left untouched.
    /// </summary>
    public struct AlvatecEffectParamMatrix33
    {
        public EffectBinding binding;
        public void Bind(CommonEffect source, string name)
        {
            AlvatecEffectParameter.BindMatrix(source, name, ref binding, 3, 3);
        }
        public void SetF(ref Matrix value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = value.M11;
            data[1] = value.M21;
            data[2] = value.M31;
            data[4] = value.M12;
            data[5] = value.M22;
            data[6] = value.M32;
            data[8] = value.M13;
            data[9] = value.M23;
            data[10] = value.M33;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
        public void SetD(ref MatrixD value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = (float)value.M11;
            data[1] = (float)value.M21;
            data[2] = (float)value.M31;
            data[4] = (float)value.M12;
            data[5] = (float)value.M22;
            data[6] = (float)value.M32;
            data[8] = (float)value.M13;
            data[9] = (float)value.M23;
            data[10] = (float)value.M33;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
    }
    /// <summary>
    /// Two groups of three, in slots 0-2 and 4-6. These are the first two columns of the upper 3x3
    /// (M11, M21, M31 and M12, M22, M32); the rest of value is ignored.
    /// </summary>
    public struct AlvatecEffectParamMatrix32
    {
        public EffectBinding binding;
        public void Bind(CommonEffect source, string name)
        {
            AlvatecEffectParameter.BindMatrix(source, name, ref binding, 3, 2);
        }
        public void SetF(ref Matrix value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = value.M11;
            data[1] = value.M21;
            data[2] = value.M31;
            data[4] = value.M12;
            data[5] = value.M22;
            data[6] = value.M32;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
        public void SetD(ref MatrixD value)
        {
            if (binding.parameter is not EffectParameter parameter)
                return;
            var data = binding.data;
            data[0] = (float)value.M11;
            data[1] = (float)value.M21;
            data[2] = (float)value.M31;
            data[4] = (float)value.M12;
            data[5] = (float)value.M22;
            data[6] = (float)value.M32;
            parameter.StateKey = EffectParameter.NextStateKey++;
        }
    }

    public struct AlvatecEffectParamTexture2D
    {
        /// <summary>
        /// Recorded by the setters only while a parameter is bound, and written out by ApplyTo.
        /// </summary>
        public SamplerState sampler;
        public EffectParameter parameter;
        public int slot;
        /// <summary>
        /// Looks up a Texture2D parameter by name and remembers the sampler slot. If the lookup
        /// leaves parameter null, later calls to Set do nothing, Get returns null and ApplyTo
        /// writes nothing.
        /// </summary>
        public void Bind(CommonEffect source, int slot, string name)
        {
            AlvatecEffectParameter.Bind(source, name, ref parameter, EffectParameterType.Texture2D);
            this.slot = slot;
        }
        public void SetHandle(GraphicsResourceHandle handle, SamplerState sampler)
        {
            if (parameter is not null)
            {
                // An invalid handle clears the texture instead of failing. ApplyTo then skips the
                // sampler, because Get returns null.
                parameter.SetValue(GraphicsResource.IsValidResourceHandle(handle) ? GraphicsResource.GetResourceFromHandle<Texture2D>(handle) : null);
                this.sampler = sampler;
            }
        }
        public void Set(Texture2D value, SamplerState sampler)
        {
            if (parameter is not null)
            {
                parameter.SetValue(value);
                // The sampler is replaced even when value is null, though ApplyTo will not use it
                // until a texture is set again.
                this.sampler = sampler;
            }
        }
        public Texture2D Get()
        {
            return parameter?.GetValueTexture2D();
        }
        /// <summary>
        /// The sampler is written only while a texture is set, so an empty parameter leaves
        /// samplers[slot] as it was. The slot is the index passed to Bind, for example 2 writes
        /// samplers[2].
        /// </summary>
        public void ApplyTo(SamplerStateCollection samplers)
        {
            if (Get() is not null)
                samplers[slot] = sampler;
        }
    }
    /// <summary>
    /// Same pattern as the Texture2D wrapper, but for volume textures and without a handle-based
    /// setter.
    /// </summary>
    public struct AlvatecEffectParamTexture3D
    {
        public SamplerState sampler;
        public EffectParameter parameter;
        public int slot;
        public void Bind(CommonEffect source, int slot, string name)
        {
            AlvatecEffectParameter.Bind(source, name, ref parameter, EffectParameterType.Texture3D);
            this.slot = slot;
        }
        public void Set(Texture3D value, SamplerState sampler)
        {
            if (parameter is not null)
            {
                // Passing null clears the texture but still replaces the stored sampler.
                parameter.SetValue(value);
                this.sampler = sampler;
            }
        }
        public Texture3D Get()
        {
            return parameter?.GetValueTexture3D();
        }
        public void ApplyTo(SamplerStateCollection samplers)
        {
            // No texture means no sampler write, which leaves any sampler already at this slot in
            // place.
            if (Get() is not null)
                samplers[slot] = sampler;
        }
    }
    /// <summary>
    /// Same pattern for cube textures: Bind requires a TextureCube parameter, and no handle-based
    /// setter exists.
    /// </summary>
    public struct AlvatecEffectParamTextureCube
    {
        public SamplerState sampler;
        public EffectParameter parameter;
        public int slot;
        public void Bind(CommonEffect source, int slot, string name)
        {
            AlvatecEffectParameter.Bind(source, name, ref parameter, EffectParameterType.TextureCube);
            this.slot = slot;
        }
        public void Set(TextureCube value, SamplerState sampler)
        {
            if (parameter is not null)
            {
                parameter.SetValue(value);
                this.sampler = sampler;
            }
        }
        public TextureCube Get()
        {
            return parameter?.GetValueTextureCube();
        }
        public void ApplyTo(SamplerStateCollection samplers)
        {
            // The sampler is copied only while a cube texture is present.
            if (Get() is not null)
                samplers[slot] = sampler;
        }
    }
}
