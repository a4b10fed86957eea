using System;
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
    }
}
