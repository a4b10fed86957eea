/*
 * Holds camera and projection data for shading, along with sampler, blend and depth-stencil state
 * objects that render passes read through its properties and public fields. Update records the
 * camera and copies its double-precision view, position and forward. It then derives a float
 * position, a kilometre-scaled position and a translation-free camera-space view, and passes both
 * views to the ShadingProjection. The values read afterwards are those of the latest Update. The
 * three-argument Update reuses the aspect ratio from the last four-argument call. The constructor
 * assigns the blend states and several depth-stencil states.
 */
namespace Alvatec.InfiniteRunway
{
    using System.Runtime.CompilerServices;
    using Alvatec.Framework;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Alvatec.InfiniteRunway.Core;
    
    public class ShadingData
    {
        CameraBase camera;

        public Matrix identityF;

        public MatrixD viewD;
        public Vector3D cameraPositionD;
        public Vector3 cameraPositionF;
        public Vector3D cameraForwardD;
        /// <summary>
        /// The camera position in kilometres, the unit of the shaders' planet radius (6371).
        /// </summary>
        public Vector3 shadingCameraPositionF;

        public Matrix viewF;
        public Matrix viewInverseF;

        public Matrix cameraSpaceViewF;
        public Matrix cameraSpaceViewInverseF;

        /// <summary>
        /// Every four-argument Update reads these fields, together with the two offsets, and passes
        /// them to the projection. Changes to these public fields therefore take effect at the next
        /// Update. The scale starts at 1 and the offsets at 0.
        /// </summary>
        public double projectionScale = 1;
        public double projectionOffsetX;
        public double projectionOffsetY;

        SamplerState linearMipPointWrap;
        SamplerState linearMipPointClamp;

        SamplerState anisotropic2Clamp;
        SamplerState anisotropic4Clamp;
        SamplerState linearClamp;
        SamplerState linearMipPointClampNoMipmap;
        SamplerState linearMipPointClampNoMipmapCount;
        SamplerState pointWrap;
        
        BlendState alphaBlendState;
        BlendState lightsalphaBlendState;
        BlendState additiveBlendState;

        public DepthStencilState MarkStencil_InnerAircraft;
        public DepthStencilState MarkStencil_OtherAircraft;

        public DepthStencilState MarkStencilDepth;
        public DepthStencilState MarkStencilAlpha;

        public DepthStencilState ReadStencilDepthEdges;
        public DepthStencilState ReadStencilNotDepthEdges;
        public DepthStencilState ReadStencilAlpha;

        public DepthStencilState MarkStencil_InnerAirports;
        public DepthStencilState MarkStencil_Markings;

        public DepthStencilState MarkStencilOutsideAircraft;
        public DepthStencilState ReadStencilAirportPavementsInside;
        public DepthStencilState ReadStencilAirportMarkingsInside;
        public DepthStencilState TerrainDepthStencilState;

        public DepthStencilState TestStencil;
        public DepthStencilState TestStencilNone;
        public DepthStencilState TestStencilRead;
        public DepthStencilState TestStencilReadOnboard;

        ShadingProjection proj = new ShadingProjection();
        /// <summary>
        /// Starts at 1, so a three-argument Update made before any four-argument call projects with
        /// a square aspect.
        /// </summary>
        float aspectRatio = 1;

