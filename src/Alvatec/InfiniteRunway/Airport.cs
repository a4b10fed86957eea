/*
 * Holds one airport's definition, its runway objects and its scenery, and passes per-frame updates
 * and a world position on to every runway. The constructor converts the definition's elevation
 * from feet to meters once. The runways array stays null until the Runways setter is called, so
 * the update loops and the PositionD setter do nothing until then. A static check decides whether
 * a start location's ramp size fits an aircraft's category.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class Airport
    {
        private AirportDefinition definition;
        private Runway[] runways;
        private double distance;
        private float magneticDeviation;
        public AirportDefinition Definition
        {
            get { return definition; }
            set { definition = value; }
        }

        public Runway[] Runways
        {
            get { return runways; }
            set { runways = value; }
        }

        public float ElevationInMeters { get; private set; }

        /// <summary>
        /// The airport's scenery (pavements, markings, buildings, models, lights), once loaded.
        /// </summary>
        public AirportPackageDataModel sceneryDataModel;

        public Airport(AirportDefinition definition)
        {
            Definition = definition;
            // Computed only here, so assigning a new Definition later leaves ElevationInMeters at
            // the old value.
            ElevationInMeters = (float)Core.FlightSimUtils.ConvertFeetToMeters(definition.ElevationInFeet);
        }

        public SceneryManagerItemBase GetObjectInfo(int id)
        {
            // sceneryDataModel is a public field that stays null until assigned, so calling this
            // earlier throws NullReferenceException.
            return sceneryDataModel.GetObjectInfo(id);
        }

        internal void Update(float dt)
        {
            // Runways are null until assigned, for example by the manager's LoadContent, and until
            // then there is nothing to update.
            if (runways is not null)
            {
                foreach (Runway runway in runways)
                {
                    runway.Update(dt);
                }
            }
        }

        internal void UpdateApproaches(float dt)
        {
            if (runways is not null)
            {
                foreach (Runway runway in runways)
                {
                    runway.UpdateApproaches(dt);
                }
            }
        }

        public Vector3D PositionD
        {
            set
            {
                if (runways is not null)
                {
                    foreach (Runway runway in runways)
                    {
                        // Every runway gets the same position value.
                        runway.PositionD = value;
                    }
                }
            }
        }

        public double Distance
        {
            set { distance = value; }
        }

        public float MagneticDeviation
        {
            get { return magneticDeviation; }
            set { magneticDeviation = value; }
        }

        /// <summary>
        /// A start location suits the aircraft when its ramp is at least the aircraft's category,
        /// or of unknown size unless requireKnownSize; with no aircraft every location suits.
        /// </summary>
        public static bool IsStartLocationCompatibleWithAircraft(StartLocation startLocation, AircraftDataModel aircraft, bool requireKnownSize)
        {
            // With no aircraft, or an aircraft without a configuration package, every start
            // location is accepted.
            if (aircraft == null || aircraft.ConfigurationPackage == null)
                return true;
            if (startLocation.Size == RampSize.Unknown)
                return !requireKnownSize;
            // Compares the underlying integers of two different enums, so both must use one
            // numeric scale: a ramp whose Size is 3 accepts categories 0 to 3 and rejects 4.
            return (int)startLocation.Size >= (int)aircraft.ConfigurationPackage.Category;
        }
    }
}
