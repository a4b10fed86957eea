// Stand-in for the compiled effects (.xnb) the content lacks: such an effect loads as a copy of MonoGame's BasicEffect.
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads like ContentManager. An effect that is not in the content folder comes back as a
    /// plain copy of BasicEffect (position only, untransformed), whose first technique answers to
    /// t_DebugFallback, the technique CommonEffect falls back on; it has none of the shaders'
    /// parameters, which CommonEffect's bindings leave unset.
    /// </summary>
    public class StandInEffectContentManager : ContentManager
    {
        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "set_Name")]
        private static extern void SetName(EffectTechnique technique, string name);

        private sealed class StandInEffect : Effect
        {
            public StandInEffect(GraphicsDevice device) : base(new BasicEffect(device))
            {
                SetName(Techniques[0], "t_DebugFallback");
                CurrentTechnique = Techniques[0];
            }
        }

        public StandInEffectContentManager(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override T Load<T>(string assetName)
        {
            try
            {
                return base.Load<T>(assetName);
            }
            catch (ContentLoadException) when (typeof(T) == typeof(Effect))
            {
                var graphics = (IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService));
                return (T)(object)new StandInEffect(graphics.GraphicsDevice);
            }
        }
    }
}
