/*
 * Holds what a parser gathers about one airport: latitude/longitude outlines, pavements and lines,
 * frequencies, lighting, windsocks, a beacon and a taxiway graph. MinMax boxes in Bounds collect
 * U/V extents point by point and then test points against them. DrawingData holds Vector2 versions
 * of the pavements and lines beside their own lighting, windsock and beacon data. TaxiNode and
 * TaxiEdge link into a graph through AddEdge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Alvatec.InfiniteRunway.Tools.AirportParser
{
	public class ParserAirportDefinition : AirportDefinition
	{
        public int faceId;
		// Clamping values of the Bounds within U/V to stop off-map stuff.
		public class MinMax
		{
			public double minU;
			public double minV;
			public double maxU;
			public double maxV;
			/// <summary>
			/// Extremes start inverted so the first AddUV sets both min and max to that point;
			/// until then, Contains is false for every point because min exceeds max.
			/// </summary>
			public MinMax()
			{
				maxU = maxV = double.MinValue;
				minU = minV = double.MaxValue;
			}
			public void AddUV(double U, double V)
			{
				maxU = Math.Max(maxU, U);
				maxV = Math.Max(maxV, V);

				minU = Math.Min(minU, U);
				minV = Math.Min(minV, V);
			}
			/// <summary>
			/// Edges count as inside: after AddUV(0,0) and AddUV(2,3), (2,1) passes while (2.1,1)
			/// fails.
			/// </summary>
			public bool Contains(double U, double V)
			{
				return U >= minU
					&& U <= maxU
					&& V >= minV
					&& V <= maxV;
			}
		}

    public ShapeData<Coordinate> LatLonBoundaries;

		[Obsolete("Use ViewPoints[] instead please")]
		public Viewpoint LoadedViewpoint { get; set; } = null;
		
		public List<MinMax> Bounds = new List<MinMax>();
        public List<int> Faces = new List<int>();
        public List<Frequency> ParsedFrequencies = new List<Frequency>();

        public string City { get; internal set; }
        public string Country { get; internal set; }
        public string IATACode { get; set; }
        public string FAACode { get; set; }
        public string State { get; internal set; }

		public List<ShapeData<Coordinate>> LatLonPavements = new List<ShapeData<Coordinate>>();
        public List<ShapeData<Coordinate>> LatLonLines = new List<ShapeData<Coordinate>>();
		public List<WindSock> Windsocks = new List<WindSock>();
        public List<LightingObject> LightingObjects = new List<LightingObject>();
        public Beacon Beacon;
        public DrawingData Drawing = new DrawingData();
        public List<int> startLocationLine = new List<int>();


        public string fileName;
        public int line;

        public class DrawingData
        {
            public ushort Id;
            public List<LightingObject> LightingObjects { get; set; }
            public ShapeData<Vector2>[] Pavements { get; set; }
            public ShapeData<Vector2>[] Lines { get; set; }
            public List<WindSock> Windsocks { get; set; }
            public Beacon Beacon { get; set; }

            /// <summary>
            /// The collections start empty, and Id defaults to 0.
            /// </summary>
            public DrawingData(ushort id=0)
            {
                Id = id;
                LightingObjects = new List<LightingObject>();
                Windsocks = new List<WindSock>();
            }

            /// <summary>
            /// Unlike the public constructor, this one leaves the LightingObjects and Windsocks
            /// lists null.
            /// </summary>
            private DrawingData()
            {

            }
        }

		public List<TaxiNode> TaxiNodes { get; set; } = new List<TaxiNode>();
		public List<TaxiEdge> TaxiEdges { get; set; } = new List<TaxiEdge>();
	}

	public class TaxiNode
	{
		public double Latitude { get; internal set; }
		public double Longitude { get; internal set; }
		public string Direction { get; internal set; }
		public int Index { get; internal set; }
		public string Name { get; internal set; }
		public List<TaxiEdge> Edges { get; set; } = new List<TaxiEdge>();
		public List<TaxiNode> Neighbours { get; set; } = new List<TaxiNode>();

		/// <summary>
		/// Both ends of the edge are added, so this node lists itself as a neighbour, and a node
		/// reached through several edges appears once per edge.
		/// </summary>
		public void AddEdge(TaxiEdge edge)
		{
			Edges.Add(edge);
			Neighbours.Add(edge.StartNode);
			Neighbours.Add(edge.EndNode);
		}
	}

	public class TaxiEdge
	{
		public string Name2 { get; internal set; }
		public string Name { get; internal set; }
		public string Direction { get; internal set; }
		public TaxiNode EndNode { get; internal set; }
		public TaxiNode StartNode { get; internal set; }
	}
}
