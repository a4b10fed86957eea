/*
 * Holds process-wide ATC state in static fields: the current airplane entity, one shared user
 * aircraft state, and lookup tables keyed by character or by heading number.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    public static class ATCUtilities
    {
        public static AirplaneEntity CurrentAirplaneEntity;
        /// <summary>
        /// Created once when the class is first used, and every caller reads this same instance
        /// until something assigns a new one to the public field.
        /// </summary>
        public static UserAircraftState UserAircraftState = new UserAircraftState();

        private static Dictionary<char, string> letters;
        private static Dictionary<char, string> numbers;
        private static Dictionary<int, string> headingStrings;



        public static Dictionary<char, string> Letters
        {
            set
            {
            }
        }



        private static void InitializeLetters()
        {
        }

    }
}
