/*
 * Reads an ESRI Shapefile (.shp) from disk into three in-memory lists of points, polylines and
 * polygons. Load constructs the object, which parses the whole file at once: it checks the
 * 100-byte header, then reads records until the stream ends. Each record is handed to ParseRecord
 * by its shape type, and the shared counter stamps each shape with the record's position. Any
 * failure during parsing makes Load return null instead of a partly filled object.
 */
using System;
using System.Collections.Generic;


namespace Alvatec.Framework
{
    public class Shapefile
    {
        #region Files desc

        /// <summary>
        /// The format stores this value big-endian in the first four bytes, so Parse compares it
        /// only after swapping with ReverseBytes.
        /// </summary>
        private const int FileCode = 9994;
        
        #endregion

        private List<Point> points = new List<Point>();
        public IReadOnlyCollection<Point> Points => points.AsReadOnly();
        private List<PolyLine> polylines = new List<PolyLine>();
        public IReadOnlyCollection<PolyLine> PolyLines => polylines.AsReadOnly();
        private List<Polygon> polygons = new List<Polygon>();
        public IReadOnlyCollection<Polygon> Polygons => polygons.AsReadOnly();
        /// <summary>
        /// Zero-based index of the record being parsed. It increases for every record, null shapes
        /// included, so Ids are unique across all three lists but may have gaps.
        /// </summary>
        private long counter;

        private Shapefile(string filepath)
        {
            Parse(filepath);
        }

        /// <summary>
        /// Every exception from opening or parsing the file is caught here. This includes a missing
        /// file, a bad code or version, an unsupported shape type, bad counts or a truncated
        /// record, and each of these gives null.
        /// </summary>
        public static Shapefile Load(string filepath)
        {
            try
            {
                var obj = new Shapefile(filepath);
                return obj;
            }
            catch
            {
                return null;
            }
        }

