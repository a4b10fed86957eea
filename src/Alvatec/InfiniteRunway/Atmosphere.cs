/*
 * Keeps the simulated weather: live values for temperatures, dew point, visibility, wind speed,
 * gust, turbulence and wind direction, each paired with a start, a target and a progress value so
 * a change can be eased over time. Callers set values through the Set methods, then call Update
 * each frame; UpdateWind advances every easing and rebuilds the mean wind vector and the wind
 * rotation matrix from the current direction. GetWind samples Perlin noise at a world position and
 * the game time to add gust and turbulence, then turns the result by that matrix, so it depends on
 * Update having run first.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Alvatec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Cloud;
using LibNoise.Xna;
using LibNoise.Xna.Generator;

// Suppressed Warnings
#pragma warning disable CS0542 // 'property': member names cannot be the same as their enclosing type
#pragma warning disable CS1584 // XML comment has syntactically incorrect cref attribute; unexpected 
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword

namespace Alvatec.InfiniteRunway
{
    using MathHelper = Microsoft.Xna.Framework.MathHelper;

    /// <summary>
    /// Atmosphere holds the temperature, dew point, visibility, wind, gust and
    /// turbulence state, eases weather changes over time and provides systems
    /// with the wind vector at a point.
    /// </summary>
    public partial class Atmosphere
    {
        // The sea level air density according to the international standard atmosphere.
        // http://en.wikipedia.org/wiki/Density_of_air#Standard_sea_level
        public const float SeaLevelAirDensity = 1.225004f;

        // Speed of sound at sea level.
        public const float SeaLevelSpeedOfSound = 343.2f;

        #region Fields

        private float pressure;
        private float relativeHumidity;

        /// <summary>
        /// Targets of the eased values; every Set method writes the same value here and into the
        /// matching start field.
        /// </summary>
        float targetSurfaceTemperature;
        float targetDewpoint;
        float targetCurrentTemperature;
        float targetVisibility;
        float targetTurbulence;
        float targetWindVelocity;
        float targetGustVelocity;
        float targetWindDirection;
        float targetGroundElevationAtDewpointSampling;
        float targetHumidityLayerAltitude;

        /// <summary>
        /// Starting points of the easings; UpdateWind lerps from these toward the targets using the
        /// matching progress field.
        /// </summary>
        float startSurfaceTemperature;
        float startDewpoint;
        float startCurrentTemperature;
        float startVisibility;
        float startTurbulence;
        float startWindVelocity;
        float startGustVelocity;
        float startWindDirection;
        float startGroundElevationAtDewpointSampling;
        float startHumidityLayerAltitude;

        /// <summary>
        /// Progress of each easing from 0 to 1; UpdateWind adds dt * 0.1 while below 1, so a full
        /// transition spans 10 units of dt, after which the live value is left alone.
        /// </summary>
        float timeSurfaceTemperature;
        float timeDewpoint;
        float timeCurrentTemperature;
        float timeVisibility;
        float timeTurbulence;
        float timeWindVelocity;
        float timeGustVelocity;
        float timeWindDirection;
        float timeGroundElevationAtDewpointSampling;
        float timeHumidityLayerAltitude;

        float weatherTransitionTime;
        
        /// <summary>
        /// Live values read by the rest of the sim; while an easing's progress is below 1,
        /// UpdateWind overwrites the matching value here on every call.
        /// </summary>
        private float surfaceTemperature;
        private float dewPoint;
        private float currentTemperature;
        private float groundElevationAtDewpointSampling;
        private float humidityLayerThicknessMSL;        
        private float speedOfSound;

        /// <summary>
        /// Holds the array passed to SetCloudLayers by reference, so later changes to the caller's
        /// array show here too.
        /// </summary>
        private CloudLayer[] cloudLayers;
        /// <summary>
        /// One layer per WeatherLightPosition; with Count equal to 1 this holds only the surface
        /// layer, which GetWind reads at index 0.
        /// </summary>
        private WeatherLayer[] weatherLayers = new WeatherLayer[(int)WeatherLightPosition.Count];

        /// <summary>
        /// Surface is index 0, and Count, which is 1, sizes weatherLayers.
        /// </summary>
        private enum WeatherLightPosition { Surface, Count }

        private float airDensity;
        private float relativeAirDensity;
        private float actualPressure;
        private float actualVaporPressure;
        private float densityAltitudeMeter;
        private float densityAltitudeFeet;
        private float horsePower;
        private float windDirection;
        private float gustSpeed;
        private float turbulenceFactor;
        private float windSpeed;
        /// <summary>
        /// Mean wind in m/s in the world X/Z plane, rebuilt by UpdateWind from windDirection and
        /// windSpeed with Y set to 0.
        /// </summary>
        private Vector3 wind;
        
        /// <summary>
        /// Rotation about Y by the negative wind direction, built in UpdateWind and applied in
        /// GetWind; until the first UpdateWind it is the default Matrix with all entries 0, which
        /// maps every vector to zero.
        /// </summary>
        private Matrix windMatrix;    
        
        private Vector3 sunPosition;
        private Vector3 sunDirection;        
        
        private float visibility;
       
        private Color sunColor;
        private Color moonColor;
        private Color atmosphereColor;

        /// <summary>
        /// Noise source for gusts and turbulence, sampled at position X / 30, total game time and
        /// position Z / 30, so the field drifts as the game runs.
        /// </summary>
        private Perlin turbulencePerlin;
        /// <summary>
        /// Random shift in [0, 100) added to the gust noise X coordinate, so separate instances
        /// sample different parts of the noise field.
        /// </summary>
        private float gustOffset;
        
        /// <summary>
        /// Layer tables of the standard atmosphere, matched by index: base altitude in metres, base
        /// temperature in kelvin and lapse rate in K per metre. Each temperature follows from the
        /// one before, e.g. 288.15 − 0.0065 × 11000 = 216.65 and 228.65 + 0.0028 × 15000 = 270.65.
        /// </summary>
        private static readonly float[] altitudes      = { 0f, 11000f, 20000f, 32000f, 47000f, 51000f, 71000f, 84852.0f };
        private static readonly float[] temperatures   = { 288.15f, 216.65f, 216.65f, 228.65f, 270.65f, 270.65f, 214.65f, 186.946f };
        private static readonly float[] tempGrads      = { -6.5f * 0.001f, 0.0f, 1.0f * 0.001f, 2.8f * 0.001f, 0.0f, -2.8f * 0.001f, -2.0f * 0.001f, 0.0f };

                       /// <summary>
                       /// Written by the LastWeatherDataPoints setter and by AddWindSamples, both
                       /// of which also set computeAllParameters to true; the constructor starts
                       /// that flag true as well.
                       /// </summary>
                       private WeatherDataPoint[] lastWeatherDataPoints;        private bool computeAllParameters;

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Atmosphere()
        {
            // Default surface layer: floor 0, no ceiling and both light heights 1, which give
            // GetWind a height span of 1 + 1 × 0.25 = 1.25.
            this.weatherLayers[(int)WeatherLightPosition.Surface] = new WeatherLayer()
            {
                layerFloor = 0.0f,
                layerCeiling = float.MaxValue,
                baseWeatherLightHeight = 1.0f,
                weatherLightHeight = 1.0f
            };

            // speed of sound, temperature dependent
            this.SpeedOfSound = (float)(Math.Sqrt(1.4f * 287.053f * this.surfaceTemperature));

            SunDirection = new Vector3(1.0f, 0.0f, 0.0f);
            
            this.atmosphereColor = Color.White;
            this.sunColor = new Color(.8f, .8f, .8f);
            this.moonColor = new Color(.1f, .1f, .1f);

            // Every progress field starts at 0, so each easing runs from the first Update; a value
            // meant to hold must go through its Set method before then, or it is driven toward its
            // target field, which starts at 0.
            this.visibility = 20.0f;
            this.computeAllParameters = true;
            this.turbulencePerlin = new LibNoise.Xna.Generator.Perlin();
            this.gustOffset = Random.Shared.NextSingle() * 100.0f;
        }

        public float Pressure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                pressure = value;
            }
        }

        public float RelativeHumidity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { relativeHumidity = value; }
        }

        /// <summary>
        /// The live value, the start and the target are all set at once, and t is reset to 0, so
        /// the next ten seconds of updates keep the value where it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSurfaceTemperature(float value, bool immediate = false)
        {
            surfaceTemperature = value;
            targetSurfaceTemperature = value;
            timeSurfaceTemperature = 0;
            startSurfaceTemperature = value;
        }
        
        public float SurfaceTemperature
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => surfaceTemperature;
        }

        /// <summary>
        /// Same scheme as SetSurfaceTemperature, going through the DewPoint setter; immediate is
        /// not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDewpoint(float value, bool immediate = false)
        {
            DewPoint = value;
            targetDewpoint = value;
            timeDewpoint = 0;
            startDewpoint = value;
        }
        
        public float DewPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                dewPoint = value;
            }
        }

        /// <summary>
        /// Live, start and target are set together and the easing restarts, so the value holds;
        /// immediate is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentTemperature(float value, bool immediate = false)
        {
            currentTemperature = value;
            targetCurrentTemperature = value;
            timeCurrentTemperature = 0;
            startCurrentTemperature = value;
        }
        
        public float CurrentTemperature
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => currentTemperature;
        }

        /// <summary>
        /// With force, the live value changes now, together with start and target. Without force,
        /// only start and target change, and the live value moves when UpdateWind next runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetWindDirection(float value, bool force)
        {
            targetWindDirection = value;
            timeWindDirection = 0;
            if (force)
                WindDirection = startWindDirection = value;
            else
                startWindDirection = value;
        }

        /// <summary>
        /// Same scheme as SetWindDirection, for the gust value that UpdateWind eases into
        /// gustSpeed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetGustVelocity(float value, bool force)
        {
            targetGustVelocity = value;
            timeGustVelocity = 0;
            if (force)
                GustSpeed = startGustVelocity = value;
            else
                startGustVelocity = value;
        }

        /// <summary>
        /// With force, the turbulenceFactor field is written directly instead of through its
        /// setter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetTurbulence(float value, bool force)
        {
            targetTurbulence = value;
            timeTurbulence = 0;
            if (force)
                turbulenceFactor = startTurbulence = value;
            else
                startTurbulence = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetWindVelocity(float value, bool force)
        {
            targetWindVelocity = value;
            timeWindVelocity = 0;
            if (force)
                WindSpeed = startWindVelocity = value;
            else
                startWindVelocity = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCurrentVisibility(float value, bool force)
        {
            targetVisibility = value;
            timeVisibility = 0;
            if (force)
                Visibility = startVisibility = value;
            else
                startVisibility = value;
        }

        /// <summary>
        /// Goes through the private setter, then makes start and target equal so the restarted
        /// easing keeps the value; immediate is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGroundElevationAtDewpointSampling(float elevation, bool immediate = false)
        {
            GroundElevationAtDewpointSampling = elevation;
            targetGroundElevationAtDewpointSampling = elevation;
            timeGroundElevationAtDewpointSampling = 0;
            startGroundElevationAtDewpointSampling = elevation;
        }
        
        public float GroundElevationAtDewpointSampling
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return groundElevationAtDewpointSampling; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { groundElevationAtDewpointSampling = value; }
        }

        /// <summary>
        /// Sets the live value through the private setter and holds it with equal start and target;
        /// immediate is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHumidityLayerThicknessMSL(float value, bool immediate = false)
        {
            HumidityLayerThicknessMSL = value;
            targetHumidityLayerAltitude = value;
            timeHumidityLayerAltitude = 0;
            startHumidityLayerAltitude = value;
        }
        
        public float HumidityLayerThicknessMSL
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return humidityLayerThicknessMSL; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { humidityLayerThicknessMSL = value; }
        }

        public float SpeedOfSound
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                speedOfSound = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCloudLayers(CloudLayer[] cloudLayer)
        {
            cloudLayers = cloudLayer;
        }

        /// <summary>
        /// Replaces the whole array reference; GetWind reads element 0 as the surface layer, so the
        /// new array needs at least one element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetWeatherLayers(WeatherLayer[] weatherLayers)
        {
            this.weatherLayers = weatherLayers;
        }

        public float AirDensity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                airDensity = value;
            }
        }
        /// <summary>
        /// Converts kg/m³ to slugs per cubic foot: the sea level density of 1.225 gives about
        /// 0.002377.
        /// </summary>
        public float AirDensitySlugsPerCubicFt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return airDensity * 0.00194032f; }
        }
        
        public float RelativeAirDensity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                relativeAirDensity = value;
            }
        }

        public float ActualPressure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                actualPressure = value;
            }
        }

        public float ActualVaporPressure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                actualVaporPressure = value;
            }
        }

        public float DensityAltitudeMeter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                densityAltitudeMeter = value;
            }
        }

        public float DensityAltitudeFeet
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                densityAltitudeFeet = value;
            }
        }
        
        public float HorsePower
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                horsePower = value;
            }
        }
        
        public float WindDirection
        {
            get { return windDirection; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { windDirection = value; }
        }

        public float WindSpeed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { windSpeed = value; }
        }

        public float GustSpeed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { gustSpeed = value; }
        }

        public float TurbulenceFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { turbulenceFactor = value; }
        }

        /// <summary>
        /// The setter lets callers overwrite the mean wind, but the next UpdateWind replaces it.
        /// </summary>
        public Vector3 Wind
        {
            get { return wind; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { wind = value; }
        }

        public float Visibility
        {
            get { return visibility; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { visibility = value; }
        }

        /// <summary>
        /// Writes the three live values without touching start, target or progress, and altitude is
        /// not read. If one of these easings is still running, the next UpdateWind replaces the
        /// value with its lerp: a surface temperature set here to 300 while easing from 280 to 290
        /// at t = 0.5 returns to about 285.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTemperature(float temperature, float altitude)
        {            
            surfaceTemperature = temperature;
            DewPoint = temperature;
            currentTemperature = temperature;
        }

        public Vector3 SunDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                sunDirection = value;
            }
        }

        public Color SunColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sunColor = value; }
        }

        public Color MoonColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { moonColor = value; }
        }

        public Color AtmosphereColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { atmosphereColor = value; }
        }

        public bool IsNight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Night when the Y of sunPosition is below −1.8; the vector is compared as stored,
                // without normalising.
                return sunPosition.Y < -1.8f;
            }
        }

        /// <summary>
        /// Call once per frame with the elapsed time, before GetWind, so the easings, the wind
        /// vector and windMatrix are current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(float dt)
        {            
            UpdateWind(dt);
            UpdatePressure(dt);
        }

        /// <summary>
        /// Derives wind speed from height above the surface layer floor and a gust from noise, then
        /// passes them to the five-argument overload; the eased windSpeed, gustSpeed and
        /// turbulenceFactor fields are not read here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetWind(ref Vector3 position, ref Vector3 outVector)
        {
            var lightPosition = WeatherLightPosition.Surface;
            var baseWeatherLightHeight = weatherLayers[(int)lightPosition].baseWeatherLightHeight;
            var weatherLightHeight = weatherLayers[(int)lightPosition].weatherLightHeight;
            // Height factor falls from 1 at the floor to 0 at floor + base + height × 0.25. With
            // the default layer that span is 1.25, so Y = 0.625 gives 0.5 and any Y at or above
            // 1.25 clamps to 0.
            float cfOfFlops = 1.0f - ((position.Y - weatherLayers[(int)lightPosition].layerFloor) * (1.0f / (baseWeatherLightHeight + weatherLightHeight * 0.25f)));
            var clampedCfOfFlops = MathHelper.Clamp(cfOfFlops, 0.0f, 1.0f);

            // Speed runs from 6 at the floor to 4 higher up; the gust is three times the noise at
            // a point shifted by gustOffset, and turbulence is fixed at 0.3.
            GetWind(ref position, ref outVector, 4.0f + clampedCfOfFlops * 2.0f, 3.0f * (float)turbulencePerlin.GetValue((double)position.X / 30.0 + gustOffset, InfiniteRunwayGame.Instance.TotalGameTime, (double)position.Z / 30.0), 0.3f);
        }


        /// <summary>
        /// The parameters hide the fields of the same names, so this overload uses only the passed
        /// values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetWind(ref Vector3 position, ref Vector3 outVector, float windSpeed, float gustSpeed, float turbulenceFactor)
        {
            // Adds the gust along X and subtracts it along Z, converts knots to m/s with 0.5144,
            // then adds noise scaled by turbulenceFactor. The offsets 128 and 256 sample separate
            // regions of one noise field for each axis. With speed 6, gust 0 and zero noise, X and
            // Z are both 3.0864 before rotation.
            outVector.X = (windSpeed + gustSpeed) * 0.5144f + (float)turbulencePerlin.GetValue((double)position.X * (1.0 / 30.0), InfiniteRunwayGame.Instance.TotalGameTime, (double)position.Z * (1.0 / 30.0)) * turbulenceFactor;
            // The vertical part is the horizontal sum times noise times 0.3, so it is zero when
            // speed plus gust is zero.
            outVector.Y = (windSpeed + gustSpeed) * 0.5144f * (float)turbulencePerlin.GetValue((double)position.X * (1.0 / 30.0) + 128.0, InfiniteRunwayGame.Instance.TotalGameTime, (double)position.Z * (1.0 / 30.0)) * 0.3f;
            outVector.Z = (windSpeed - gustSpeed) * 0.5144f + (float)turbulencePerlin.GetValue((double)position.X * (1.0 / 30.0) + 256.0, InfiniteRunwayGame.Instance.TotalGameTime, (double)position.Z * (1.0 / 30.0)) * turbulenceFactor;
            // Turns the local vector by the wind direction, so the result depends on the
            // windMatrix from the last UpdateWind.
            Vector3.Transform(ref outVector, ref windMatrix, out outVector);
        }       
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateWind(float dt)
        {
            // Each block advances one easing by dt × 0.1 and lerps the live value. Once progress
            // reaches 1 the block is skipped, so later direct writes to that value persist.
            if (timeSurfaceTemperature < 1.0f) 
            {
                timeSurfaceTemperature += dt * .1f;
                surfaceTemperature = MathHelper.Lerp(startSurfaceTemperature, targetSurfaceTemperature, timeSurfaceTemperature);
            }

            if (timeDewpoint < 1.0f)
            {
                timeDewpoint += dt * .1f;
                DewPoint = MathHelper.Lerp(startDewpoint, targetDewpoint, timeDewpoint);
            }

            if (timeCurrentTemperature < 1.0f)
            {
                timeCurrentTemperature += dt * .1f;
                currentTemperature = MathHelper.Lerp(startCurrentTemperature, targetCurrentTemperature, timeCurrentTemperature);
            }

            if (timeVisibility < 1.0f)
            {
                timeVisibility += dt * .1f;
                Visibility = MathHelper.Lerp(startVisibility, targetVisibility, timeVisibility);
            }

            if (timeTurbulence < 1.0f)
            {
                timeTurbulence += dt * .1f;
                turbulenceFactor = MathHelper.Lerp(startTurbulence, targetTurbulence, timeTurbulence);
            }

            if (timeWindVelocity < 1.0f)
            {
                timeWindVelocity += dt * .1f;
                WindSpeed = MathHelper.Lerp(startWindVelocity, targetWindVelocity, timeWindVelocity);
            }

            if (timeGustVelocity < 1.0f)
            {
                timeGustVelocity += dt * .1f;
                GustSpeed = MathHelper.Lerp(startGustVelocity, targetGustVelocity, timeGustVelocity);
            }

            if (timeWindDirection < 1.0f)
            {
                timeWindDirection += dt * .1f;
                // A plain lerp of degrees with no wrap, so easing from 350 to 10 would pass
                // through 180 at t = 0.5.
                WindDirection = MathHelper.Lerp(startWindDirection, targetWindDirection, timeWindDirection);
            }

            if (timeGroundElevationAtDewpointSampling < 1.0f)
            {
                timeGroundElevationAtDewpointSampling += dt * .1f;
                GroundElevationAtDewpointSampling = MathHelper.Lerp(startGroundElevationAtDewpointSampling, targetGroundElevationAtDewpointSampling, timeGroundElevationAtDewpointSampling);
            }

            if (timeHumidityLayerAltitude < 1.0f)
            {
                timeHumidityLayerAltitude += dt * .1f;
                HumidityLayerThicknessMSL = MathHelper.Lerp(startHumidityLayerAltitude, targetHumidityLayerAltitude, timeHumidityLayerAltitude);
            }

            // The matrix rotates by the negative direction about Y, while the wind vector below
            // takes cos for X and sin for Z of the positive direction.
            var convertedWindDirection = MathHelper.ToRadians(windDirection);            
            Matrix.CreateRotationY(-convertedWindDirection, out windMatrix);
            
            // from kts to m/s          
            
            const float windConversionRatio = 0.514444444f;
            var sineWindDirection = MathF.Sin(convertedWindDirection);
            var cosineWindDirection = MathF.Cos(convertedWindDirection);
            
            // Mean wind in m/s: direction 90 and speed 10 kt give X ≈ 0 and Z ≈ 5.144.
            wind = new Vector3
            {
                Z = sineWindDirection * this.windSpeed * windConversionRatio,
                Y = 0.0f,
                X = cosineWindDirection * this.windSpeed * windConversionRatio
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePressure(float dt)
        {
        }        

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Render()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawBillboard(Vector3 position)
        {
        }

        public WeatherDataPoint[] LastWeatherDataPoints
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                lastWeatherDataPoints = value;
                ComputeAllParameters = true;                
            }
        }

        /// <summary>
        /// Same effect as the LastWeatherDataPoints setter; the array is kept by reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddWindSamples(WeatherDataPoint[] weatherDataPoint)
        {
            lastWeatherDataPoints = weatherDataPoint;
            ComputeAllParameters = true;
        }

        public bool ComputeAllParameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.computeAllParameters = value; }
        }
    }
}
