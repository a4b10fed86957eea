using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// One named leg of a taxi route: the point it is about (start, hold, runway end, parking),
    /// what to do there, and the route's coordinates along the leg.
    /// </summary>
    [ProtoContract]
    public class TaxiwayPathItem
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public TaxiwayPathItemType Type { get; set; }
        [ProtoMember(3)] public PathItemAction Action { get; set; }
        [ProtoMember(4)] public Coordinate Location { get; set; }
        [ProtoMember(5)] public Coordinate[] Coordinates { get; set; }
        [ProtoMember(6)] public int RunwayIndex { get; set; }
        [ProtoMember(7)] public int RunwayEndIndex { get; set; }
        [ProtoMember(8)] public int StartLocationIndex { get; set; }
        /// <summary>
        /// Length of the leg in meters, as ComputeLegDistance last found it.
        /// </summary>
        [ProtoMember(9)] public double TotalDistance { get; set; }

        public void ComputeLegDistance()
        {
            TotalDistance = 0;
            for (int i = 1; Coordinates != null && i < Coordinates.Length; i++)
                TotalDistance += Geodesy.Distance(Ellipsoid.Default, Coordinates[i - 1].LatitudeRad, Coordinates[i - 1].LongitudeRad, Coordinates[i].LatitudeRad, Coordinates[i].LongitudeRad);
        }
    }
}