        private void Parse(string filepath)
        {
            counter = 0;

            using (var reader = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            using (var binReader = new System.IO.BinaryReader(reader))
            {
                // Header integers in this part are big-endian, while BinaryReader reads
                // little-endian. For example, the bytes 00 00 27 0A read as 0x0A270000 and swap to
                // 0x270A, which is 9994.
                var code = ReverseBytes(binReader.ReadInt32());
                if(code != FileCode)
                {
                    throw new System.IO.InvalidDataException("File is not an ESRI Shapefile");
                }

                // Skips the five unused 4-byte header integers, moving from offset 4 to offset 24.
                reader.Seek(0x14, System.IO.SeekOrigin.Current);

                // Big-endian length of the whole file, counted in 16-bit words.
                int filelength = ReverseBytes(binReader.ReadInt32());

                // From here the header is little-endian, so the version 1000 (0x3E8) is compared
                // without swapping.
                int version = binReader.ReadInt32();
                if (version != 0x3E8)
                {
                    throw new System.IO.InvalidDataException("Invalid version");
                }

                // The shape type, bounding box and Z/M ranges are read to move the stream to
                // offset 100, where records begin.
                var type = binReader.ReadInt32();
                double minX = binReader.ReadDouble();
                double minY = binReader.ReadDouble();
                double maxX = binReader.ReadDouble();
                double maxY = binReader.ReadDouble();
                
                double minZ = binReader.ReadDouble();
                double maxZ = binReader.ReadDouble();

                double minM = binReader.ReadDouble();
                double maxM = binReader.ReadDouble();

                // Records are read back to back until the exact end of the stream. A record that
                // runs past the end throws EndOfStreamException, which reaches Load.
                while (reader.Position != reader.Length)
                {
                    // Each record header holds two big-endian integers; the record content that
                    // follows is little-endian.
                    var record_number = ReverseBytes(binReader.ReadInt32());
                    var content_length = ReverseBytes(binReader.ReadInt32());

                    ParseRecord(binReader);
                    ++counter;
                }
            }
        }

        private void ParseRecord(System.IO.BinaryReader reader)
        {
            var shape_type = reader.ReadInt32();
            switch (shape_type)
            {
                case 0:
                    // NullShape
                    break;
                
                case 1:
                    // Point
                    Point point = default(Point);
                    point.X = reader.ReadDouble();
                    point.Y = reader.ReadDouble();

                    // Standalone points carry the record index. Points nested inside polylines and
                    // polygons keep the default Id of 0.
                    point.Id = counter;

                    points.Add(point);
                    break;
                
                case 3:
                    // PolyLine
                    PolyLine polyline = default(PolyLine);
                    polyline.MinX = reader.ReadDouble();
                    polyline.MinY = reader.ReadDouble();
                    polyline.MaxX = reader.ReadDouble();
                    polyline.MaxY = reader.ReadDouble();
                    polyline.NumParts = reader.ReadInt32();
                    polyline.NumPoints = reader.ReadInt32();
                    // Runs before the arrays are allocated, so a negative or oversized count from
                    // a corrupt file cannot cause a huge allocation.
                    CheckCounts(reader, polyline.NumParts, polyline.NumPoints);

                    // Each entry is the index in Points at which that part begins.
                    polyline.Parts = new int[polyline.NumParts];
                    for(int i = 0; i < polyline.NumParts; ++i)
                    {
                        polyline.Parts[i] = reader.ReadInt32();
                    }

                    polyline.Points = new Point[polyline.NumPoints];
                    for(int i = 0; i < polyline.NumPoints; ++i)
                    {
                        Point p = default(Point);
                        p.X = reader.ReadDouble();
                        p.Y = reader.ReadDouble();

                        polyline.Points[i] = p;
                    }

                    polyline.Id = counter;

                    polylines.Add(polyline);
                    break;
                
                case 5:
                    // Polygon
                    Polygon polygon = default(Polygon);
                    polygon.MinX = reader.ReadDouble();
                    polygon.MinY = reader.ReadDouble();
                    polygon.MaxX = reader.ReadDouble();
                    polygon.MaxY = reader.ReadDouble();
                    polygon.NumParts = reader.ReadInt32();
                    polygon.NumPoints = reader.ReadInt32();
                    CheckCounts(reader, polygon.NumParts, polygon.NumPoints);

                    polygon.Parts = new int[polygon.NumParts];
                    for(int i = 0; i < polygon.NumParts; ++i)
                    {
                        polygon.Parts[i] = reader.ReadInt32();
                    }

                    polygon.Points = new Point[polygon.NumPoints];
                    for(int i = 0; i < polygon.NumPoints; ++i)
                    {
                        Point p = default(Point);
                        p.X = reader.ReadDouble();
                        p.Y = reader.ReadDouble();

                        polygon.Points[i] = p;
                    }

                    polygon.Id = counter;

                    polygons.Add(polygon);
                    break;

                default:
                    // Only types 0, 1, 3 and 5 are handled. Any other type, such as the Z or M
                    // variants, throws here.
                    throw new NotSupportedException();
            }
        }

        private static int ReverseBytes(int value)
        {
            // The last term masks after shifting because >> on int copies the sign bit. Without
            // the mask, a negative value would fill the high bytes with ones.
            return (value & 0x000000FF) << 24 | (value & 0x0000FF00) << 8 | (value & 0x00FF0000) >> 8 | ((value >> 24) & 0x000000FF);
        }

        private static void CheckCounts(System.IO.BinaryReader reader, int numParts, int numPoints)
        {
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            // Each part index takes 4 bytes and each point takes 16 bytes (two doubles). For 2
            // parts and 10 points, 8 + 160 = 168 bytes must remain. The long casts keep large
            // counts from overflowing int.
            if (numParts < 0 || numPoints < 0 || (long)numParts * 4 + (long)numPoints * 16 > remaining)
            {
                throw new System.IO.InvalidDataException("Invalid record size");
            }
        }

        public struct Point
        {
            public long Id;
            public double X;
            public double Y;
        }

        /// <summary>
        /// Has the same layout as Polygon. NumParts and NumPoints give the lengths of Parts and
        /// Points.
        /// </summary>
        public struct PolyLine
        {
            public long Id;
            public double MinX;
            public double MinY;
            public double MaxX;
            public double MaxY;
            public int NumParts;
            public int NumPoints;
            public int[] Parts;
            public Point[] Points;
        }

        public struct Polygon
        {
            public long Id;
            public double MinX;
            public double MinY;
            public double MaxX;
            public double MaxY;
            public int NumParts;
            public int NumPoints;
            public int[] Parts;
            public Point[] Points;
        }
    }
}
