// Stand-in for the compiled effects and sprite fonts (.xnb) the content lacks: such an effect loads as a plain
// textured one (no light, no atmosphere), such a font as a blank one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads like ContentManager. An effect that is not in the content folder comes back as the
    /// stand-in effect: its one technique answers to t_DebugFallback, the technique CommonEffect
    /// falls back on, and it has six of the shaders' parameters, which CommonEffect binds by name:
    /// a vertex goes through u_m44World then u_m44ViewProjection (the renderer's camera-relative
    /// world and view-projection) and takes the colour of u_t2AlbedoSampler at its texture
    /// coordinate (scaled by u_v2TextureScale, moved by u_v2TextureOffset) times u_v4AlbedoColor.
    /// A sprite font that is not there comes back blank: the printable ASCII characters, each half
    /// as wide as the pixel size its name gives (GlassFont10px: 10, else 12), drawn transparent.
    /// </summary>
    public class StandInEffectContentManager : ContentManager
    {
        private const string VertexShader = @"uniform vec4 vs_uniforms_vec4[10];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
varying vec4 vTexCoord0;
void main()
{
	vec4 world = vec4(dot(vs_v0, vs_uniforms_vec4[0]), dot(vs_v0, vs_uniforms_vec4[1]), dot(vs_v0, vs_uniforms_vec4[2]), dot(vs_v0, vs_uniforms_vec4[3]));
	gl_Position = vec4(dot(world, vs_uniforms_vec4[4]), dot(world, vs_uniforms_vec4[5]), dot(world, vs_uniforms_vec4[6]), dot(world, vs_uniforms_vec4[7]));
	vTexCoord0 = vec4(vs_v1.xy * vs_uniforms_vec4[8].xy + vs_uniforms_vec4[9].xy, 0.0, 0.0);
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
";

        private const string PixelShader = @"uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
varying vec4 vTexCoord0;
void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * ps_uniforms_vec4[0];
}
";

        /// <summary>
        /// The stand-in effect in the compiled form MonoGame reads (MGFX 10 for OpenGL): its two
        /// constant buffers (the vertex shader's world, view-projection, texture scale and offset,
        /// the pixel shader's colour), its two shaders, its parameters and its technique.
        /// </summary>
        private static byte[] StandInEffectCode()
        {
            var code = new MemoryStream();
            using (var writer = new BinaryWriter(code))
            {
                writer.Write(Encoding.ASCII.GetBytes("MGFX"));
                writer.Write((byte)10);
                writer.Write((byte)0);
                writer.Write(0x53544e44);

                // Constant buffers: name, size, then each parameter's index and offset.
                writer.Write(2);
                writer.Write("vs_uniforms_vec4");
                writer.Write((short)160);
                writer.Write(4);
                foreach (int parameter in new[] { 0, 1, 2, 3 })
                {
                    writer.Write(parameter);
                    writer.Write((ushort)(parameter < 2 ? parameter * 64 : 128 + (parameter - 2) * 16));
                }
                writer.Write("ps_uniforms_vec4");
                writer.Write((short)16);
                writer.Write(1);
                writer.Write(4);
                writer.Write((ushort)0);

                // Shaders: stage, GLSL, samplers (type, texture and sampler slots, no state, name,
                // parameter), constant buffers, attributes (name, usage, index, location).
                writer.Write(2);
                writer.Write(false);
                writer.Write(PixelShader.Length);
                writer.Write(Encoding.ASCII.GetBytes(PixelShader));
                writer.Write((byte)1);
                writer.Write(new byte[] { 0, 0, 0, 0 });
                writer.Write("ps_s0");
                writer.Write((byte)5);
                writer.Write((byte)1);
                writer.Write((byte)1);
                writer.Write((byte)0);
                writer.Write(true);
                writer.Write(VertexShader.Length);
                writer.Write(Encoding.ASCII.GetBytes(VertexShader));
                writer.Write((byte)0);
                writer.Write((byte)1);
                writer.Write((byte)0);
                writer.Write((byte)2);
                writer.Write("vs_v0");
                writer.Write((byte)VertexElementUsage.Position);
                writer.Write((byte)0);
                writer.Write((short)0);
                writer.Write("vs_v1");
                writer.Write((byte)VertexElementUsage.TextureCoordinate);
                writer.Write((byte)0);
                writer.Write((short)0);

                // Parameters: class, type, name, semantic, annotations, rows, columns, elements,
                // members, then the initial values of a numeric one.
                writer.Write(6);
                var parameters = new (EffectParameterClass Class, EffectParameterType Type, string Name, byte Rows, byte Columns)[]
                {
                    (EffectParameterClass.Matrix, EffectParameterType.Single, "u_m44World", 4, 4),
                    (EffectParameterClass.Matrix, EffectParameterType.Single, "u_m44ViewProjection", 4, 4),
                    (EffectParameterClass.Vector, EffectParameterType.Single, "u_v2TextureScale", 1, 2),
                    (EffectParameterClass.Vector, EffectParameterType.Single, "u_v2TextureOffset", 1, 2),
                    (EffectParameterClass.Vector, EffectParameterType.Single, "u_v4AlbedoColor", 1, 4),
                    (EffectParameterClass.Object, EffectParameterType.Texture2D, "u_t2AlbedoSampler", 0, 0),
                };
                foreach (var parameter in parameters)
                {
                    writer.Write((byte)parameter.Class);
                    writer.Write((byte)parameter.Type);
                    writer.Write(parameter.Name);
                    writer.Write("");
                    writer.Write(0);
                    writer.Write(parameter.Rows);
                    writer.Write(parameter.Columns);
                    writer.Write(0);
                    writer.Write(0);
                    // Identity matrices, no texture offset, scale and colour one.
                    for (int i = 0; i < parameter.Rows * parameter.Columns; i++)
                        writer.Write(parameter.Class == EffectParameterClass.Matrix ? (i % 5 == 0 ? 1f : 0f) : parameter.Name == "u_v2TextureOffset" ? 0f : 1f);
                }

                // The technique: name, annotations, its pass (name, annotations, vertex and pixel
                // shader, no blend, depth or rasterizer state).
                writer.Write(1);
                writer.Write("t_DebugFallback");
                writer.Write(0);
                writer.Write(1);
                writer.Write("");
                writer.Write(0);
                writer.Write(1);
                writer.Write(0);
                writer.Write(new byte[] { 0, 0, 0 });
                writer.Write(Encoding.ASCII.GetBytes("MGFX"));
            }
            return code.ToArray();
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
                return (T)(object)new Effect(graphics.GraphicsDevice, StandInEffectCode());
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
