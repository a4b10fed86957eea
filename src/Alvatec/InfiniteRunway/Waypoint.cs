/*
 * Represents one flight plan entry, or a group of entries when it has a child list. Only ICAO,
 * Location and Name carry DataContract and protobuf attributes. Track, distance, ETE, altitude,
 * grouping and procedure values are left out of both formats. A group builds its FriendlyName from
 * its first and last children.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.Framework;
using Alvatec.Framework.AviationData;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    [ProtoContract]
    public class Waypoint
    {
        #region Fields

        // Core members
        string icao;
        Coordinate location;
        string name;
        float desiredTrack;
        string friendlyName;
        float distanceToNext;
        float cummulativeDistance;
        IWaypoint waypointInfo;
        float eteToNext;
        float cummulativeETE;
        int altitude;
        string altitudeStr;
        double magneticVariation;

        // Grouping members
        Waypoint parent;
        List<Waypoint> children;
        int groupIndex;
        int index;
        int startIndex;

        // Flight plan members
        ProcedureType procedureType;
        #endregion

        /// <summary>
        /// A flight plan waypoint at a map item (an airport, navaid or fix).
        /// </summary>
        public static Waypoint Create(object item)
        {
            // A non-IWaypoint item makes the cast throw, and a null item fails when ICAO is read.
            // The waypoint copies the identity fields and also keeps the source object.
            var info = (IWaypoint)item;
            return new Waypoint { ICAO = info.ICAO, Name = info.Name, Location = info.Location, WaypointInfo = info };
        }

        #region Properties

        // Core properties
        [DataMember]
        [ProtoMember(1)]
        public string ICAO { get { return icao; } set { icao = value; } }
        /// <summary>
        /// The protobuf field numbers 1 to 3 identify members in stored data, so changing them
        /// breaks reading existing payloads.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public Coordinate Location { get { return location; } set { location = value; } }
        [DataMember]
        [ProtoMember(3)]
        public string Name { get { return name; } set { name = value; } }
        public float DesiredTrack { get { return desiredTrack; } set { desiredTrack = value; } }
        public string FriendlyName
        {
            get
            {
                // Children with friendly name "X" and ICAO codes A to B give "X A►B". A child that
                // is itself a group uses its own built name. An empty child list makes children[0]
                // throw.
                if (IsGroup)
                    return children[0].FriendlyName + " " + children[0].ICAO + "\u25BA" + children[children.Count - 1].ICAO;

                return friendlyName;
            }
        }
        public float DistanceToNext { get { return distanceToNext; } set { distanceToNext = value; } }
        public float CummulativeDistance { get { return cummulativeDistance; } set { cummulativeDistance = value; } }
        public IWaypoint WaypointInfo { get { return waypointInfo; } set { waypointInfo = value; } }
        public float ETEToNext { get { return eteToNext; } set { eteToNext = value; } }
        public float CummulativeETE { get { return cummulativeETE; } set { cummulativeETE = value; } }
        public int Altitude { get { return altitude; } set { altitude = value; } }
        /// <summary>
        /// The top of descent, where VNAV leaves its altitude for the next one.
        /// </summary>
        public bool IsTOD { get; set; }
        public string AltitudeStr { get { return altitudeStr; } set { altitudeStr = value; } }
        public double MagneticVariation { get { return magneticVariation; } internal set { magneticVariation = value; } }

        // Grouping properties
        public bool IsGroup { get { return children != null; } }
        public Waypoint ParentGroup { get { return parent; } internal set { parent = value; } }
        /// <summary>
        /// The grouping setters are internal and unserialized, so group structure has to be rebuilt
        /// after loading.
        /// </summary>
        public List<Waypoint> Children { get { return children; } internal set { children = value; } }
        public int GroupIndex { get { return groupIndex; } internal set { groupIndex = value; } }
        public int Index { get { return index; } internal set { index = value; } }
        public int GroupStartIndex { get { return startIndex; } internal set { startIndex = value; } }

        // Flight plan properties
        public ProcedureType ProcedureType { get { return procedureType; } set { procedureType = value; } }
        #endregion
    }
}
