/*
 * Defines graph records: nodes hold a 3D position, name and type, and edges join two nodes by
 * index with name, category limit, usage and direction.
 */
using Alvatec.Framework;
using System;
using System.IO.Compression;

namespace Alvatec.InfiniteRunway
{
    [Serializable]
    struct GraphNode
    {

        public Vector3D Position;
        /// <summary>
        /// Public backing field for Name; writing it directly has the same effect as the property.
        /// </summary>
        public string name;
        public GraphNodeType nodeType;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }
        internal int GlobalID;
        public GraphNodeType NodeType
        {
            get
            {
                return nodeType;
            }

            set
            {
                nodeType = value;
            }
        }
        public override string ToString()
        {
            return $"{Position} - {Name} - {NodeType}";
        }
    }

    [Serializable]
    struct GraphEdge
    {

        /// <summary>
        /// Endpoints are stored as node indices, not GraphNode copies.
        /// </summary>
        public int StartNodeIndex;
        public int EndNodeIndex;
        public string Name;
        public Category MaxCategory;
        public int SceneryObjectID;
        public Usage Usage;
        public GraphEdgeDirection Direction { get; internal set; }
        /// <summary>
        /// These cached geometry fields are skipped by serialization and come back as defaults
        /// after loading.
        /// </summary>
        [NonSerialized]
        public Coordinate MinCoords;
        [NonSerialized]
        public Coordinate MaxCoords;
        [NonSerialized]
        internal RectangleD Bounds;
        [NonSerialized]
        public double Distance;

        public override string ToString()
        {
            return $"{StartNodeIndex}-{EndNodeIndex}: {Usage} - {Name} - Category: {MaxCategory}";
        }

	}
}
