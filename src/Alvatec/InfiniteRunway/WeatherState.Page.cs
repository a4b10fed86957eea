using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The weather as the weather page shows it: the visibility it may be set to (up to the 50 km
    /// the weather service sets when nothing limits it), what limits it, and how hard it rains.
    /// </summary>
    public partial class WeatherState
    {
        public float MaximumVisibility => 50000;

        public bool UseCustomVisibility { get; set; }

        /// <summary>
        /// The weather layers' precipitation first; without one, fog below 1 km and mist below 5 km.
        /// </summary>
        public VisibilityTypes VisibilityType
        {
            get
            {
                var precipitation = WeatherLayers?.Select(x => x.Precipitation).ToArray() ?? new ATC.Precipitation[0];
                if (precipitation.Contains(ATC.Precipitation.Thunderstorms))
                    return VisibilityTypes.Thunderstorm;
                if (precipitation.Contains(ATC.Precipitation.Snow))
                    return VisibilityTypes.Snow;
                if (precipitation.Contains(ATC.Precipitation.Rain))
                    return VisibilityTypes.Heavy_Rain;
                if (precipitation.Contains(ATC.Precipitation.Fog) || Visibility < 1000)
                    return VisibilityTypes.Fog;
                return Visibility < 5000 ? VisibilityTypes.Mist : VisibilityTypes.Unlimited_Visibility;
            }
        }

        public float RainIntensity => WeatherLayers != null && WeatherLayers.Any(x => x.Precipitation == ATC.Precipitation.Rain) ? 1 : 0;

        /// <summary>
        /// The visibility the user set on the weather page is kept (the stations' reports no longer
        /// change it) and goes to the flight's atmosphere now.
        /// </summary>
        public void UpdateAtmosphere()
        {
            UseCustomVisibility = true;
            InfiniteRunwayGame.Instance.WeatherManagerService.UpdateAtmosphereInfo(true);
        }
    }
}
