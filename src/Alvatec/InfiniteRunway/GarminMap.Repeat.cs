/*
 * Keeps the primary map view centred and turned with the aircraft. Constructing it fetches two
 * fonts and resolves named states into static handles, so every new instance overwrites the same
 * fields. Render reads position and heading through rc.GamePlugins and writes centre, heading, a
 * fixed elevation and the given range into MapManager.PrimaryMap's state.
 */
using System.Text;
using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Alvatec.Audio;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    internal class GarminMap
    {
        private static StateHandle headingState;
        private static StateHandle latitudeState;
        private static StateHandle longitudeState;
        
        private static StateHandle flightplanUpdateTimeState;
        private static StateHandle flightPlanRouteState;
        private static StateHandle flightPlanCoordinatesState;
        private static StateHandle flightPlanNextWptNameState;
        private static StateHandle flightPlanNextWptIndexState;

        private static double[] fplLatitudes;
        private static double[] fplLongitudes;
        private static string[] fplNames;

        public struct State
        {
            public long LastFPLUpdateTime;
            public int Range;
            internal float MagneticDeviation;
        }

        private static State[] states;

        private int handle;

        private static StringBuilder stringBuilder;

        private static int fontDejaVuSansCondensedBold8;
        private static int fontDejaVuSansCondensedBold14;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GarminMap()
        {
            // The builder is static as well, so each construction replaces it for all instances.
            stringBuilder = new StringBuilder();

            fontDejaVuSansCondensedBold8 = FontManager.GetFontFromDefinition("FontDejaVuSansCondensedBold8");
            fontDejaVuSansCondensedBold14 = FontManager.GetFontFromDefinition("FontDejaVuSansCondensedBold14");

            // get/create necessary states for the map
            headingState = StateManager.GetState("A32XGadgets.a320.Heading");
            latitudeState = StateManager.GetState("Latitude");
            longitudeState = StateManager.GetState("Longitude");

            // get/create flightplan states
            flightplanUpdateTimeState = StateManager.GetState("FPLUpdateTime");
            flightPlanRouteState = StateManager.GetState("FPL.Route");
            flightPlanCoordinatesState = StateManager.GetState("FPL.Coordinates");
            flightPlanNextWptNameState = StateManager.GetState("FPL.NextWpt.Name");
            flightPlanNextWptIndexState = StateManager.GetState("FPL.NextWpt.Index");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Render(RenderingContext rc, ref Rectangle bounds, ref long lastFPLUpdateTime, ref float magneticDeviation, ref int range, Vector2D fplOffset, bool renderIndicators = true)
        {
            var map = MapManager.PrimaryMap;
            // Nothing is changed when there is no primary map or it has no state.
            if (map == null)
                return;

            if (map.State == null)
                return;


            var planeCoordinate = new GeoCoordinate(rc.GamePlugins.GetStateValue<double>(latitudeState), rc.GamePlugins.GetStateValue<double>(longitudeState));

            var mapCoordinates = map.State.Center;
            // The map keeps its own centre while the aircraft stays within 75 times
            // UnitHelper.Miles.ToNauticalMiles of it, in the units Distance returns; beyond that
            // the centre jumps to the aircraft.
            if (planeCoordinate.Distance(mapCoordinates) > 75 * UnitHelper.Miles.ToNauticalMiles)
            {
                mapCoordinates = planeCoordinate;
            }

            map.State.Heading = rc.GamePlugins.GetStateValue<double>(headingState);

            map.State.Center = mapCoordinates;
            // Elevation is fixed at 25500 whatever the aircraft's altitude; range is read through
            // its ref parameter but not written back.
            map.State.Elevation = 25500;
            map.State.Range = range;
            map.State.UseFixedTrackUpAngle = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Destroy()
        {

        }
    }
}
