using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#if !ANDROID
#if TNT
using Alvatec.Imaging;
#else
using imaging = Microsoft.Xna.Framework.Content;
#endif
#endif

using Alvatec.Framework;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway
{
    //----------------------------------------------------------------------------
    //
    //  class AtmosphereV2
    //
    //  Sun and sky rendering based on Bruneton Precomputed Atmospheric Scattering
    //  and NVidia HDR Atmospheric Scattering
    //
    //----------------------------------------------------------------------------
    public partial class AtmosphereV2 : IAtmosphere, IDisposable
    {
        #region Constants

        // Refractive index for air.
        private const double c_RefractiveIndexOfAir = 1.0003;

        // Molecular density at sea level.
        private const double c_MolecularDensityAtSeaLevel = 2.4E+25;

        // Correct wavelengths to use in nm, eta-implicit 
        // (Bruneton and Neyret, Eurographics 2008 - Section 3)
        private const double c_BrunetonWaveLength_X = 680E-09;
        private const double c_BrunetonWaveLength_Y = 550E-09;
        private const double c_BrunetonWaveLength_Z = 440E-09;

        // Correct aerosols scattering coefficients 
        // (Bruneton and Neyret, Eurographics 2008 - Section 3)
        private const double c_BrunetonRayleighScatteringCoefficient_X = 5.8E-6;
        private const double c_BrunetonRayleighScatteringCoefficient_Y = 13.5E-6;
        private const double c_BrunetonRayleighScatteringCoefficient_Z = 33.1E-6;


        // Chalmers wavelengths
        private const double c_ChalmersWaveLength_X = 650E-09;
        private const double c_ChalmersWaveLength_Y = 510E-09;
        private const double c_ChalmersWaveLength_Z = 475E-09;

        // Chalmers aerosols scattering coefficients
        private const double c_ChalmersRayleighScatteringCoefficient_X = 6.55E-06;
        private const double c_ChalmersRayleighScatteringCoefficient_Y = 17.30E-06;
        private const double c_ChalmersRayleighScatteringCoefficient_Z = 23.0E-06;

        // Values from "CIE (1931) 2-deg color matching functions", see "http://web.archive.org/web/20081228084047/http://www.cvrl.org/database/data/cmfs/ciexyz31.txt"
        private const double c_OzoneAbsorptionCrossSection_X = 2.48382556862202E-25d;
        private const double c_OzoneAbsorptionCrossSection_Y = 1.54475957021763E-25d;
        private const double c_OzoneAbsorptionCrossSection_Z = 4.60584575680881E-26d;

        private const double c4Pi = 4.0 * Math.PI;
        private const double c2PI = 2.0 * Math.PI;

        private LutFormat cScatteringFormat = LutFormat.Float;
        private LutFormat cTransmittanceFormat = LutFormat.Float;

        private const double cMeshPlanetRadius = 6371000.0;

        private const double cScatteringPlanetRadius = 6371000.0;
        private const double cScatteringToShadingRatio = 0.001;
        private const double cShadingToScatteringRatio = 1000.0;
        private const double cScatteringToMeshRatio = 1.0;
        private const double cMeshToScatteringRatio = 1.0;
        private const double cScatteringAtmosphereHeight = 80000.0;
        private const double cScatteringAtmosphereRadius = cScatteringPlanetRadius + cScatteringAtmosphereHeight;
        private const double cScatteringAtmosphereSquareRadius = cScatteringAtmosphereRadius * cScatteringAtmosphereRadius;

        private const double cMeshAtmosphereHeight = 80000.0;
        private const double cMeshAtmosphereRadius = cMeshPlanetRadius + cMeshAtmosphereHeight;
        private const double cMeshAtmosphereSquareRadius = cMeshAtmosphereRadius * cMeshAtmosphereRadius;

        public const double cShadingPlanetRadius = 6371.0;
        private const double cShadingAtmosphereHeight = 80.0;
        private const double cShadingAtmosphereSquareRadius = (cShadingPlanetRadius + cShadingAtmosphereHeight) * (cShadingPlanetRadius + cShadingAtmosphereHeight);
        private const double cShadingOneOverRootAtmosphereHeight = 0.11180339887498948;

        private const double cVertexPlanetRadius = 6370362.9;
        private const double cShadingToMeshRatio = cShadingToScatteringRatio * cScatteringToMeshRatio;
        public const double cMeshToShadingRatio = cMeshToScatteringRatio * cScatteringToShadingRatio;
        public const double cShadingAtmosphereRadius = cShadingPlanetRadius + cShadingAtmosphereHeight;

        private const double cFadeOffset = 1.0;
        private const double cFadeExponent = 16.0;

        private const bool cMultiple = true;
        private const bool cMie = true;

        private const double cVertexWidth = 16;
        private const double cVertexHeight = 16;
        private const double cVertexRadiusScale = 0.999899983406067;
        private const double cVertexDistributionExponent = 2.35999989509583;

        private const double cRayleighScatteringCoefficient_X = 5.8023542097436E-06;
        private const double cRayleighScatteringCoefficient_Y = 1.35577970951395E-05;
        private const double cRayleighScatteringCoefficient_Z = 3.31000905643054E-05;

        private const uint cTransmittanceWidth = 256;
        private const uint cTransmittanceHeight = 256;

        private const uint cScatteringWidth = 128;
        private const uint cScatteringHeight = 64;
        private const uint cScatteringDepth = 16;

        private const double cScatteringPadding = 1.0 / (double)(cScatteringDepth * cScatteringDepth);
        private const double cScatteringHalfPadding = 0.5 + cScatteringPadding;
        private const double cScatteringScale = 0.5 - 2.0 * cScatteringPadding;

        private const double cRayleighToMieScatteringCoefficient_X = 1.0;
        private const double cRayleighToMieScatteringCoefficient_Y = 0.42797175448390185;
        private const double cRayleighToMieScatteringCoefficient_Z = 0.1752972306366063;

        // Scale heights of the air molecules and of the aerosols, the aerosols' scattering
        // coefficient and the share of their extinction that scatters
        // (Bruneton and Neyret, Eurographics 2008 - Section 3).
        private const double cRayleighScaleHeight = 8000.0;
        private const double cMieScaleHeight = 1200.0;
        private const double cMieScatteringCoefficient = 4E-06;
        private const double cMieScatteringToExtinction = 0.9;

        // The sun's intensity, and the exposure that maps the sky's radiance into display colours
        // (NVidia HDR Atmospheric Scattering).
        private const double cSunIntensity = 20.0;
        private const double cExposure = 2.0;

        // Steps along a view ray, and along the way from each of its points to the light.
        private const int cViewSteps = 16;
        private const int cLightSteps = 8;

        #endregion

        private bool disposed = false;

        #region Private

        private double mieForwardLobeWidth = 0.0;
        private double sqMieForwardLobeWidth = 0.0;

        #endregion

        public bool Visible { [MethodImpl(MethodImplOptions.NoInlining)] set { } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeMieUniform(ref Vector4D mieUniform, double mieLobe, double intensity)
        {}

        AtmosphereConfiguration configuration;

        public AtmosphereConfiguration Configuration => configuration;

        /// <summary>
        /// A display colour in the linear space the lights are lit in.
        /// </summary>
        public static Color HdrColor(Color sdr)
        {
            return new Color(new Vector3(MathF.Pow(sdr.R / 255f, 2.2f), MathF.Pow(sdr.G / 255f, 2.2f), MathF.Pow(sdr.B / 255f, 2.2f)));
        }

        Texture2D sunShape;

        #region Fog parameters

        double groundFogAltitudeD;

        TableInterpolator linearFogVisibilityTableD;
        TableInterpolator exponentialFogVisibilityTableD;
        TableInterpolator groundFogVisibilityTableD;
        TableInterpolator skyFogVisibilityTableD;

        #endregion

        #region Star map

        int starVertexCount;
        int starPrimitiveCount;

        VertexBuffer starVertices;

        double minStarMagnitude;
        double maxStarMagnitude;

        #endregion

        #region Moon parameters

        Texture2D moonTexture;

        #endregion

        #region Texture objects

        Texture3D singleScatteringTexture;
        Texture3D multipleScatteringTexture;

        Texture2D[] transmittanceTextures;
        Texture2D ditheringTexture;

        #endregion

        #region Luts
        private const double transmittanceScale = 1000.0;
        private const int transmittanceCount = 8;

        private lutF[] transmittanceLuts = null;
        private lutF scatteringLut = null;
        private lutF finalSingleScatteringLut = null;
        private lutF finalMultipleScatteringLut = null;

        private string[] transmittanceFiles = null;
        private string singleScatteringFile = null;
        private string multipleScatteringFile = null;

        #endregion

        #region Master

        private double masterUnit = 0.0;
        private double masterRadiusScale = 0.0;

        #endregion

        #region Moon

        private double moonPhase = 0.0;
        private double moonUnit = 0.0;
        private double moonRadiusScale = 0.0;
        private double moonRadius = 0.0;
        private double moonDistance = 0.0;

        private ShadingProjection moonProjection;

        #endregion

        #region Sun

        private double sunUnit = 0.00;
        private double sunRadiusScale = 0.0;
        private double sunRadius = 0.0;
        private double sunDistance = 0.0;

        private ShadingProjection sunProjection;

        #endregion

        #region States

        bool insideAtmosphere = false;
        bool insideFog = false;
        #endregion

        #region Indices

        short[] sunIndices = { 0, 1, 2, 0, 2, 3 };
        VertexPositionTexture[] sunVertices = new VertexPositionTexture[4];

        int moonVertexCount;
        int moonPrimitiveCount;

        VertexBuffer moonVertices;
        IndexBuffer moonIndices;
        #endregion

        #region Intensity

        class VArray<T>
        {
            public T[] values;
            int count;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Resize(int size)
            {}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Add(ref T t)
            {}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Add(T t)
            {}
        }
        VArray<double> intensityArray;

        double sunIntensityD;
        double moonIntensityD;
        double lightIntensityD;
     
        double oneMinusDotSunZenith;
        double dotSunZenith;
        double dotSunZenithTexcoord;
        double dotMoonZenithTexcoord;
        double dotLightZenithTexcoord;
        double cameraHeightTexcoord;

        bool dayLight = true;

        Vector3D sunDirectionD = Vector3D.UnitZ;
        Vector3D lightDirectionD = Vector3D.UnitZ;
        #endregion

        #region Colours

        Vector3D sunColorD = new Vector3D(1.0);
        Color skyColor = new Color(140, 175, 213);

        Sample[] samples = new Sample[8];
        Vector3D[] colors = new Vector3D[8];
        Vector3D[] aerials = new Vector3D[8];
        #endregion

        #region Sun parameters

        double sunLength = 0.0;
        #endregion

        #region Moon parameters

        bool moonLight = false;
        #endregion

        #region Reflection parameters

        private double hdrGroundReflectance;
        private double ldrGroundReflectance;
        #endregion

        #region Temporality

        long previousTicks;
        #endregion

        [StructLayout(LayoutKind.Explicit)]
        private struct uif
		{
            [FieldOffset(0)]
            public float f;
            [FieldOffset(0)]
            public int i;
            [FieldOffset(0)]
            public uint u;
        }
        #region LUT check

        private bool lutChanged = false;
        string currentDirectory;
        string nextLut;
        string previousLut;

        RenderingQuality previousRenderingQuality;
        #endregion

        double cameraOutsideAtm;

        #region Fading stuff

        bool moonInterpolation = false;

        double fadeMoonIntensity = 0.0;
        double targetFadeMoonIntensity = 0.0;
        double fadeMoonIntensityTime = 1000.0;
        double fadeMoonAmbient = 1.0;
        #endregion

        #region Atmosphere Directories

        private static string AtmosphereContentDirectory = "atmos" + Path.DirectorySeparatorChar;
        private static string AtmosphereTitleDirectory = "atmos" + Path.DirectorySeparatorChar;
        private static string atmosphereAbsoluteDirectory = null;
        private static string AtmosphereAbsoluteDirectory { [MethodImpl(MethodImplOptions.NoInlining)] get; }
        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitMoonSphere(int xres, int yres, double radius)
		{}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitStarMap()
        {}
        #endregion

        public bool InsideAtmosphere { [MethodImpl(MethodImplOptions.NoInlining)] get { return insideAtmosphere; } }
        public bool DayLight { [MethodImpl(MethodImplOptions.NoInlining)] get { return dayLight; } }

        /// <summary>
        /// The strength of the light that lights the scene: the sun's by day, the moon's by night.
        /// </summary>
        public double LightIntensity => lightIntensityD;

        /// <summary>
        /// Scales the ambient light: 1 with the sun 15 degrees or more above the horizon, falling to
        /// 0 as it sets.
        /// </summary>
        public double DaylightAmbientAttenuation => Math.Min(Math.Max(dotSunZenith * 4.0, 0.0), 1.0);
        public Coordinate Origin { [MethodImpl(MethodImplOptions.NoInlining)] set {} }

        /// <summary>
        /// The frame's sky where the camera looks: blue by day, red toward a low sun, dark by night.
        /// </summary>
        public Color SkyColor => skyColor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AtmosphereV2()
        {
            // The aerosols' forward lobe (Bruneton and Neyret, Eurographics 2008 - Section 3).
            mieForwardLobeWidth = 0.8;
            sqMieForwardLobeWidth = mieForwardLobeWidth * mieForwardLobeWidth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DumpConfiguration()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSunPosition()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadConfiguration()
        {}

        /// <summary>
        /// Places the sun for the time of day and season in the planet's frame (x through
        /// Greenwich, z through the north pole) and derives the light from its height above the
        /// camera's horizon. The game's time is the local (solar) time where the camera is, so its
        /// noon has the sun the highest there; a UTC time is taken as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(double dt, DateTime time, Atmosphere model)
        {
            Vector3D cameraPosition = Core.InfiniteRunwayCore.Instance.ShadingData.cameraPositionD;
            DateTime utc = time.Kind == DateTimeKind.Utc ? time : time.AddHours(-MathHelperD.ToDegrees(Math.Atan2(cameraPosition.Y, cameraPosition.X)) / 15.0);
            double hours = utc.TimeOfDay.TotalHours;
            double declination = -23.44 * Math.PI / 180.0 * Math.Cos(c2PI * (utc.DayOfYear + 9 + hours / 24.0) / 365.0);
            double longitude = -c2PI * (hours - 12.0) / 24.0;
            sunDirectionD = new Vector3D(Math.Cos(declination) * Math.Cos(longitude), Math.Cos(declination) * Math.Sin(longitude), Math.Sin(declination));

            double cameraDistance = cameraPosition.Length();
            dotSunZenith = cameraDistance > 0 ? Vector3D.Dot(sunDirectionD, cameraPosition) / cameraDistance : 1.0;
            insideAtmosphere = cameraDistance < cScatteringAtmosphereRadius;

            // Twilight: the sun fades out between 6 degrees above and 6 degrees below the horizon.
            sunIntensityD = Math.Min(Math.Max((dotSunZenith + 0.1) / 0.2, 0.0), 1.0);
            moonIntensityD = 0.02;
            dayLight = sunIntensityD > 0.0;
            moonLight = !dayLight;
            lightIntensityD = dayLight ? Math.Max(sunIntensityD, moonIntensityD) : moonIntensityD;
            lightDirectionD = dayLight ? sunDirectionD : -sunDirectionD;

            model.SunDirection = sunDirectionD.ToVector3();
            if (cameraDistance > 0)
                UpdateColors(ref cameraPosition, model);
        }

        /// <summary>
        /// The sun's colour through the air, the horizon's (the fog's) and the sky's where the
        /// camera looks, no lower than 15 degrees above the horizon; beyond the air the sky is black.
        /// </summary>
        private void UpdateColors(ref Vector3D cameraPosition, Atmosphere model)
        {
            Geodesy.WorldToLatLon(Ellipsoid.Default, ref cameraPosition, out _, out _, out double altitude);
            Vector3D zenith = Vector3D.Normalize(cameraPosition);
            samples[0].Position = zenith * (cScatteringPlanetRadius + Math.Max(altitude, 1.0));
            samples[0].Direction = sunDirectionD;
            ComputeSunColor(samples, 1, colors);
            sunColorD = colors[0];
            model.SunColor = new Color(sunColorD.ToVector3());

            ComputeHorizonColor(8, ref lightDirectionD, Vector3D.Dot(lightDirectionD, zenith), out Vector3D scattering, out _);
            hdr(ref scattering, cExposure, out Vector3D horizon);
            model.AtmosphereColor = new Color(horizon.ToVector3());

            if (!insideAtmosphere)
            {
                skyColor = Color.Black;
                return;
            }
            Vector3D forward = Core.InfiniteRunwayCore.Instance.ShadingData.cameraForwardD;
            double elevation = Vector3D.Dot(forward, zenith);
            if (elevation < 0.2588)
            {
                Vector3D bearing = forward - zenith * elevation;
                if (bearing.LengthSquared() < 1E-12)
                    ComputeBasis(ref zenith, out bearing, out _);
                forward = Vector3D.Normalize(bearing) * 0.9659 + zenith * 0.2588;
            }
            samples[0].Direction = Vector3D.Normalize(forward);
            ComputeSkyColorInsideAtmosphere(samples, 1, colors);
            skyColor = new Color(colors[0].ToVector3());
        }

        #region IAtmosphere Methods

        public EffectFeature.Fog FogFeature { [MethodImpl(MethodImplOptions.NoInlining)] get; }
        public EffectFeature.Atmosphere AtmosphereFeature { [MethodImpl(MethodImplOptions.NoInlining)] get { return insideAtmosphere ? EffectFeature.Atmosphere.HighInside : EffectFeature.Atmosphere.HighOutside; } }
        public EffectFeature.Clouds CloudsFeature { [MethodImpl(MethodImplOptions.NoInlining)] get; }
        public EffectFeature.Atmosphere NewAtmosphereFeature { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// Draws the sun's disc in its colour through the air, after the scene so that the terrain
        /// in front of it hides it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Draw()
        {
            SunEffect effect = Renderer.SunEffect;
            GraphicsDevice device = effect.GraphicsDevice;
            ShadingProjection proj = Core.InfiniteRunwayCore.Instance.ShadingData.RenderProj;
            InitSunQuad(out Vector3D hdrColor);

            effect.Features.Atmosphere = AtmosphereFeature;
            effect.viewProjection.SetF(ref proj.cameraSpaceViewProjectionF);
            effect.logDepth.SetF(ref proj.logDepthF);
            effect.sunDirection.SetD(ref sunDirectionD);
            effect.lightColor.SetD(ref hdrColor);

            device.BlendState = BlendState.Additive;
            device.DepthStencilState = DepthStencilState.DepthRead;
            device.RasterizerState = RasterizerState.CullNone;
            effect.Apply(device);
            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, sunVertices, 0, 4, sunIndices, 0, 2);
        }

        // Used to render the base map into a texture//////
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyOnPavement(CommonEffect effect,
                                    EffectFeature.Atmosphere atmosphereFeature,
                                    EffectFeature.Fog fogFeature)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Apply(
            ShadingProjection shadingProj,
            CommonEffect effect,
            EffectFeature.Atmosphere atmosphereFeature,
            EffectFeature.Fog fogFeature)
        {}

        /// <summary>
        /// Sets the sun, light and planet uniforms of the scene effects; the per-call haze comes
        /// from ComputeAerial.
        /// </summary>
        public void Apply(ShadingProjection shadingProj, UberEffect effect, long features)
        {
            ShadingData shading = Core.InfiniteRunwayCore.Instance.ShadingData;
            effect.logDepth.SetF(ref shadingProj.logDepthF);
            effect.nearFarFov.SetF(ref shadingProj.nearFarFovF);
            effect.cameraPosition.SetF(ref shading.shadingCameraPositionF);
            effect.sunDirection.SetD(ref sunDirectionD);
            effect.lightDirection.SetD(ref lightDirectionD);
            effect.lightColor.Set3F((float)lightIntensityD);
            effect.radius_squareRadius.SetD(cShadingPlanetRadius, cShadingPlanetRadius * cShadingPlanetRadius);
            effect.transmittanceTexture.Set(transmittanceTextures?[0], Renderer.BilinearClamp);
            effect.scatteringTexture.Set(singleScatteringTexture, Renderer.TrilinearClamp);
        }

        public bool DrawTerrain { [MethodImpl(MethodImplOptions.NoInlining)] get; } = false;

        public CommonEffect TerrainEffect { get; }

        public bool ApplyOnTerrain() => DrawTerrain;
        #endregion

        #region Methods

        // A point along a view ray where the scattering is evaluated.
        private struct Sample
        {
            public Vector3D Position;
            public Vector3D Direction;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetResolution(string filename, out uint resx, out uint resy, out uint resz, out uint bpp, out uint format)
        {
            resx = resy = resz = bpp = format = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void NewTexture(ref Texture texture, int texresx, int texresy, int texresz, SurfaceFormat format, bool is3D, byte[] data)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReLoadTexture(
            ref Texture texture,
            string directory,
            string filename,
            out Vector4 resolution,
            lutF lut,
            double scale,
            bool is3D)
        {
            resolution = Vector4.Zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void saturate(ref Vector3D v)
        {}


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void tex3D(lutF lut, double u, double v, double w, out Vector4D color)
        {
            color = default(Vector4D);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void tex2D(lutF lut, double u, double v, out Vector4D color)
        {
            color = default(Vector4D);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToVector3(Vector3D[] input, int count, Vector3[] output)
        {}

        /// <summary>
        /// Two unit vectors square to at and to each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ComputeBasis(ref Vector3D at,
                                         out Vector3D up,
                                         out Vector3D right)
        {
            Vector3D axis = Math.Abs(at.Z) < 0.99 ? Vector3D.UnitZ : Vector3D.UnitX;
            right = Vector3D.Normalize(Vector3D.Cross(axis, at));
            up = Vector3D.Cross(at, right);
        }

        /// <summary>
        /// The sun's disc (0.53 degrees across) halfway to the far plane in its direction, around
        /// the camera, and its colour through the air.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitSunQuad(out Vector3D hdrColor)
        {
            ShadingProjection proj = Core.InfiniteRunwayCore.Instance.ShadingData.RenderProj;
            sunDistance = proj.nearFarFov.Y * 0.5;
            sunRadius = sunDistance * Math.Tan(0.00465);
            ComputeBasis(ref sunDirectionD, out Vector3D up, out Vector3D right);
            Vector3D center = sunDirectionD * sunDistance;
            up *= sunRadius;
            right *= sunRadius;
            sunVertices[0] = new VertexPositionTexture((center - right - up).ToVector3(), new Vector2(0, 1));
            sunVertices[1] = new VertexPositionTexture((center - right + up).ToVector3(), new Vector2(0, 0));
            sunVertices[2] = new VertexPositionTexture((center + right + up).ToVector3(), new Vector2(1, 0));
            sunVertices[3] = new VertexPositionTexture((center + right - up).ToVector3(), new Vector2(1, 1));
            hdrColor = sunColorD;
        }

        /// <summary>
        /// The sun seen from each sample along its direction: its light less what the air on the
        /// way scatters and absorbs, white overhead and reddening toward the horizon; none below it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeSunColor(Sample[] samples, int count, Vector3D[] colors)
        {
            for (int i = 0; i < count; i++)
            {
                colors[i] = Vector3D.Zero;
                if (OpticalDepth(ref samples[i].Position, ref samples[i].Direction, cLightSteps, out double rayleigh, out double mie))
                    colors[i] = Transmittance(rayleigh, mie) * cSunIntensity;
            }
            hdr(colors, cExposure, count, colors);
        }

        /// <summary>
        /// Single scattering along each sample's view ray up to the edge of the air or the ground:
        /// colors the light the molecules (Rayleigh) and the aerosols (Mie) scatter toward the
        /// camera from the points the light reaches, aerials what the air on the way lets through.
        /// The light is the sun's by day and the moon's, much fainter, by night.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeScattering(
            Sample[] samples,
            int count,
            Vector3D[] colors,
            Vector3D[] aerials)
        {
            double intensity = dayLight ? cSunIntensity : cSunIntensity * moonIntensityD;
            for (int i = 0; i < count; i++)
            {
                Vector3D position = samples[i].Position, direction = samples[i].Direction;
                double step = RayLength(ref position, ref direction) / cViewSteps;
                double viewRayleigh = 0.0, viewMie = 0.0;
                Vector3D rayleigh = Vector3D.Zero, mie = Vector3D.Zero;
                for (int j = 0; j < cViewSteps; j++)
                {
                    Vector3D point = position + direction * (step * (j + 0.5));
                    double height = point.Length() - cScatteringPlanetRadius;
                    double densityRayleigh = Math.Exp(-height / cRayleighScaleHeight) * step;
                    double densityMie = Math.Exp(-height / cMieScaleHeight) * step;
                    viewRayleigh += densityRayleigh;
                    viewMie += densityMie;
                    if (OpticalDepth(ref point, ref lightDirectionD, cLightSteps, out double lightRayleigh, out double lightMie))
                    {
                        Vector3D transmittance = Transmittance(viewRayleigh + lightRayleigh, viewMie + lightMie);
                        rayleigh += transmittance * densityRayleigh;
                        mie += transmittance * densityMie;
                    }
                }

                double mu = Vector3D.Dot(direction, lightDirectionD);
                double phaseRayleigh = 0.75 / c4Pi * (1.0 + mu * mu);
                double phaseMie = 1.5 / c4Pi * (1.0 - sqMieForwardLobeWidth) * (1.0 + mu * mu)
                    / ((2.0 + sqMieForwardLobeWidth) * Math.Pow(1.0 + sqMieForwardLobeWidth - 2.0 * mieForwardLobeWidth * mu, 1.5));
                colors[i] = new Vector3D(
                    rayleigh.X * cRayleighScatteringCoefficient_X * phaseRayleigh,
                    rayleigh.Y * cRayleighScatteringCoefficient_Y * phaseRayleigh,
                    rayleigh.Z * cRayleighScatteringCoefficient_Z * phaseRayleigh) + mie * (cMieScatteringCoefficient * phaseMie);
                colors[i] *= intensity;
                aerials[i] = Transmittance(viewRayleigh, viewMie);
            }
        }

        /// <summary>
        /// How far a ray from a point in the air goes before it leaves the air or meets the ground.
        /// </summary>
        private static double RayLength(ref Vector3D position, ref Vector3D direction)
        {
            double b = Vector3D.Dot(position, direction), c = position.LengthSquared();
            double ground = b * b - c + cScatteringPlanetRadius * cScatteringPlanetRadius;
            if (b < 0.0 && ground > 0.0)
                return -b - Math.Sqrt(ground);
            return -b + Math.Sqrt(Math.Max(b * b - c + cScatteringAtmosphereSquareRadius, 0.0));
        }

        /// <summary>
        /// The air's molecules and aerosols, each weighed by its density, along a ray from a point
        /// to the edge of the air; false where the ground is in the way.
        /// </summary>
        private static bool OpticalDepth(ref Vector3D position, ref Vector3D direction, int steps, out double rayleigh, out double mie)
        {
            rayleigh = mie = 0.0;
            double b = Vector3D.Dot(position, direction), c = position.LengthSquared();
            if (b < 0.0 && b * b - c + cScatteringPlanetRadius * cScatteringPlanetRadius > 0.0)
                return false;
            double step = RayLength(ref position, ref direction) / steps;
            for (int i = 0; i < steps; i++)
            {
                double height = (position + direction * (step * (i + 0.5))).Length() - cScatteringPlanetRadius;
                rayleigh += Math.Exp(-height / cRayleighScaleHeight) * step;
                mie += Math.Exp(-height / cMieScaleHeight) * step;
            }
            return true;
        }

        /// <summary>
        /// What passes through the given amounts of molecules and aerosols.
        /// </summary>
        private static Vector3D Transmittance(double rayleigh, double mie)
        {
            double aerosols = cMieScatteringCoefficient / cMieScatteringToExtinction * mie;
            return new Vector3D(
                Math.Exp(-cRayleighScatteringCoefficient_X * rayleigh - aerosols),
                Math.Exp(-cRayleighScatteringCoefficient_Y * rayleigh - aerosols),
                Math.Exp(-cRayleighScatteringCoefficient_Z * rayleigh - aerosols));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ComputeAerial(ref Vector3D position, Vector3D[] aerial)
        {}

        /// <summary>
        /// The haze between the camera and a point: attenuation is the Rayleigh transmittance along
        /// the path at the camera's air density, aerial the light scattered into it.
        /// </summary>
        public void ComputeAerial(ref Vector3 position, Vector3D[] aerial, Vector3D[] attenuation)
        {
            Vector3D cameraPosition = Core.InfiniteRunwayCore.Instance.ShadingData.cameraPositionD;
            Vector3D point = new Vector3D(position.X, position.Y, position.Z);
            double height = Math.Max(cameraPosition.Length() - cScatteringPlanetRadius, 0.0);
            double depth = Vector3D.Distance(point, cameraPosition) * Math.Exp(-height / 8000.0);

            attenuation[0] = new Vector3D(
                Math.Exp(-cRayleighScatteringCoefficient_X * depth),
                Math.Exp(-cRayleighScatteringCoefficient_Y * depth),
                Math.Exp(-cRayleighScatteringCoefficient_Z * depth));
            aerial[0] = (new Vector3D(1.0) - attenuation[0]) * lightIntensityD;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeAerial(
            Sample[] samples,
            int count,
            Vector3D[] aerials)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void hdr(Vector3D[] input, double intensity, int count, Vector3D[] output)
        {
            for (int i = 0; i < count; i++)
                hdr(ref input[i], intensity, out output[i]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void hdr(Vector3D[] input, double[] intensities, int count, Vector3D[] output)
        {}

        /// <summary>
        /// Exposure tone mapping of a radiance into [0, 1).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void hdr(ref Vector3D input, double intensity, out Vector3D output)
        {
            output.X = 1.0 - Math.Exp(-input.X * intensity);
            output.Y = 1.0 - Math.Exp(-input.Y * intensity);
            output.Z = 1.0 - Math.Exp(-input.Z * intensity);
        }

        /// <summary>
        /// The sky just above the horizon seen from the first sample's position, averaged over count
        /// bearings from the light's round:
        /// the light it scatters toward the camera and what the air on the way lets through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeHorizonColor(int count, ref Vector3D lightDirection, double dotLightZenith,
            out Vector3D scattering,
            out Vector3D aerial)
        {
            Vector3D zenith = Vector3D.Normalize(samples[0].Position);
            Vector3D bearing = lightDirection - zenith * dotLightZenith;
            if (bearing.LengthSquared() < 1E-12)
                ComputeBasis(ref zenith, out bearing, out _);
            bearing = Vector3D.Normalize(bearing);
            Vector3D side = Vector3D.Cross(zenith, bearing);
            for (int i = 0; i < count; i++)
            {
                double angle = c2PI * i / count;
                samples[i].Position = samples[0].Position;
                samples[i].Direction = Vector3D.Normalize((bearing * Math.Cos(angle) + side * Math.Sin(angle)) * 0.9998 + zenith * 0.02);
            }
            ComputeScattering(samples, count, colors, aerials);

            scattering = aerial = Vector3D.Zero;
            for (int i = 0; i < count; i++)
            {
                scattering += colors[i] / count;
                aerial += aerials[i] / count;
            }
        }

        /// <summary>
        /// The sky's display colour along each sample's view ray, from inside the air.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeSkyColorInsideAtmosphere(Sample[] samples, int count, Vector3D[] colors)
        {
            ComputeScattering(samples, count, colors, aerials);
            hdr(colors, cExposure, count, colors);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeSkyColorOutsideAtmosphere(Sample[] samples, int count, Vector3D[] colors)
        {}

        #endregion
    }
}
