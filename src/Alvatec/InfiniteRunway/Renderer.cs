/*
 * Collects each frame's draw calls into six queues, one per Type, and replays each queue with its
 * own rasterizer, blend and depth-stencil state. Clear must run at the start of every frame. It
 * creates the effects and instance buffer pools on first use, stores the device and shading data
 * the Draw methods need, and empties the queues, the material table and the scratch buffers. The
 * Batch methods then reserve a range in a queue through Push, register one material per command,
 * and fill each call with buffer handles, bounds, a camera-relative matrix and an absolute
 * position. GetAtmosphereUniforms maps world positions to aerial and attenuation colours by
 * 200-unit cells, with a cache that is emptied each frame.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Static, so every queue, scratch buffer, material and effect below is global state shared by
    /// all callers, and it is reset only by Clear.
    /// </summary>
    public static class Renderer
    {
        #region Constants

        /// <summary>
        /// Debug switches read by the Draw methods: when a flag is false its Draw method sets no
        /// state and draws nothing. drawOpaques gates both DrawOpaques and DrawPavements.
        /// </summary>
        public static bool drawTerrain = true;
        public static bool drawDecals = true;
        public static bool drawOpaques = true;
        public static bool drawTransparents = true;
        public static bool drawPostEffects = true;
        public static bool drawLights = true;

        #endregion

        #region Variables

        /// <summary>
        /// Stay null until the first Clear; every Draw method does nothing while either one is
        /// null.
        /// </summary>
        private static GraphicsDevice? device;
        private static ShadingData? shading;

        /// <summary>
        /// One queue per Type. Push routes calls to them by Type, Clear empties all six, and each
        /// Draw method culls, sorts and draws one of them.
        /// </summary>
        private static UberCallList opaqueCalls = new UberCallList(1024, Type.Opaque);
        private static UberCallList transparentCalls = new UberCallList(1024, Type.Transparent);
        private static UberCallList pavementCalls = new UberCallList(1024, Type.Pavement);
        private static UberCallList decalCalls = new UberCallList(1024, Type.Decal);
        private static UberCallList terrainCalls = new UberCallList(1024, Type.Terrain);
        private static UberCallList lightCalls = new UberCallList(1024, Type.Light);

        /// <summary>
        /// Scratch vertex buffers, indexed by GraphicsResourceHandle.Index, with the used length of
        /// each kept in userVertexCount. Inner arrays are created by NewScratchUserVertices and
        /// kept across frames; Clear resets only the counts, so the storage is reused.
        /// </summary>
        private static VertexPositionNormalColorTexture[][] userVertices = new VertexPositionNormalColorTexture[8][];
        private static int[] userVertexCount = new int[8];
        private static int[][] userIndices = new int[8][];
        private static int[] userIndexCount = new int[8];
        /// <summary>
        /// Number of scratch buffers handed out this frame. Clear sets both to zero, so a handle
        /// from an earlier frame points to a slot that may be handed out again.
        /// </summary>
        private static ushort userVertexBufferCount;
        private static ushort userIndexBufferCount;

        /// <summary>
        /// Replaced by EnsureCapacity when a larger capacity is requested.
        /// </summary>
        public static UberInstance[] instances = new UberInstance[1024];

        /// <summary>
        /// Point filtering with clamped addressing. Each NoMipmap variant matches its base state
        /// except for MaxMipLevel = 1.
        /// </summary>
        private static readonly SamplerState nearestClamp = new SamplerState
        {
            Filter = TextureFilter.Point,
            MaxAnisotropy = 1,
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
        };
        private static readonly SamplerState nearestClampNoMipmap = new SamplerState
        {
            Filter = TextureFilter.Point,
            MaxAnisotropy = 1,
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            MaxMipLevel = 1
        };
        /// <summary>
        /// LinearMipPoint filters linearly within a mip level and picks the nearest level between
        /// levels; Linear, used by the trilinear states below, also blends between levels.
        /// </summary>
        private static readonly SamplerState bilinearWrap = new SamplerState
        {
            Filter = TextureFilter.LinearMipPoint,
            MaxAnisotropy = 1,
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Wrap,
            AddressW = TextureAddressMode.Wrap,
        };
        private static readonly SamplerState bilinearWrapNoMipmap = new SamplerState
        {
            Filter = TextureFilter.LinearMipPoint,
            MaxAnisotropy = 1,
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Wrap,
            AddressW = TextureAddressMode.Wrap,
            MaxMipLevel = 1
        };
        private static readonly SamplerState bilinearClamp = new SamplerState
        {
            Filter = TextureFilter.LinearMipPoint,
            MaxAnisotropy = 1,
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
        };
        private static readonly SamplerState bilinearClampNoMipmap = new SamplerState
        {
            Filter = TextureFilter.LinearMipPoint,
            MaxAnisotropy = 1,
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            MaxMipLevel = 1
        };
        /// <summary>
        /// The Anisotropic2 variants differ from their base states only by MaxAnisotropy = 2.
        /// </summary>
        private static readonly SamplerState bilinearAnisotropic2Wrap = new SamplerState
        {
            Filter = TextureFilter.LinearMipPoint,
            MaxAnisotropy = 2,
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Wrap,
            AddressW = TextureAddressMode.Wrap,
        };
        private static readonly SamplerState bilinearAnisotropic2Clamp = new SamplerState
        {
            Filter = TextureFilter.LinearMipPoint,
            MaxAnisotropy = 2,
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
        };
        private static readonly SamplerState trilinearWrap = new SamplerState
        {
            Filter = TextureFilter.Linear,
            MaxAnisotropy = 1,
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Wrap,
            AddressW = TextureAddressMode.Wrap,
        };
        private static readonly SamplerState trilinearClamp = new SamplerState
        {
            Filter = TextureFilter.Linear,
            MaxAnisotropy = 1,
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
        };
        private static readonly SamplerState trilinearAnisotropic2Wrap = new SamplerState
        {
            Filter = TextureFilter.Linear,
            MaxAnisotropy = 2,
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Wrap,
            AddressW = TextureAddressMode.Wrap,
        };
        private static readonly SamplerState trilinearAnisotropic2Clamp = new SamplerState
        {
            Filter = TextureFilter.Linear,
            MaxAnisotropy = 2,
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp
        };

        /// <summary>
        /// Read-only accessors for the shared sampler instances, so every caller binds the same
        /// objects.
        /// </summary>
        public static SamplerState NearestClamp => nearestClamp;
        public static SamplerState NearestClampNoMipmap => nearestClampNoMipmap;
        public static SamplerState BilinearWrap => bilinearWrap;
        public static SamplerState BilinearWrapNoMipmap => bilinearWrapNoMipmap;
        public static SamplerState BilinearClamp => bilinearClamp;
        public static SamplerState BilinearClampNoMipmap => bilinearClampNoMipmap;
        public static SamplerState BilinearAnisotropic2Wrap => bilinearAnisotropic2Wrap;
        public static SamplerState BilinearAnisotropic2Clamp => bilinearAnisotropic2Clamp;
        public static SamplerState TrilinearWrap => trilinearWrap;
        public static SamplerState TrilinearClamp => trilinearClamp;
        public static SamplerState TrilinearAnisotropic2Wrap => trilinearAnisotropic2Wrap;
        public static SamplerState TrilinearAnisotropic2Clamp => trilinearAnisotropic2Clamp;

        /// <summary>
        /// currentFrame alternates between 0 and frameCount - 1, and every Draw call receives it.
        /// </summary>
        internal const int frameCount = 2;
        private static int currentFrame;
        /// <summary>
        /// Created on the first Clear, each from the vertex declaration of its matching instance
        /// struct, and then emptied at the start of every frame.
        /// </summary>
        internal static InstanceBufferPool opaqueInstanceBufferPool = null!;
        internal static InstanceBufferPool opaqueNonUniformScaleInstanceBufferPool = null!;
        internal static InstanceBufferPool transparentInstanceBufferPool = null!;
        internal static InstanceBufferPool transparentNonUniformScaleInstanceBufferPool = null!;
        /// <summary>
        /// CPU-side instance arrays with 1024 entries at the start. EnsureCapacity replaces them
        /// with new arrays, so their contents do not carry over.
        /// </summary>
        internal static OpaqueInstanceData[] opaqueInstanceData = new OpaqueInstanceData[1024];
        internal static OpaqueNonUniformScaleInstanceData[] opaqueNonUniformScaleInstanceData = new OpaqueNonUniformScaleInstanceData[1024];
        internal static TransparentInstanceData[] transparentInstanceData = new TransparentInstanceData[1024];
        internal static TransparentNonUniformScaleInstanceData[] transparentNonUniformScaleInstanceData = new TransparentNonUniformScaleInstanceData[1024];

        /// <summary>
        /// Captured in Clear when the effect is first loaded. A Batch call made before the first
        /// Clear would store the default handle.
        /// </summary>
        public static GraphicsResourceHandle UberEffectHandle { get; private set; }
        private static UberEffect uberEffect = null!;
        /// <summary>
        /// Each read clears the shared effect's Features before returning it, so callers start from
        /// an empty feature set. Reading the property again wipes any features set after an earlier
        /// read.
        /// </summary>
        public static UberEffect UberEffect
        {
            get
            {
                uberEffect.Features.Clear();
                return uberEffect;
            }
        }
        public static GraphicsResourceHandle SunEffectHandle { get; private set; }
        public static SunEffect SunEffect { get; private set; } = null!;
        public static GraphicsResourceHandle StarEffectHandle { get; private set; }
        /// <summary>
        /// The star effect is a SunEffect instance loaded from its own effect asset.
        /// </summary>
        public static SunEffect StarEffect { get; private set; } = null!;
        private static PostEffect postEffect = null!;
        public static GraphicsResourceHandle PostEffectHandle { get; private set; }

        /// <summary>
        /// Clears Features on every read, the same way UberEffect does.
        /// </summary>
        public static PostEffect PostEffect
        {
            get
            {
                postEffect.Features.Clear();
                return postEffect;
            }
        }

        /// <summary>
        /// Built from the constants below: X direct specular, Y direct diffuse, Z ambient specular,
        /// W ambient diffuse, giving (1, 0.28, 0.3, 0.06). The Batch methods for buildings and
        /// taxiways copy it into each material they register. It is a mutable static, so a change
        /// applies to materials registered afterwards.
        /// </summary>
        public static Vector4 reflectanceFactor = new Vector4(reflectanceDirectSpecular, reflectanceDirectDiffuse, reflectanceAmbientSpecular, reflectanceAmbientDiffuse);
        public const float reflectanceDirectSpecular = 1;
        public const float reflectanceDirectDiffuse = 0.28f;
        public const float reflectanceAmbientSpecular = 0.3f;
        public const float reflectanceAmbientDiffuse = 0.06f;

        /// <summary>
        /// Packs gloss 0.11, occlusion 1 and metal 0.11764 into XYZ, with W left at 0.
        /// </summary>
        public static Vector4 instrumentGlossOcclusionMetalFactor = new Vector4(instrumentGlossFactor, instrumentOcclusionFactor, instrumentMetalFactor, 0);
        public const float instrumentGlossFactor = 0.11f;
        public const float instrumentOcclusionFactor = 1;
        public const float instrumentMetalFactor = 0.11764f;
        private const float intensity = 2.5f;

        /// <summary>
        /// Emissive colour of 2.5 on each RGB channel with alpha 1.
        /// </summary>
        internal static Vector4 DefaultEmissiveColor = new Vector4(intensity, intensity, intensity, 1);

        public static float[] GlossExponents = new float[3] { 7, 11, 14 };

        /// <summary>
        /// Output buffers filled by Atmosphere.ComputeAerial. GetAtmosphereUniforms reads only
        /// element 0 of each.
        /// </summary>
        private static Vector3D[] AerialColors = new Vector3D[2];
        private static Vector3D[] AttenuationColors = new Vector3D[2];
        /// <summary>
        /// Cell coordinates of the last computed atmosphere uniform. ClearShadingParams sets them
        /// to int.MaxValue so that the first lookup of a frame does not match.
        /// </summary>
        private static int lastAtmospherePositionX;
        private static int lastAtmospherePositionY;
        private static int lastAtmospherePositionZ;

        /// <summary>
        /// Cache keyed by integer cell coordinates stored in a Vector3. The cells are measured from
        /// the camera, so Clear empties the cache every frame: after the camera moves, the same key
        /// covers a different place in the world.
        /// </summary>
        private static Dictionary<Vector3, AtmosphereUniform> atmosphereUniformsCache = new Dictionary<Vector3, AtmosphereUniform>();
        private static AtmosphereUniform lastAtmosphereUniforms;

        /// <summary>
        /// Material table. Calls refer to an entry through UberCall.MaterialIndex. Clear resets
        /// materialCount to 0, and RegisterMaterial grows the array by half when it is full.
        /// </summary>
        internal static UberEffectMaterial[] materials = new UberEffectMaterial[1024];
        private static int materialCount;

        #endregion

        #region Per Frame Operations

        /// <summary>
        /// Must run before any Push, Batch or Draw call in a frame. It resets all per-frame state
        /// and creates the GPU resources that later calls depend on.
        /// </summary>
        public static void Clear(GraphicsDevice device, ShadingData shading)
        {
            // The frame starts on the sky's colour where the camera looks: the sky pass only adds the sun.
            device.Clear(InfiniteRunwayCore.Instance.Atmosphere.SkyColor);
            // The cached uniforms are keyed by cells measured from the camera, so entries from the
            // previous frame cannot be reused.
            atmosphereUniformsCache.Clear();

            // Each pool is created once, on the first frame, and is emptied on every frame after
            // that.
            if (opaqueInstanceBufferPool is null)
            {
                opaqueInstanceBufferPool = new InstanceBufferPool(OpaqueInstanceData.VertexDeclaration);
            }
            opaqueInstanceBufferPool.Clear();
            if (opaqueNonUniformScaleInstanceBufferPool is null)
            {
                opaqueNonUniformScaleInstanceBufferPool = new InstanceBufferPool(OpaqueNonUniformScaleInstanceData.VertexDeclaration);
            }
            opaqueNonUniformScaleInstanceBufferPool.Clear();
            if (transparentInstanceBufferPool is null)
            {
                transparentInstanceBufferPool = new InstanceBufferPool(TransparentInstanceData.VertexDeclaration);
            }
            transparentInstanceBufferPool.Clear();
            if (transparentNonUniformScaleInstanceBufferPool is null)
            {
                transparentNonUniformScaleInstanceBufferPool = new InstanceBufferPool(TransparentNonUniformScaleInstanceData.VertexDeclaration);
            }
            transparentNonUniformScaleInstanceBufferPool.Clear();

            // The prefix increment runs before the modulo: from 0 it gives 1 % 2 = 1, and from 1
            // it gives 2 % 2 = 0. The value alternates 0, 1, 0 over successive frames.
            currentFrame = ++currentFrame % frameCount;

            // The effects are loaded from content only on the first Clear. Their handles are
            // stored at the same time, so the Batch methods that run later in the frame can store
            // UberEffectHandle in each call.
            var content = InfiniteRunwayGame.Instance.Content;
            if (uberEffect is null)
            {
                uberEffect = new UberEffect("Aircraft.fx", content.Load<Effect>(@"Scenery\1.0\Effects\Aircraft"));
                UberEffectHandle = uberEffect.Handle;
            }
            if (SunEffect is null)
            {
                SunEffect = new SunEffect("Sun.fx", content.Load<Effect>(@"Scenery\1.0\Effects\Sun"));
                SunEffectHandle = SunEffect.Handle;
            }
            if (StarEffect is null)
            {
                StarEffect = new SunEffect("Star.fx", content.Load<Effect>(@"Scenery\1.0\Effects\Star"));
                StarEffectHandle = StarEffect.Handle;
            }
            if (postEffect is null)
            {
                postEffect = new PostEffect("Post.fx", content.Load<Effect>(@"Scenery\1.0\Effects\Post"));
            }

            // The Draw methods read these fields later in the frame and do nothing until they are
            // set.
            Renderer.device = device;
            Renderer.shading = shading;

            opaqueCalls.Clear();
            transparentCalls.Clear();
            pavementCalls.Clear();
            decalCalls.Clear();
            terrainCalls.Clear();
            lightCalls.Clear();

            // Resets the last atmosphere cell so that uniforms computed for last frame's camera
            // are not reused.
            ClearShadingParams();

            // Only the counts are reset. The scratch arrays and the material array keep their
            // storage for reuse.
            materialCount = 0;
            userVertexBufferCount = 0;
            userIndexBufferCount = 0;
            // userVertexCount is always resized together with userVertices, so both arrays have
            // the same length and one loop bound covers both.
            for (var i = 0; i < userVertices.Length; ++i)
            {
                userVertexCount[i] = 0;
            }
            for (var i = 0; i < userIndices.Length; ++i)
            {
                userIndexCount[i] = 0;
            }
        }

        /// <summary>
        /// Reserves count vertices in the scratch buffer named by handle and returns the offset of
        /// the first one. When the buffer is too small it grows to 1.5 times the length needed. For
        /// example, with 5 of 8 used, a push of 6 needs 11, the buffer grows to 16 and the method
        /// returns 5. Array.Resize replaces the array, so call GetUserVertices after pushing.
        /// </summary>
        public static int PushUserVertex(GraphicsResourceHandle handle, int count)
        {
            var index = handle.Index;
            var length = userVertexCount[index] + count;
            if (length > userVertices[index].Length)
            {
                Array.Resize(ref userVertices[index], (int)(length * 1.5));
            }
            var startIndex = userVertexCount[index];
            userVertexCount[index] = length;
            return startIndex;
        }

        /// <summary>
        /// Same reserve-and-grow scheme as PushUserVertex, applied to the index buffer named by
        /// handle. Fetch the array again with GetUserIndices after a push, because growing replaces
        /// it.
        /// </summary>
        public static int PushUserIndex(GraphicsResourceHandle handle, int count)
        {
            var index = handle.Index;
            var length = userIndexCount[index] + count;
            if (length > userIndices[index].Length)
            {
                Array.Resize(ref userIndices[index], (int)(length * 1.5));
            }
            var startIndex = userIndexCount[index];
            userIndexCount[index] = length;
            return startIndex;
        }

        /// <summary>
        /// Returns the live backing array. It is longer than the used count, and a later push can
        /// replace it.
        /// </summary>
        public static VertexPositionNormalColorTexture[] GetUserVertices(GraphicsResourceHandle handle) => userVertices[handle.Index];

        public static int[] GetUserIndices(GraphicsResourceHandle handle) => userIndices[handle.Index];

        /// <summary>
        /// Takes the next free slot and grows both slot arrays once the count reaches their length.
        /// With 8 slots, the eighth call takes index 7 and the count becomes 8, so both arrays grow
        /// to 12 before a ninth call. A slot whose array survived from an earlier frame is reused,
        /// and only an empty slot gets a new array of 8 vertices.
        /// </summary>
        public static GraphicsResourceHandle NewScratchUserVertices()
        {
            var index = userVertexBufferCount++;
            if (userVertexBufferCount >= userVertices.Length)
            {
                var length = (int)(userVertexBufferCount * 1.5);
                Array.Resize(ref userVertices, length);
                Array.Resize(ref userVertexCount, length);
            }
            if (userVertices[index] is null)
            {
                userVertices[index] = new VertexPositionNormalColorTexture[8];
            }
            return new GraphicsResourceHandle(index, 0);
        }

        /// <summary>
        /// Same slot scheme as NewScratchUserVertices, applied to the scratch index buffers.
        /// </summary>
        public static GraphicsResourceHandle NewScratchUserIndices()
        {
            var index = userIndexBufferCount++;
            if (userIndexBufferCount >= userIndices.Length)
            {
                var length = (int)(userIndexBufferCount * 1.5);
                Array.Resize(ref userIndices, length);
                Array.Resize(ref userIndexCount, length);
            }
            if (userIndices[index] is null)
            {
                userIndices[index] = new int[8];
            }
            return new GraphicsResourceHandle(index, 0);
        }

        /// <summary>
        /// Each padded label is followed by the queue's own text, so the six lines line up.
        /// </summary>
        public static void ToString(StringBuilder builder)
        {
            builder.Append("Opaque      :");
            opaqueCalls.ToString(builder);
            builder.Append("Transparent :");
            transparentCalls.ToString(builder);
            builder.Append("Pavement    :");
            pavementCalls.ToString(builder);
            builder.Append("Decal       :");
            decalCalls.ToString(builder);
            builder.Append("Terrain     :");
            terrainCalls.ToString(builder);
            builder.Append("Light       :");
            lightCalls.ToString(builder);
        }

        /// <summary>
        /// Reserves count calls in the queue for type and returns that queue. The Batch methods
        /// read the queue's Index as the first slot of the reserved range. A value outside the enum
        /// returns null, which the Batch methods do not expect.
        /// </summary>
        public static UberCallList? Push(Type type, int count)
        {
            switch (type)
            {
                case Type.Opaque:
                    opaqueCalls.Push(count);
                    return opaqueCalls;
                case Type.Transparent:
                    transparentCalls.Push(count);
                    return transparentCalls;
                case Type.Decal:
                    decalCalls.Push(count);
                    return decalCalls;
                case Type.Terrain:
                    terrainCalls.Push(count);
                    return terrainCalls;
                case Type.Pavement:
                    pavementCalls.Push(count);
                    return pavementCalls;
                case Type.Light:
                    lightCalls.Push(count);
                    return lightCalls;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Any array whose length is not greater than capacity is replaced with a new array of
        /// exactly capacity entries. Existing entries are dropped, so this must run before the
        /// arrays are filled.
        /// </summary>
        internal static void EnsureCapacity(int capacity)
        {
            if (capacity >= instances.Length)
            {
                instances = new UberInstance[capacity];
            }
            if (capacity >= opaqueInstanceData.Length)
            {
                opaqueInstanceData = new OpaqueInstanceData[capacity];
            }
            if (capacity >= opaqueNonUniformScaleInstanceData.Length)
            {
                opaqueNonUniformScaleInstanceData = new OpaqueNonUniformScaleInstanceData[capacity];
            }
            if (capacity >= transparentInstanceData.Length)
            {
                transparentInstanceData = new TransparentInstanceData[capacity];
            }
            if (capacity >= transparentNonUniformScaleInstanceData.Length)
            {
                transparentNonUniformScaleInstanceData = new TransparentNonUniformScaleInstanceData[capacity];
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Every Draw method follows the same order: set the device states, cull the queue, sort
        /// it, then draw the sorted keys from a start index to an end index. Draw needs the sorted
        /// key count, which exists only after Sort.
        /// </summary>
        public static void DrawOpaques()
        {
            if (!(shading is null) && !(device is null) && drawOpaques)
            {
                // Opaque geometry overwrites the target and draws only front faces under
                // counter-clockwise culling. The depth-stencil state comes from the shading data.
                device.RasterizerState = RasterizerState.CullCounterClockwise;
                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = shading.MarkStencilOutsideAircraft;
                opaqueCalls.Cull();
                opaqueCalls.Sort();
                opaqueCalls.Draw(shading.RenderProj, currentFrame, 0, opaqueCalls.sortedKeyCount, false);
            }
        }

        public static void DrawTransparents()
        {
            if (!(shading is null) && !(device is null) && drawTransparents)
            {
                device.RasterizerState = RasterizerState.CullCounterClockwise;
                device.BlendState = shading.AlphaBlendState;
                // Transparent calls test depth but do not write it. The sorted order decides
                // which transparent ends up on top.
                device.DepthStencilState = DepthStencilState.DepthRead;
                transparentCalls.Cull();
                transparentCalls.Sort();
                transparentCalls.Draw(shading.RenderProj, currentFrame, 0, transparentCalls.sortedKeyCount, false);
            }
        }

        /// <summary>
        /// Splits the sorted pavement keys into two ranges. The first range is drawn with the
        /// pavement stencil state and the second with the markings stencil state.
        /// </summary>
        public static void DrawPavements()
        {
            if (!(shading is null) && !(device is null) && drawOpaques)
            {
                pavementCalls.Cull();
                pavementCalls.Sort();
                var features = new UberEffectFeatureCollection();
                var length = pavementCalls.sortedKeyCount;
                var count = 0;
                // The scan stops at the first key whose Output is ColorPBR or above, so the sort
                // must place lower outputs first. For sorted outputs (low, low, ColorPBR,
                // ColorPBR), count ends at 2: the first Draw covers keys 0 to 2 and the second
                // covers 2 to 4. If no key reaches ColorPBR, the second range is empty.
                for (; count < length; ++count)
                {
                    var key = pavementCalls.sortedKeys[count];
                    // One feature collection is reused, and SetKey loads each key's features so
                    // its Output can be compared.
                    features.SetKey(key.features);
                    if (features.Output >= EffectFeature.Output.ColorPBR)
                    {
                        break;
                    }
                }
                device.RasterizerState = RasterizerState.CullCounterClockwise;
                device.BlendState = shading.AlphaBlendState;
                device.DepthStencilState = shading.ReadStencilAirportPavementsInside;
                pavementCalls.Draw(shading.RenderProj, currentFrame, 0, count, true);
                // The states are set again before the second range, because the first Draw may
                // have changed them.
                device.RasterizerState = RasterizerState.CullCounterClockwise;
                device.BlendState = shading.AlphaBlendState;
                device.DepthStencilState = shading.ReadStencilAirportMarkingsInside;
                pavementCalls.Draw(shading.RenderProj, currentFrame, count, length, false);
            }
        }

        public static void DrawDecals()
        {
            if (!(shading is null) && !(device is null) && drawDecals)
            {
                device.RasterizerState = RasterizerState.CullCounterClockwise;
                device.BlendState = shading.AlphaBlendState;
                device.DepthStencilState = shading.TestStencilNone;
                decalCalls.Cull();
                decalCalls.Sort();
                decalCalls.Draw(shading.RenderProj, currentFrame, 0, decalCalls.sortedKeyCount, false);
            }
        }

        public static void DrawTerrain()
        {
            if (!(shading is null) && !(device is null) && drawTerrain)
            {
                device.RasterizerState = RasterizerState.CullCounterClockwise;
                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = shading.TerrainDepthStencilState;
                terrainCalls.Cull();
                terrainCalls.Sort();
                terrainCalls.Draw(shading.RenderProj, currentFrame, 0, terrainCalls.sortedKeyCount, false);
            }
        }

        public static void DrawLights()
        {
            if (!(shading is null) && !(device is null) && drawLights)
            {
                // Light geometry is drawn with both faces and additive blending, so overlapping
                // lights add up instead of hiding each other.
                device.RasterizerState = RasterizerState.CullNone;
                device.BlendState = shading.AdditiveBlendState;
                device.DepthStencilState = shading.TestStencilRead;
                lightCalls.Cull();
                lightCalls.Sort();
                lightCalls.Draw(shading.RenderProj, currentFrame, 0, lightCalls.sortedKeyCount, false);
            }
        }

        #endregion

        #region Reflectance Factors

        /// <summary>
        /// Scales XYZ by the atmosphere's light intensity and W by the daylight ambient
        /// attenuation. With intensity 2 and attenuation 0.5, reflectanceFactor becomes (2, 0.56,
        /// 0.6, 0.03). The from value is read and never written.
        /// </summary>
        public static void TerrainReflectanceFactor(ref Vector4 from, out Vector4 to)
        {
            var atmosphere = InfiniteRunwayCore.Instance.Atmosphere;
            to.X = (float)(from.X * atmosphere.LightIntensity);
            to.Y = (float)(from.Y * atmosphere.LightIntensity);
            to.Z = (float)(from.Z * atmosphere.LightIntensity);
            to.W = from.W * (float)atmosphere.DaylightAmbientAttenuation;
        }

        /// <summary>
        /// Differs from the terrain factor by halving Z and multiplying W by 300. With intensity 1
        /// and attenuation 1, (1, 0.28, 0.3, 0.06) becomes (1, 0.28, 0.15, 18).
        /// </summary>
        public static void ReflectanceFactorHigh(ref Vector4 from, out Vector4 to)
        {
            var atmosphere = InfiniteRunwayCore.Instance.Atmosphere;
            to.X = (float)(from.X * atmosphere.LightIntensity);
            to.Y = (float)(from.Y * atmosphere.LightIntensity);
            to.Z = (float)(from.Z * atmosphere.LightIntensity * 0.5);
            to.W = (float)(from.W * 300.0) * (float)atmosphere.DaylightAmbientAttenuation;
        }

        /// <summary>
        /// Scales XYZ the same way as the terrain factor and multiplies W by 150, so an ambient
        /// diffuse value of 0.06 becomes 9 at full attenuation.
        /// </summary>
        public static void ReflectanceFactorLow(ref Vector4 from, out Vector4 to)
        {
            var atmosphere = InfiniteRunwayCore.Instance.Atmosphere;

            var configuration = atmosphere.Configuration;
            to.X = (float)(from.X * atmosphere.LightIntensity);
            to.Y = (float)(from.Y * atmosphere.LightIntensity);
            to.Z = (float)(from.Z * atmosphere.LightIntensity);
            to.W = from.W * 150 * (float)atmosphere.DaylightAmbientAttenuation;
        }

        #endregion

        #region Atmosphere Uniforms

        /// <summary>
        /// Per-key atmosphere result. attenuation carries the attenuation colour in XYZ and a
        /// highlight strength in W.
        /// </summary>
        public struct AtmosphereUniform
        {
            public Vector3 aerial;
            public Vector4 attenuation;
        }

        /// <summary>
        /// Setting the last cell to int.MaxValue makes the next GetAtmosphereUniforms call compute
        /// or look up its first position instead of reusing stale data.
        /// </summary>
        private static void ClearShadingParams()
        {
            lastAtmospherePositionX = int.MaxValue;
            lastAtmospherePositionY = int.MaxValue;
            lastAtmospherePositionZ = int.MaxValue;
        }

        /// <summary>
        /// Fills uniforms[0..keyCount) from positions[0..keyCount). Positions in the same 200-unit
        /// cell relative to the camera share one result. A lookup first checks the last computed
        /// cell, then the per-frame cache, and only then asks the atmosphere for a new value.
        /// </summary>
        internal static void GetAtmosphereUniforms(Vector3[] positions, AtmosphereUniform[] uniforms, int keyCount, Type type)
        {
            Vector3 vector;
            vector.X = 0;
            vector.Y = 0;
            vector.Z = 0;
            var cameraPosition = InfiniteRunwayCore.Instance.ShadingData.cameraPositionD;
            var atmosphere = InfiniteRunwayCore.Instance.Atmosphere;
            const double cellSize = 200;
            for (var i = 0; i < keyCount; ++i)
            {
                // Casting to int truncates toward zero. A point 450 units from the camera lands in
                // cell 2, and one at -150 lands in cell 0, so cell 0 is 400 units wide on each
                // axis.
                var px = (int)((positions[i].X - cameraPosition.X) / cellSize);
                var py = (int)((positions[i].Y - cameraPosition.Y) / cellSize);
                var pz = (int)((positions[i].Z - cameraPosition.Z) / cellSize);
                if (px == lastAtmospherePositionX && py == lastAtmospherePositionY && pz == lastAtmospherePositionZ)
                {
                    // Consecutive positions in the same cell skip both the dictionary lookup and
                    // the atmosphere computation.
                    uniforms[i] = lastAtmosphereUniforms;
                }
                else
                {
                    vector.X = px;
                    vector.Y = py;
                    vector.Z = pz;
                    // On a hit, TryGetValue writes straight into uniforms[i], and the last-cell
                    // values stay unchanged. On a miss it writes the default, which the
                    // computation below overwrites.
                    if (atmosphereUniformsCache.TryGetValue(vector, out uniforms[i]))
                    {
                        continue;
                    }

                    lastAtmospherePositionX = px;
                    lastAtmospherePositionY = py;
                    lastAtmospherePositionZ = pz;

                    // The computation uses the absolute position; the cell is used only as a key
                    // for sharing results.
                    atmosphere.ComputeAerial(ref positions[i], AerialColors, AttenuationColors);
                    AerialColors[0].ToVector3(ref uniforms[i].aerial);

                    AtmosphereV2.hdr(ref AttenuationColors[0], 1.0, out Vector3D attenuationHighlight);
                    uniforms[i].attenuation.X = (float)AttenuationColors[0].X;
                    uniforms[i].attenuation.Y = (float)AttenuationColors[0].Y;
                    uniforms[i].attenuation.Z = (float)AttenuationColors[0].Z;
                    // W is 1.25 times the length of the HDR-mapped attenuation colour, while XYZ
                    // keep the raw attenuation.
                    uniforms[i].attenuation.W = (float)(attenuationHighlight.Length() * 1.25);

                    lastAtmosphereUniforms = uniforms[i];
                    // Only opaque, transparent and pavement results go into the cache. Other types
                    // benefit only from the last-cell shortcut.
                    if (type == Type.Opaque || type == Type.Transparent || type == Type.Pavement)
                    {
                        atmosphereUniformsCache[vector] = uniforms[i];
                    }
                }
            }
        }

        #endregion

        #region Building

        /// <summary>
        /// Appends material and returns its index for UberCall.MaterialIndex. When the array is
        /// full it grows to 1.5 times the count, so 1024 entries become 1536. Indices stay valid
        /// only until the next Clear resets the count.
        /// </summary>
        public static int RegisterMaterial(ref UberEffectMaterial material)
        {
            if (materialCount >= materials.Length)
            {
                Array.Resize(ref materials, (int)(materialCount * 1.5));
            }

            materials[materialCount++] = material;
            return materialCount - 1;
        }

        /// <summary>
        /// Adds one opaque call per building draw command, all sharing the given vertex and index
        /// buffers. Nothing is queued when either buffer is null.
        /// </summary>
        public static void BatchBuildings(BuildingBuilder.DrawCommand[] drawCommands, int drawCommandCount, VertexBuffer vertices, int vertexCount, IndexBuffer indices, int indexCount)
        {
            if (vertices is null || indices is null)
            {
                return;
            }

            var call = Push(Type.Opaque, drawCommandCount)!;
            var calls = call.calls;
            var index = call.Index;

            // One material value is updated for each command and registered again, so every call
            // gets its own material index.
            var material = new UberEffectMaterial
            {
                AlbedoColor = Vector4.One,
                wrap = 1,
            };

            var shading = InfiniteRunwayCore.Instance.ShadingData;
            for (var i = 0; i < drawCommandCount; ++i)
            {
                var drawCommand = drawCommands[i];
                // A missing texture leaves the default handle in that material slot.
                material.Albedo = drawCommand.AlbedoTexture?.Handle ?? default(GraphicsResourceHandle);
                material.Emissive = drawCommand.EmissiveTexture?.Handle ?? default(GraphicsResourceHandle);
                material.EnableEmissive = 1;
                material.GlossOcclusionMetal = drawCommand.GlossOcclusionMetalTexture?.Handle ?? default(GraphicsResourceHandle);
                material.ReflectanceFactor = reflectanceFactor;
                var materialIndex = RegisterMaterial(ref material);

                var min = drawCommand.Min;
                var max = drawCommand.Max;
                // Half-size and midpoint of the command's bounds. For Min (0,0,0) and Max
                // (10,4,6), the half-size is (5,2,3) and the centre is (5,2,3). They are stored
                // next to the call for culling.
                var extend = new Vector3()
                {
                    X = (max.X - min.X) * 0.5f,
                    Y = (max.Y - min.Y) * 0.5f,
                    Z = (max.Z - min.Z) * 0.5f,
                };
                var center = new Vector3()
                {
                    X = min.X + extend.X,
                    Y = min.Y + extend.Y,
                    Z = min.Z + extend.Z,
                };
                var position = new Vector3();
                var worldMatrix = drawCommand.TransformToWorld;
                // The absolute translation is kept as the call's position for the atmosphere
                // lookup. The matrix translation is made camera-relative before the double matrix
                // is converted to float, so single precision keeps detail near the camera even far
                // from the origin.
                worldMatrix.Translation.ToVector3(ref position);
                worldMatrix.Translation -= shading.cameraPositionD;
                var meshToWorldMatrix = new Matrix();
                worldMatrix.ToMatrix(out meshToWorldMatrix);

                var callIndex = index + i;
                call.centers[callIndex] = center;
                call.extends[callIndex] = extend;
                ref var uberCall = ref calls[callIndex];
                uberCall.VertexBufferHandle = vertices.Handle;
                uberCall.IndexBufferHandle = indices.Handle;
                uberCall.VertexOffset = drawCommand.StartVertex;
                uberCall.VertexCount = drawCommand.VertexCount;
                uberCall.StartIndex = drawCommand.StartIndex;
                // The index count is read as a triangle list: 36 indices give 12 primitives.
                uberCall.PrimitiveCount = drawCommand.IndexCount / 3;
                uberCall.UberEffectHandle = UberEffectHandle;
                uberCall.MaterialIndex = materialIndex;
                uberCall.PrimitiveIndex = -1;
                uberCall.LayerIndex = 0;

                call.meshToWorldMatrices[callIndex] = meshToWorldMatrix;
                call.positions[callIndex] = position;
            }
        }

        /// <summary>
        /// Follows BatchBuildings but queues to renderType, which defaults to Pavement. Each call
        /// also takes its layer and output from the draw command; DrawPavements splits pavements by
        /// the Output feature of their sorted keys.
        /// </summary>
        public static void BatchTaxiways(BuildingBuilder.DrawCommand[] drawCommands, int drawCommandCount, VertexBuffer vertices, int vertexCount, IndexBuffer indices, int indexCount, Type renderType = Type.Pavement)
        {
            if (vertices is null || indices is null)
            {
                return;
            }

            var call = Push(renderType, drawCommandCount)!;
            var calls = call.calls;
            var index = call.Index;

            var material = new UberEffectMaterial
            {
                AlbedoColor = Vector4.One,
                wrap = 1,
            };

            var shading = InfiniteRunwayCore.Instance.ShadingData;
            for (var i = 0; i < drawCommandCount; ++i)
            {
                var drawCommand = drawCommands[i];
                material.Albedo = drawCommand.AlbedoTexture?.Handle ?? default(GraphicsResourceHandle);
                material.Emissive = drawCommand.EmissiveTexture?.Handle ?? default(GraphicsResourceHandle);
                material.EnableEmissive = 1;
                material.GlossOcclusionMetal = drawCommand.GlossOcclusionMetalTexture?.Handle ?? default(GraphicsResourceHandle);
                material.ReflectanceFactor = reflectanceFactor;
                var materialIndex = RegisterMaterial(ref material);

                var min = drawCommand.Min;
                var max = drawCommand.Max;
                var extend = new Vector3()
                {
                    X = (max.X - min.X) * 0.5f,
                    Y = (max.Y - min.Y) * 0.5f,
                    Z = (max.Z - min.Z) * 0.5f,
                };
                var center = new Vector3()
                {
                    X = min.X + extend.X,
                    Y = min.Y + extend.Y,
                    Z = min.Z + extend.Z,
                };
                var position = new Vector3();
                var worldMatrix = drawCommand.TransformToWorld;
                worldMatrix.Translation.ToVector3(ref position);
                worldMatrix.Translation -= shading.cameraPositionD;
                var meshToWorldMatrix = new Matrix();
                worldMatrix.ToMatrix(out meshToWorldMatrix);

                var callIndex = index + i;
                call.centers[callIndex] = center;
                call.extends[callIndex] = extend;
                ref var uberCall = ref calls[callIndex];
                uberCall.VertexBufferHandle = vertices.Handle;
                uberCall.IndexBufferHandle = indices.Handle;
                uberCall.VertexOffset = drawCommand.StartVertex;
                uberCall.VertexCount = drawCommand.VertexCount;
                uberCall.StartIndex = drawCommand.StartIndex;
                uberCall.PrimitiveCount = drawCommand.IndexCount / 3;
                uberCall.UberEffectHandle = UberEffectHandle;
                uberCall.MaterialIndex = materialIndex;
                uberCall.PrimitiveIndex = -1;
                // The byte casts keep only the low 8 bits of Layer and Output.
                uberCall.LayerIndex = (byte)drawCommand.Layer;
                uberCall.Output = (byte)drawCommand.Output;

                call.meshToWorldMatrices[callIndex] = meshToWorldMatrix;
                call.positions[callIndex] = position;
            }
        }

        #endregion

        #region Airport

        /// <summary>
        /// Adds one opaque call per airport path command. Unlike the building and taxiway methods,
        /// it does not check for null buffers and does not write centers or extends.
        /// </summary>
        public static void BatchAirportFeatures(PathRenderer.DrawCommand[] drawCommands, int drawCommandCount, VertexBuffer vertexBuffer, int vertexCount, IndexBuffer indexBuffer, int indexCount)
        {
            var call = Push(Type.Opaque, drawCommandCount)!;
            var calls = call.calls;
            var index = call.Index;

            var material = new UberEffectMaterial
            {
                AlbedoColor = Vector4.One,
                wrap = 1,
            };

            var shading = InfiniteRunwayCore.Instance.ShadingData;
            for (var i = 0; i < drawCommandCount; ++i)
            {
                var drawCommand = drawCommands[i];
                // Only the albedo handle changes from command to command. Emissive stays disabled
                // for every registered material.
                material.Albedo = drawCommand.Texture?.Handle ?? default(GraphicsResourceHandle);
                material.EnableEmissive = 0;
                var materialIndex = RegisterMaterial(ref material);

                var position = new Vector3();
                // With an identity world matrix, position stays at the origin and the matrix
                // translation becomes the negated camera position, which places the geometry in
                // camera-relative space.
                var worldMatrix = MatrixD.Identity;
                worldMatrix.Translation.ToVector3(ref position);
                worldMatrix.Translation -= shading.cameraPositionD;
                var meshToWorldMatrix = new Matrix();
                worldMatrix.ToMatrix(out meshToWorldMatrix);

                var callIndex = index + i;
                ref var uberCall = ref calls[callIndex];
                uberCall.VertexBufferHandle = vertexBuffer.Handle;
                uberCall.IndexBufferHandle = indexBuffer.Handle;
                uberCall.VertexOffset = drawCommand.StartVertex;
                uberCall.VertexCount = drawCommand.VertexCount;
                uberCall.StartIndex = drawCommand.StartIndex;
                uberCall.PrimitiveCount = drawCommand.IndexCount / 3;
                uberCall.UberEffectHandle = UberEffectHandle;
                uberCall.MaterialIndex = materialIndex;
                uberCall.PrimitiveIndex = -1;
                uberCall.LayerIndex = 0;

                call.meshToWorldMatrices[callIndex] = meshToWorldMatrix;
                call.positions[callIndex] = position;
            }
        }

        #endregion

        #region Types

        /// <summary>
        /// Per-instance vertex layout. Each Vector4 takes 16 bytes, so the offsets run 0, 16, 32,
        /// 48 and must follow the field order. The fields reach the shader as TEXCOORD1 to
        /// TEXCOORD4.
        /// </summary>
        public struct OpaqueInstanceData
        {
            public Vector4 world0;
            public Vector4 world1;
            public Vector4 world2;
            public Vector4 attenuation;

            public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 4),
            });
        }

        /// <summary>
        /// Adds three Vector3 fields of 12 bytes each after the 64 bytes of Vector4s, at offsets
        /// 64, 76 and 88, for a stride of 100 bytes.
        /// </summary>
        public struct OpaqueNonUniformScaleInstanceData
        {
            public Vector4 world0;
            public Vector4 world1;
            public Vector4 world2;
            public Vector4 attenuation;
            public Vector3 worldInverseTranspose0;
            public Vector3 worldInverseTranspose1;
            public Vector3 worldInverseTranspose2;

            public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 4),
                new VertexElement(64, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 5),
                new VertexElement(76, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 6),
                new VertexElement(88, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 7),
            });
        }

        /// <summary>
        /// Five Vector4 fields fill bytes 0 to 80, and ground and aerial follow at 80 and 92, for
        /// 104 bytes. Reordering fields without updating the offsets would misalign the shader
        /// input.
        /// </summary>
        public struct TransparentInstanceData
        {
            public Vector4 world0;
            public Vector4 world1;
            public Vector4 world2;
            public Vector4 attenuation;
            public Vector4 upHeight;
            public Vector3 ground;
            public Vector3 aerial;

            public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 4),
                new VertexElement(64, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 5),
                new VertexElement(80, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 6),
                new VertexElement(92, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 7),
            });
        }

        /// <summary>
        /// Extends the transparent layout with three Vector3 fields at 104, 116 and 128, for 140
        /// bytes, bound as TEXCOORD8 to TEXCOORD10.
        /// </summary>
        public struct TransparentNonUniformScaleInstanceData
        {
            public Vector4 world0;
            public Vector4 world1;
            public Vector4 world2;
            public Vector4 attenuation;
            public Vector4 upHeight;
            public Vector3 ground;
            public Vector3 aerial;
            public Vector3 worldInverseTranspose0;
            public Vector3 worldInverseTranspose1;
            public Vector3 worldInverseTranspose2;

            public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 4),
                new VertexElement(64, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 5),
                new VertexElement(80, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 6),
                new VertexElement(92, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 7),
                new VertexElement(104, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 8),
                new VertexElement(116, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 9),
                new VertexElement(128, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 10),
            });
        }

        /// <summary>
        /// Push selects a queue by this value. GetAtmosphereUniforms caches results only for
        /// Opaque, Transparent and Pavement.
        /// </summary>
        public enum Type
        {
            Opaque = 0,
            Transparent = 1,
            Decal = 2,
            Terrain = 3,
            Pavement = 4,
            Light = 5,
        }

        public struct UberInstance
        {
            public int keyIndex;
            public UberKey key;
            public int count;
        }

        #endregion
    }
}