        public CameraBase Camera
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The camera passed to the most recent Update; it is unset until the first call.
                return this.camera;
            }
        }

        public SamplerState LinearMipPointWrap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.linearMipPointWrap;
            }
        }
        public SamplerState LinearMipPointClamp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.linearMipPointClamp;
            }
        }

        public SamplerState Anisotropic2Clamp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.anisotropic2Clamp;
            }
        }
        public SamplerState Anisotropic4Clamp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.anisotropic4Clamp;
            }
        }

        public SamplerState LinearClamp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.linearClamp;
            }
        }

        public SamplerState LinearMipPointClampNoMipmap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.linearMipPointClampNoMipmap;
            }
        }

        public SamplerState LinearMipPointClampNoMipmapCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.linearMipPointClampNoMipmapCount;
            }
        }

        public SamplerState PointWrap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.pointWrap;
            }
        }

        public BlendState AlphaBlendState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.alphaBlendState;
            }
        }

        public BlendState LightsAlphaBlendState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.lightsalphaBlendState;
            }
        }        

        public BlendState AdditiveBlendState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.additiveBlendState;
            }
        }
        
        public ShadingProjection RenderProj
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.proj;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ShadingData()
        {
            // BlendState.AlphaBlend is XNA's premultiplied-alpha blend: source times one plus
            // destination times inverse source alpha. BlendState.Additive adds the source, scaled
            // by its alpha, onto the destination.
            alphaBlendState = BlendState.AlphaBlend;
            additiveBlendState = BlendState.Additive;

            // Opaques and terrain test and write depth; the passes drawn over them only test it.
            MarkStencilOutsideAircraft = DepthStencilState.Default;
            TerrainDepthStencilState = DepthStencilState.Default;
            // A new DepthStencilState starts with depth testing on, a LessEqual comparison and
            // stencil disabled. Clearing DepthBufferWriteEnable keeps the test. Each of these four
            // is a separate instance, so changing one leaves the others as they are.
            ReadStencilAirportPavementsInside = new DepthStencilState { DepthBufferWriteEnable = false };
            ReadStencilAirportMarkingsInside = new DepthStencilState { DepthBufferWriteEnable = false };
            TestStencilNone = new DepthStencilState { DepthBufferWriteEnable = false };
            TestStencilRead = new DepthStencilState { DepthBufferWriteEnable = false };
        }

        /// <summary>
        /// Keeps the aspect ratio the last four-argument call gave (1 until then).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(CameraBase camera, double near, double far)
        {
            // Example: after Update(cam, 1, 1000, 1.5f), a later Update(cam, 1, 1000) projects
            // with 1.5 again and stores it back unchanged.
            Update(camera, near, far, aspectRatio);
        }

        /// <summary>
        /// The camera's view, position and forward, and the projections: the camera-space view is
        /// the view with the camera at the origin, as the renderer draws relative to the camera.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(CameraBase camera, double near, double far, float aspectRatio)
        {
            // Both are stored first. Camera returns this camera, and the three-argument overload
            // reuses this aspect ratio.
            this.camera = camera;
            this.aspectRatio = aspectRatio;

            viewD = camera.View;
            cameraPositionD = camera.Position;
            // A float carries about seven significant digits. At a coordinate of 6,371,000 the gap
            // between neighbouring float values is 0.5, while the double fields keep the full
            // precision.
            cameraPositionF = cameraPositionD.ToVector3();
            cameraForwardD = camera.Transform.Forward;
            // Scaled by 0.001 before the float conversion. For example, a position of (6371000, 0,
            // 0) becomes (6371, 0, 0).
            shadingCameraPositionF = (cameraPositionD * 0.001).ToVector3();

            MatrixD cameraSpaceViewD = viewD;
            // Clearing the translation leaves only the rotation. A point given relative to the
            // camera, its world position minus cameraPositionD, lands where the full view puts its
            // world position. Geometry given this way never has to carry large world coordinates.
            cameraSpaceViewD.Translation = Vector3D.Zero;
            // camera.Fov is converted from degrees, so 60 becomes about 1.047 radians. The
            // projection receives the current scale and offsets along with both views.
            proj.Update(MathHelperD.ToRadians(camera.Fov), aspectRatio, near, far, projectionScale, projectionOffsetX, projectionOffsetY, ref viewD, ref cameraSpaceViewD, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ComputeCameraToGroundVector(ref Vector3D groundUp, out Vector3D groundD)
        {
            // groundUp is not read. groundD gets a fresh Vector3D from its parameterless
            // constructor, since an out parameter must be assigned before the method returns.
            groundD = new Vector3D();
        }
    }
}
