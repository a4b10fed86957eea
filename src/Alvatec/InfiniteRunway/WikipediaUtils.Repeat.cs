/*
 * Declares data-contract classes for a geosearch lookup result and an app-side entry type. It also
 * declares GetNearbyEntries, which takes a location and reports entries through a callback.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Alvatec.InfiniteRunway
{
    public class WikipediaUtils
    {
        /// <summary>
        /// One search hit with page ID, namespace, title, coordinates, distance and primary. The
        /// names are lowercase to match the JSON keys, because DataMember without a Name uses the
        /// property name.
        /// </summary>
        [DataContract]
        public class Geosearch
        {
            [DataMember]
            public int pageid { get; set; }

            [DataMember]
            public int ns { get; set; }

            [DataMember]
            public string title { get; set; }

            [DataMember]
            public double lat { get; set; }

            [DataMember]
            public double lon { get; set; }

            [DataMember]
            public double dist { get; set; }

            [DataMember]
            public string primary { get; set; }
        }

        [DataContract]
        public class Query
        {
            [DataMember]
            public Geosearch[] geosearch { get; set; }
        }

        /// <summary>
        /// The top-level object, holding batchcomplete and the query that carries the geosearch
        /// array.
        /// </summary>
        [DataContract]
        public class Root
        {
            [DataMember]
            public string batchcomplete { get; set; }

            [DataMember]
            public Query query { get; set; }
        }

        /// <summary>
        /// Not a data contract; holds a title, a Coordinate location and a summary.
        /// </summary>
        public class WikipediaEntry
        {
            public string Title { get; set; }
            public Coordinate Location { get; set; }
            public string Summary { get; set; }
        }

        /// <summary>
        /// Results arrive through the completed callback rather than as a return value.
        /// </summary>
        public static void GetNearbyEntries(Coordinate location, Action<WikipediaEntry[]> completed)
        {
        }
    }
}
