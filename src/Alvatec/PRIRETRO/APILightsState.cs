using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
	/// <summary>
	/// Lights API State.
	///</summary> 
	[DataContract]
	public class APILightsState : APIResponse
	{
        /// <summary>
        /// Get whether landing lights are on.
        /// </summary>
        [DataMember]
        public bool LandingLights
        {
            get
            { 
                // Returns the backing field as stored. An instance nobody has written to reports
                // false.
                return landingLights;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Get whether taxi lights are on.
        /// </summary>
        [DataMember]
        public bool TaxiLights
        {
            get
            {
                return taxiLights;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Get whether strobe lights are on.
        /// </summary>
        [DataMember]
        public bool StrobeLights
        {
            get
            {
                return strobeLights;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Get whether nav lights are on.
        /// </summary>
        [DataMember]
        public bool NavLights
        {
            get
            {
                return navLights;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Get whether beacon lights are on.
        /// </summary>
        [DataMember]
        public bool BeaconLights
        {
            get
            {
                return beaconLights;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Get whether the seatbelt signs are on.
        /// </summary>
        [DataMember]
        public bool SeatbeltSign
        {
            get
            {
                // The property is named SeatbeltSign, but the field behind it is named seatbelts.
                return seatbelts;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Get whether the no smoking signs are on.
        /// </summary>
        [DataMember]
        public bool NoSmokingSign
        {
            get
            {
                // The property is named NoSmokingSign, but the field behind it is named noSmoking.
                return noSmoking;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        #region Private Members
        #pragma warning disable

        /// <summary>
        /// These fields back the read-only getters above. The property setters store nothing, so
        /// these fields are the only source of each value.
        /// </summary>
        private bool landingLights;
        private bool taxiLights;
        private bool strobeLights;
        private bool navLights;
        private bool beaconLights;
        private bool seatbelts;
        private bool noSmoking;

        #pragma warning restore
        #endregion
    }
}
