/*
 * Holds one airport's scenery and navigation data as a protobuf contract: the members tagged 1 to
 * 17 are serialized, while AirportClass, Id, the procedure members, Status and CurrentRunway are
 * not. GetById reads a record from the database files and stamps it with the id it was requested
 * by. The constructor gives every list and the boundary shape a value, so a fresh instance can be
 * added to without null checks; Viewpoint and Beacon start unset.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Alvatec.Framework;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public class AirportDefinition : DataSource, IWaypoint
    {
        [ProtoMember(1)]
        public string ICAO { get; set; }
        [ProtoMember(2)]
        public Coordinate Location { get; set; }
        [ProtoMember(3)]
        public int Elevation { get; set; }
        [ProtoMember(4)]
        public string Name { get; set; }
        [ProtoMember(5)]
        public List<RunwayDefinition> Runways { get; set; }
        [ProtoMember(6)]
        public List<LightingObject> LightingObjects { get; set; }
        [ProtoMember(7)]
        public Viewpoint Viewpoint { get; set; }
        [ProtoMember(8)]
        public List<StartLocation> StartLocations { get; set; }
        [ProtoMember(9)]
        public ShapeData AirportBoundary { get; set; }
        [ProtoMember(10)]
        public List<ShapeData> Pavements { get; set; }
        [ProtoMember(11)]
        public List<ShapeData> Lines { get; set; }
        [ProtoMember(12)]
        public List<WindSock> Windsocks { get; set; }
        [ProtoMember(13)]
        public List<Frequency> Frequencies { get; set; }
        [ProtoMember(14)]
        public Beacon Beacon { get; set; }
        [ProtoMember(15)]
        public String CapitalizedName { get; set; }
        [ProtoMember(16)]
        public bool IsTowered { get; set; }
        [ProtoMember(17)]
        public List<Building> Buildings { get; set; }

        /// <summary>
        /// Untagged, so it is not part of the serialized record.
        /// </summary>
        public AirportClassification AirportClass { get; set; }

        /// <summary>
        /// The airport's id in the aviation data it was read from.
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// Satisfies IWaypoint by exposing the ICAO code as the waypoint identifier.
        /// </summary>
        public string Identifier => ICAO;

        /// <summary>
        /// The airport's procedures as the aviation database stores them, read by LoadProcedureData
        /// into Procedures.
        /// </summary>
        public byte[] ProcedureBuffer { get; set; }
        /// <summary>
        /// Untagged like ProcedureBuffer and not set by the constructor, so it is null on a freshly
        /// read record.
        /// </summary>
        public Alvatec.Framework.AviationData.Procedure[] Procedures { get; set; }

        /// <summary>
        /// Returns null when ReadRecord yields nothing. Id is untagged, so it is set here from the
        /// lookup key rather than read from the stored record.
        /// </summary>
        public static AirportDefinition GetById(DatabaseFilesystem dataSource, uint id)
        {
            AirportDefinition airport = ReadRecord<AirportDefinition>(dataSource, id);
            if (airport != null)
                airport.Id = id;
            return airport;
        }

        /// <summary>
        /// The state of the airport's scenery package; not stored.
        /// </summary>
        public AirportPackageStatus Status { get; set; }

        /// <summary>
        /// The runway in use, by its name (e.g. "27L"); not stored.
        /// </summary>
        public string CurrentRunway { get; set; }

        /// <summary>
        /// Location.Altitude is in metres.
        /// </summary>
        public double ElevationInFeet { get { return Location.Altitude / 0.3048; } }

        public AirportDefinition()
        {
            Runways = new List<RunwayDefinition>();
            LightingObjects = new List<LightingObject>();
            StartLocations = new List<StartLocation>();
            AirportBoundary = new ShapeData();
            Pavements = new List<ShapeData>();
            Lines = new List<ShapeData>();
            Windsocks = new List<WindSock>();
            Frequencies = new List<Frequency>();
            Buildings = new List<Building>();
        }
        
        /// <summary>
        /// Gives e.g. "ABCD - Example Field" from ICAO and Name; a null member shows as empty text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} - {1}",ICAO,Name);
        }
    }

}
