// Stand-in for the customised MonoGame's effect members: EffectPass.ApplyAlvatec, Effect.Bindings and EffectParameter's Data and state keys.
using System.Runtime.CompilerServices;
using Alvatec.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class EffectBindings
    {
        private static readonly ConditionalWeakTable<Effect, EffectBinding[]> bindings = new ConditionalWeakTable<Effect, EffectBinding[]>();

        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_Data")]
        private static extern object GetData(EffectParameter parameter);

        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "set_Data")]
        private static extern void SetData(EffectParameter parameter, object value);

        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_StateKey")]
        private static extern ulong GetStateKey(EffectParameter parameter);

        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "set_StateKey")]
        private static extern void SetStateKey(EffectParameter parameter, ulong value);

        [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "get_NextStateKey")]
        private static extern ulong GetNextStateKey(EffectParameter type);

        [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "set_NextStateKey")]
        private static extern void SetNextStateKey(EffectParameter type, ulong value);

        extension(EffectPass pass)
        {
            public void ApplyAlvatec() => pass.Apply();
        }

        extension(Effect effect)
        {
            public EffectBinding[] Bindings
            {
                get => bindings.TryGetValue(effect, out EffectBinding[] value) ? value : null;
                set => bindings.AddOrUpdate(effect, value);
            }
        }

        /// <summary>
        /// Stock MonoGame keeps these internal: it uploads a parameter's Data when its StateKey
        /// differs from the one last uploaded, so writes into a bound Data array reach the shader
        /// once StateKey is moved on.
        /// </summary>
        extension(EffectParameter parameter)
        {
            public object Data
            {
                get => GetData(parameter);
                set => SetData(parameter, value);
            }

            public ulong StateKey
            {
                get => GetStateKey(parameter);
                set => SetStateKey(parameter, value);
            }

            public static ulong NextStateKey
            {
                get => GetNextStateKey(null);
                set => SetNextStateKey(null, value);
            }
        }
    }
}
