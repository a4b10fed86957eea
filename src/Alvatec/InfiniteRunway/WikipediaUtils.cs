/*
 * Models nearby Wikipedia lookups: GetNearbyEntries takes a coordinate and a callback that
 * receives an array of WikipediaEntry objects, each with a title, a location and a summary. The
 * nested Root, Query and Geosearch classes are data contracts for a geosearch JSON response. Root
 * holds batchcomplete and query, query holds a geosearch array, and each element carries pageid,
 * ns, title, lat, lon, dist and primary.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Runtime.CompilerServices;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway
{
    public class WikipediaUtils
    {
        #region WikipediaEntry

        public class WikipediaEntry
        {
            #region Private Variables

            private string m_szTitle;
            private Coordinate m_BaseLocation;
            private string m_szSummary;
            #endregion

            #region Public Properties

            public string Title
            {
                set
                {
                }
            }

            public Coordinate Location
            {
                set
                {
                    m_BaseLocation = value;
                }
            }

            public string Summary
            {
                set
                {
                }
            }

            #endregion
        }

        #endregion

        #region Root

        /// <summary>
        /// With [DataContract], DataContractJsonSerializer reads and writes only [DataMember]
        /// members; the private m_ fields carry no attribute and are never serialized directly.
        /// </summary>
        [DataContract]
        public class Root
        {
            private string m_batchcomplete;
            private Query m_query;

            #region Properties

            /// <summary>
            /// No Name is given, so the JSON key is the property name itself, matched
            /// case-sensitively; renaming batchcomplete or query changes the key the serializer
            /// looks for.
            /// </summary>
            [DataMember]
            public string batchcomplete
            {
                get { return m_batchcomplete; }
                set
                {
                }
            }

            [DataMember]
            public Query query
            {
                get { return m_query; }
                set
                {
                }
            }

            #endregion
        }

        /// <summary>
        /// A response without a geosearch key leaves this array null, since missing members keep
        /// their default unless marked IsRequired.
        /// </summary>
        [DataContract]
        public class Query
        {
            private Geosearch[] m_geosearch;

            #region Properties

            [DataMember]
            public Geosearch[] geosearch
            {
                get { return m_geosearch; }
                set
                {
                }
            }

            #endregion
        }

        /// <summary>
        /// One search hit; keys absent from the JSON leave numbers at 0 and strings at null,
        /// indistinguishable from real values.
        /// </summary>
        [DataContract]
        public class Geosearch
        {
            private int m_pageid;
            private int m_ns;
            private string m_title;
            private double m_lat;
            private double m_lon;
            private double m_dist;
            private string m_primary;

            #region Properties

            [DataMember]
            public int pageid
            {
                get { return m_pageid; }
                set
                {
                }
            }

            [DataMember]
            public int ns
            {
                get { return m_ns; }
                set
                {
                }
            }

            [DataMember]
            public string title
            {
                get { return m_title; }
                set
                {
                }
            }

            [DataMember]
            public double lat
            {
                get { return m_lat; }
                set
                {
                }
            }

            [DataMember]
            public double lon
            {
                get { return m_lon; }
                set
                {
                }
            }

            [DataMember]
            public double dist
            {
                get { return m_dist; }
                set
                {
                }
            }
            [DataMember]
            public string primary
            {
                get { return m_primary; }
                set
                {
                }
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// Static and callback-based: results arrive through completed as a WikipediaEntry array
        /// rather than as a return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetNearbyEntries(Coordinate location, Action<WikipediaEntry[]> completed)
        {
        }
    }
}
