using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The airports as the scenery and the map use them: looked up by definition or position, their
    /// scenery drawn and rebuilt, the surface textures by type, and the airport nearest the user's
    /// aircraft kept up to date.
    /// </summary>
    public partial class AirportManager
    {
        /// <summary>
        /// How runway names are shown: distances in metres.
        /// </summary>
        private static class Settings
        {
            public static class Current
            {
                public static class NameDisplay
                {
                    public static Color CurrentRunway = Color.Yellow;
                    public static float CurrentRunwayDistance = 5000.0f;
                    public static float FadeRunwayDistance = 6000.0f;
                    public static float DefaultRunwayDistance = 500.0f;
                }
            }
        }

        private bool visible = true;
        private float framesPerSecond;
        private bool windSpeedDirty;
        private float lastWindVelocity = float.NaN;

        private static double CameraAltitude => InfiniteRunwayCore.Instance.CurrentCamera?.Location.Altitude ?? 0.0;

        /// <summary>
        /// The airport of that definition, added to the list with its runways on first use.
        /// </summary>
        public Airport GetAirport(AirportDefinition definition)
        {
            lock (airports)
            {
                Airport airport = airports.Find(a => a.Definition.ICAO == definition.ICAO);
                if (airport == null)
                {
                    airport = new Airport(definition);
                    airport.Runways = definition.Runways.Select(runwayDefinition => new Runway(runwayDefinition, airport)).ToArray();
                    airports.Add(airport);
                }
                return airport;
            }
        }

        public Airport GetNearestAirport(Coordinate location)
        {
            lock (airports)
            {
                Airport nearest = null;
                double nearestDistance = double.MaxValue;
                foreach (Airport airport in airports)
                {
                    double distance = Coordinate.Distance(location, airport.Definition.Location);
                    if (distance < nearestDistance)
                    {
                        nearest = airport;
                        nearestDistance = distance;
                    }
                }
                return nearest;
            }
        }

        /// <summary>
        /// Rebuilds the buildings, pavements and lights of every loaded airport scenery.
        /// </summary>
        public void InvalidateBuildings()
        {
            lock (airports)
            {
                foreach (Airport airport in airports)
                    airport.sceneryDataModel?.Invalidate();
            }
        }

        public Texture2D GetTextureForRunwaySurfaceType(SurfaceType surfaceType)
        {
            if (runwaySurfaceTextureByType.Count == 0)
                LoadContent();
            return runwaySurfaceTextureByType.TryGetValue((int)surfaceType, out Texture2D texture) ? texture : runwaySurfaceTextureByType[1];
        }

        public Texture2D GetTextureForPavementSurfaceType(SurfaceType surfaceType)
        {
            if (pavementSurfaceTextureByType.Count == 0)
            {
                foreach (SurfaceType type in Enum.GetValues<SurfaceType>())
                    pavementSurfaceTextureByType[(int)type] = GetTextureForRunwaySurfaceType(type);
            }
            return pavementSurfaceTextureByType.TryGetValue((int)surfaceType, out Texture2D texture) ? texture : GetTextureForRunwaySurfaceType(surfaceType);
        }

        private void RenderSceneries(bool inside)
        {
            if (!visible)
                return;
            lock (airports)
            {
                foreach (Airport airport in airports)
                    airport.sceneryDataModel?.Render();
            }
        }

        private void RenderSceneryLights(float dt)
        {
            if (!visible)
                return;
            lock (airports)
            {
                foreach (Airport airport in airports)
                    airport.sceneryDataModel?.RenderLights(dt);
            }
        }

        /// <summary>
        /// Every nearestAirportUpdateInterval seconds the airports within the visibility range of
        /// the user's aircraft are looked up: the nearest becomes the aircraft's, the list goes to
        /// ATC. A change of the wind marks the runways' crosswind displays for redrawing.
        /// </summary>
        private void UpdateNearestAirport(float dt)
        {
            if (dt > 0)
                framesPerSecond = 1.0f / dt;

            WeatherState weather = InfiniteRunwayCore.Instance.CurrentSituation?.Weather;
            if (weather != null && weather.WindVelocity != lastWindVelocity)
            {
                windSpeedDirty = true;
                lastWindVelocity = weather.WindVelocity;
            }

            nearestAirportUpdateTime += dt;
            if (nearestAirportUpdateTime < nearestAirportUpdateInterval || UserAircraft.Instance?.State == null)
                return;
            nearestAirportUpdateTime = 0.0f;

            IList<AirportDefinition> nearestAirports = InfiniteRunwayCore.Instance.AviationDataManager.GetAirportsInRange(UserAircraft.Instance.State.Location, airportVisiblityRange);
            UserAircraft.Instance.State.NearestAirport = nearestAirports.Count > 0 ? GetAirport(nearestAirports[0]) : null;
            if (InfiniteRunwayCore.Instance.ATCManager != null)
                InfiniteRunwayCore.Instance.ATCManager.NearestAirports = nearestAirports;
        }
    }
}
