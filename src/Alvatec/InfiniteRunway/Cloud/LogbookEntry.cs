/*
 * Holds one flight-log record: an id, the flight date, the aircraft, day, night and total flight
 * time, origin and destination airports, landing and crash counts, and the owning user's id. Most
 * values go in through write-only properties into private fields, so outside code can set them but
 * never read them back through this type.
 */
using System;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Cloud
{
    public class LogbookEntry
    {
        string id;
        double dayTime;
        double nightTime;
        double totalTime;
        string originAirport;
        string destinationAirport;
        int landingCount;
        int crashCount;
        string userId;

        public string Id
        {
            set{ id = value; }
        }
        /// <summary>
        /// Date and AircraftID are the only auto-properties, and so the only values that can be
        /// both set and read.
        /// </summary>
        public DateTime Date { get; set; }
        public Guid AircraftID { get; set; }
        public double DayTime
        {
            set{ dayTime = value; }
        }
        public double NightTime
        {
            set{ nightTime = value; }
        }
        public double TotalTime
        {
            set{ totalTime = value; }
        }
        public string OriginAirport
        {
            set{ originAirport = value; }
        }
        public string DestinationAirport
        {
            set{ destinationAirport = value; }
        }
        public int LandingCount
        {
            set{ landingCount = value; }
        }
        public int CrashCount
        {
            set{ crashCount = value; }
        }
        public string UserID
        {
            set{ userId = value; }
        }
    }
}
