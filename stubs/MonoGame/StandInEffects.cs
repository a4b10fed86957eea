// Stand-in for the compiled effects and sprite fonts (.xnb) the content lacks: such an effect loads as a copy of
// MonoGame's BasicEffect, such a font as a blank one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads like ContentManager. An effect that is not in the content folder comes back as a
    /// plain copy of BasicEffect (position only, untransformed), whose first technique answers to
    /// t_DebugFallback, the technique CommonEffect falls back on; it has none of the shaders'
    /// parameters, which CommonEffect's bindings leave unset. A sprite font that is not there comes
    /// back blank: the printable ASCII characters, each half as wide as the pixel size its name
    /// gives (GlassFont10px: 10, else 12), drawn transparent.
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
            catch (ContentLoadException) when (typeof(T) == typeof(SpriteFont))
            {
                var graphics = (IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService));
                var size = Regex.Match(assetName, @"(\d+)px");
                int height = size.Success ? int.Parse(size.Groups[1].Value) : 12;
                var characters = Enumerable.Range(32, 95).Select(c => (char)c).ToList();
                var glyphs = characters.Select(c => new Rectangle(0, 0, 1, 1)).ToList();
                var cropping = characters.Select(c => new Rectangle(0, 0, height / 2, height)).ToList();
                var kerning = characters.Select(c => new Vector3(0, height / 2, 0)).ToList();
                var texture = new Texture2D(graphics.GraphicsDevice, 1, 1);
                texture.SetData(new[] { Color.Transparent });
                return (T)(object)new SpriteFont(texture, glyphs, cropping, characters, height, 0, kerning, '?');
            }
        }
    }
}
