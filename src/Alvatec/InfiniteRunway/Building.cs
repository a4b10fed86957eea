/*
 * Describes a building as typed parts, each with a footprint. ComputeBounds derives the untagged
 * Bounds rectangle from those footprints, so Bounds holds a value only after that call.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public class Building
    {
        [ProtoMember(10)]
        public BuildingType Type { get; set; }
        [ProtoMember(20)]
        public List<BuildingPart> Parts { get; set; }

        public RectangleD Bounds { get; set; }

        public Building()
        {
            Parts = new List<BuildingPart>();
        }

        /// <summary>
        /// Takes the minimum and maximum X and Y over every footprint point of every part; e.g.
        /// points (2,3) and (5,1) give origin (2,1), width 3 and height 2. With no points the
        /// starting extremes remain, giving a negative infinite width and height.
        /// </summary>
        internal void ComputeBounds()
        {
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            foreach (var buildingPart in Parts)
            {
                foreach (var point in buildingPart.Footprint)
                {
                    minY = Math.Min(minY, point.Y);
                    maxY = Math.Max(maxY, point.Y);
                    minX = Math.Min(minX, point.X);
                    maxX = Math.Max(maxX, point.X);
                }
            }
            Bounds = new RectangleD(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
