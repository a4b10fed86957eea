/*
 * Carries one notice for a location: its title and text, position and radius, optional floor,
 * ceiling and minimum grade level, a start and end time, and display data such as an image and a
 * pin flag. Every property can be set from outside but read only inside the class.
 */
using System;
using System.Runtime.Serialization.Json;

namespace Alvatec.InfiniteRunway
{
    public class Notam
    {
        [System.Runtime.Serialization.DataMember]
        public string URL { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string Type { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string State { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string SessionID { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public int Radius { set; private get; }

        /// <summary>
        /// This is nullable, so a missing value stays null rather than becoming 0, unlike Radius.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? MinGradeLevel { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string ImageUrl { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string ShortMessage { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public bool Pinned { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string Message { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public double Longitude { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public double Latitude { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public int Id { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string ICAO { set; private get; }

        /// <summary>
        /// Floor and Ceiling are both nullable and are not checked against each other here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? Floor { set; private get; }

        /// <summary>
        /// Nothing here requires EndTime to come after StartTime; if unset, both keep DateTime's
        /// default value.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime EndTime { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public int? Ceiling { set; private get; }

        /// <summary>
        /// Boundaries is kept as raw text; this class does not parse it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Boundaries { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string Author { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public DateTime StartTime { set; private get; }

        [System.Runtime.Serialization.DataMember]
        public string Title { set; private get; }
    }
}
