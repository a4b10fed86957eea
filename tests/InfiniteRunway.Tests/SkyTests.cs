using System;
using System.Reflection;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Instruments")]
    public class SkyTests
    {
        // At the March equinox the sun stands over 0N 90E at 06:00 UTC (noon there) and under it at 18:00. By day
        // the haze of a point 20 km off lets through more red than blue and fills in what it takes.
        [Fact]
        public void SunOverTheEquatorLightsTheSceneAtLocalNoonAndHasSetAtMidnight()
        {
            var core = new InfiniteRunwayCore(null);
            core.ShadingData.cameraPositionD = new Vector3D(0, Ellipsoid.Default.SemiMajorAxis + 100, 0);
            var sky = new AtmosphereV2();

            sky.Update(0, new DateTime(2024, 3, 20, 6, 0, 0, DateTimeKind.Utc), new Atmosphere());
            Assert.True(sky.DayLight);
            Assert.Equal(1.0, sky.LightIntensity, 6);
            Assert.Equal(1.0, sky.DaylightAmbientAttenuation, 6);

            var point = new Vector3(20000, (float)Ellipsoid.Default.SemiMajorAxis, 0);
            var aerial = new Vector3D[1];
            var attenuation = new Vector3D[1];
            sky.ComputeAerial(ref point, aerial, attenuation);
            Assert.InRange(attenuation[0].Z, 0.1, attenuation[0].X);
            Assert.InRange(attenuation[0].X, 0.0, 0.99);
            Assert.Equal(1.0 - attenuation[0].Z, aerial[0].Z, 6);

            sky.Update(0, new DateTime(2024, 3, 20, 18, 0, 0, DateTimeKind.Utc), new Atmosphere());
            Assert.False(sky.DayLight);
            Assert.Equal(0.0, sky.DaylightAmbientAttenuation);
            Assert.InRange(sky.LightIntensity, 0.0, 0.1);
        }

        // Weather forced onto the atmosphere (as the weather page and a flight's first weather do) holds through the
        // updates after it: 20 kt from 90 blows 10.29 m/s along Z, and the surface temperature stays 15.
        [Fact]
        public void ForcedWeatherHoldsThroughTheNextUpdate()
        {
            var atmosphere = new Atmosphere();
            foreach (var (setter, value) in new[] { ("SetWindVelocity", 20f), ("SetWindDirection", 90f) })
                typeof(Atmosphere).GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(atmosphere, new object[] { value, true });
            atmosphere.SetSurfaceTemperature(15, true);

            atmosphere.Update(0.1f);
            Assert.Equal(20 * 0.514444444f, atmosphere.Wind.Z, 3);
            Assert.Equal(0, atmosphere.Wind.X, 3);
            Assert.Equal(15, atmosphere.SurfaceTemperature);
        }
    }
}
