using System.Runtime.Serialization;

using Alvatec;

namespace Alvatec.PRIRETRO
{
	/// <summary>
	/// Retrieve a list of live ATC Airplanes.
	///</summary>
	[DataContract]
	public class APIATCAirplanes
	{
        /// <summary>
        /// Airplanes that are online.
        /// </summary>
        [DataMember]
        public APIATCAirplane[] Airplanes
        {
            get
            {
                // Can be null when no list has been assigned to the field, so callers should check
                // before iterating.
                return planes;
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
        /// Backs Airplanes. Nothing in this class fills or replaces it.
        /// </summary>
        private APIATCAirplane[] planes;
        #pragma warning restore
        #endregion
    }

	/// <summary>
	/// ATC Airplane.
	/// </summary>
	[DataContract]
	public class APIATCAirplane
	{
        /// <summary>
        /// The latitude of the airplane.
        /// </summary>
        [DataMember]
        public double Latitude
        {
            get
            {
                // Latitude and Longitude are doubles, while Altitude is a float. Keep these types
                // if the members are used for serialization.
                return lat;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// The longitude of the airplane.
        /// </summary>
        [DataMember]
        public double Longitude
        {
            get
            {
                return lon;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }
        
        /// <summary>
        /// The altitude of the airplane.
        /// </summary>
        [DataMember]
        public float Altitude
        {
            get
            {
                return altitude;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// The vertical speed of the airplane.
        /// </summary>
        [DataMember]
        public int VerticalSpeed
        {
            // Vertical speed is a whole number, so any fractional part is lost before it reaches
            // this property.
            get
            {
                return verticalSpeed;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// The heading of the airplane.
        /// </summary>
        [DataMember]
        public int Heading
        {
            // Heading, like Velocity, is an int, so the value carries no fraction of a unit.
            get
            {
                return heading;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// The horizontal velocity of the airplane.
        /// </summary>
        [DataMember]
        public int Velocity
        {
            get
            {
                return velocity;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// The user-specified name of the airplane/user.
        /// </summary>
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }
        

        /// <summary>
        /// The ID of the airplane.
        /// </summary>
        [DataMember]
        public string ID
        {
            get
            {
                return id;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// The Flight ID of the airplane.
        /// </summary>
        [DataMember]
        public string FlightID
        {
            get
            {
                return flightId;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }

        }
        /// <summary>
        /// The Livery ID of the airplane.
        /// </summary>
        [DataMember]
        public string LiveryID
        {
            get
            {
                return liveryID;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// The User ID of the airplane.
        /// </summary>
        [DataMember]
        public string UserID
        {
            get
            {
                return userID;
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
        /// Backing fields for the data members above. Field names differ from property names
        /// (lat/Latitude, flightId/FlightID), so renaming one does not rename the other.
        /// </summary>
        private double lat;
        private double lon;
        private float altitude;
        private int verticalSpeed;
        private int heading;
        private int velocity;
        /// <summary>
        /// The string fields default to null, not empty, until they are assigned.
        /// </summary>
        private string name;
        private string id;
        private string flightId;
        private string liveryID;
        private string userID;

        #pragma warning restore
        #endregion
	}
}
