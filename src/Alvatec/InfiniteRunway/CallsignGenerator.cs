/*
 * Builds random callsigns from N, a number from 0 to 998 and two letters from A to Y, and random
 * flight numbers from 0 to 998, seeding a new Random from the tick count on each call.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public static class CallsignGenerator
    {
        public static String GenerateCallsign()
        {
            String callsign = "N";
            Random r = new Random(Environment.TickCount);
            // The number is not padded, so 7 gives N7 and the callsign length varies.
            callsign = callsign + r.Next(999).ToString();
            int max = 25;
            callsign = callsign + ((Char)(r.Next(max) + 65)).ToString();
            callsign = callsign + ((Char)(r.Next(max) + 65)).ToString();
            return callsign;
        }

        public static String GenerateFlightNumber()
        {
            Random r = new Random(Environment.TickCount);
            return r.Next(999).ToString();
        }
    }
}
