/*
 * Turns building footprints, given as rings of latitude/longitude coordinates with height,
 * altitude and facade data, into wall, roof and underside meshes in the local space of a
 * transform. ProcessBuilding and BuildRoof each rebuild a shared scratch outline in `points`,
 * storing positions, unit segment directions and corner miter vectors. They then emit quads and
 * tessellated polygons into growable vertex and index arrays. Every emitter first calls
 * EnsureDrawCommand, which grows the arrays, groups geometry into draw commands by albedo texture,
 * layer and output, and returns the absolute index of the first vertex to write. Build uploads the
 * arrays into pooled GPU buffers and Draw hands those buffers to a callback. Flush hands over the
 * CPU arrays instead, then resets all counts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Alvatec.Framework;
using Alvatec.Framework.Utils;
using LibTessDotNet;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Accumulates the geometry of any number of buildings into one set of arrays until Flush
    /// resets the counts. The arrays only ever grow, so a builder keeps its peak capacity for later
    /// batches.
    /// </summary>
    public class BuildingBuilder
    {
        /// <summary>
        /// Rented from the static pool in Build and sized to the full vertex array capacity. The
        /// previous buffer goes back to the pool on the next Build or on Dispose.
        /// </summary>
        public VertexBuffer MainVertexBuffer { get; private set; }
        public IndexBuffer MainIndexBuffer { get; private set; }

        /// <summary>
        /// Transform maps local space to world space and is copied into the draw commands.
        /// InvTransform maps the projected world positions of each coordinate into local space
        /// before they are stored.
        /// </summary>
        private State state;
        /// <summary>
        /// Scratch outline of the building being processed, rebuilt from index 0 by every
        /// ProcessBuilding and BuildRoof call. pointCount is the number of filled entries.
        /// </summary>
        private Point[] points;
        private int pointCount = 0;
        /// <summary>
        /// The array length is capacity and vertexCount is the number of vertices in use. Slots
        /// past vertexCount keep whatever was written before the last Flush.
        /// </summary>
        private VertexPositionNormalTexture[] vertices;
        private int vertexCount = 0;
        /// <summary>
        /// Holds absolute indices into `vertices`, because every draw command uses StartVertex 0.
        /// </summary>
        private int[] indices;
        private int indexCount = 0;

        /// <summary>
        /// Each entry covers a contiguous run of indices that share textures, layer and output,
        /// together with a local-space bounding box.
        /// </summary>
        private DrawCommand[] drawCommands;
        private int drawCommandCount = 0;
        /// <summary>
        /// Set at the start of each building's walls and again at the start of its roof. The next
        /// EnsureDrawCommand consumes it, so those parts never continue the previous draw command.
        /// </summary>
        private bool forceNewDrawCall = false;

        /// <summary>
        /// Shared by every builder instance and created lazily on the first Build call with the
        /// game's graphics device.
        /// </summary>
        private static VertexBufferPool<VertexPositionNormalTexture> vertexBufferPool;
        private static IndexBufferPool indexBufferPool;

        /// <summary>
        /// Grows an array from 256 to 384 slots. Each Array.Resize call wraps it in Math.Max with
        /// the size actually required, so a single large request still fits.
        /// </summary>
        const double ArrayGrowthFactor = 1.5;

        /// <summary>
        /// BuildFloor and BuildRoofFlatPart each assign a fresh Tess before tessellating, so this
        /// instance is replaced on the first roof or floor build.
        /// </summary>
        private Tess tess = new Tess { UsePooling = false };

        public BuildingBuilder()
        {
            points = new Point[256];
            drawCommands = new DrawCommand[256];
            vertices = new VertexPositionNormalTexture[256];
            // Starts the index capacity at (256 / 2 - 1) * 6 = 762. EnsureDrawCommand grows it
            // whenever a request does not fit.
            indices = new int[(vertices.Length / 2 - 1) * 6];
            // Only Transform is set here. InvTransform, which ProcessBuilding and BuildRoof apply
            // to every coordinate, is assigned only by SetTransform, so call SetTransform before
            // building.
            state.Transform = MatrixD.Identity;
            pointCount = 0;
        }

        /// <summary>
        /// Hands out the live arrays, not copies, and their lengths are capacities rather than
        /// counts. A later resize in EnsureDrawCommand replaces the arrays, so references obtained
        /// earlier then point at the old storage.
        /// </summary>
        public void GetVertices(out VertexPositionNormalTexture[] vertices, out int[] indices)
        {
            vertices = this.vertices;
            indices = this.indices;
        }

        /// <summary>
        /// Stores the inverse together with the matrix so each geographic point can be brought into
        /// local space with a single multiplication.
        /// </summary>
        public void SetTransform(MatrixD transform)
        {
            state.Transform = transform;
            state.InvTransform = MatrixD.Invert(transform);
        }

        public void GetTransform(out MatrixD transform)
        {
            transform = this.state.Transform;
        }

        /// <summary>
        /// Resets only the scratch outline. Vertices, indices and draw commands keep accumulating
        /// until Flush.
        /// </summary>
        public void Begin()
        {
            pointCount = 0;
        }

        /// <summary>
        /// Emits the wall quads for one footprint. With fewer than three coordinates it returns
        /// before touching any state, so PolygonCount is left unchanged.
        /// </summary>
        public void ProcessBuilding(SceneryManagerProceduralBuildingItem objectInfo)
        {
            if (objectInfo.Coordinates.Count < 3)
            {
                return;
            }

            // New draw command
            this.forceNewDrawCall = true;

            // No points to start with
            this.pointCount = 0;
            // The snapshot lets PolygonCount below count only the vertices produced for this
            // building's walls. The forceNewDrawCall set above makes the first wall tile open its
            // own draw command.
            var initialVertexCount = this.vertexCount;

            var count = objectInfo.Coordinates.Count;
            // Always 0 here because pointCount was just reset, so the firstPointIndex offsets
            // added in later loops change nothing.
            var firstPointIndex = pointCount;
            var closed = false;

            // Building data is closed loop, so get rid of last point if its the same 
            // as the first.
            var firstP = objectInfo.Coordinates[0].Location;
            var lastP = objectInfo.Coordinates[count - 1].Location;
            // Compares the two locations with ==. A ring whose last coordinate repeats the first
            // drops it: 5 coordinates with a matching last one give count 4.
            if (firstP == lastP)
            {
                closed = true;
                count--;
            }
            else
            {
                // Both branches set closed, so every loop below starts from the wrap-around pair
                // (count-1, 0) and treats the outline as a ring.
                closed = true;
            }

            // Copy the points
            int i, j;
            if (closed)
            {
                // With j trailing i, the pairs visited are (count-1, 0), (0, 1), …, (count-2,
                // count-1), one for each outline point.
                j = count - 1;
                i = 0;
            }
            else
            {
                j = 0;
                i = 1;
            }
            // Only p0 of each pair is stored, so the outline is rotated by one. points[0] holds
            // coordinate count-1 and points[k] holds coordinate k-1; for count 4 the order is c3,
            // c0, c1, c2.
            while (i < count)
            {
                var p0geo = objectInfo.Coordinates[j].Location;
                var p1geo = objectInfo.Coordinates[i].Location;

                // Offet and project points onto the terrain (We ignore the height of the points in the building data)
                Vector3D p0;
                Vector3D p0Up;
                Vector3D p1;
                Vector3D p1Up;
                // Converts degrees to radians and places every point at objectInfo.Altitude. The
                // returned up vectors are not used afterwards.
                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(p0geo.Latitude), MathHelperD.ToRadians(p0geo.Longitude), objectInfo.Altitude, out p0, out p0Up);
                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(p1geo.Latitude), MathHelperD.ToRadians(p1geo.Longitude), objectInfo.Altitude, out p1, out p1Up);

                // The capacity check runs before the write below and grows by at least one slot.
                if (this.pointCount + 1 > this.points.Length)
                {
                    Array.Resize(ref this.points, Math.Max(this.pointCount + 1, (int)(this.points.Length * ArrayGrowthFactor)));
                }

                // Moves both projected points from world space into the builder's local space.
                // Positions are stored as doubles and are cast to float only when vertices are
                // written.
                TransformPoint(ref p0, ref state.InvTransform, out p0);
                TransformPoint(ref p1, ref state.InvTransform, out p1);

                // Only the position is written. The direction, miter and CosAngle fields of this
                // entry are set by the loops that follow.
                var ptPos = (int)pointCount;
                this.points[ptPos].X = p0.X;
                this.points[ptPos].Y = p0.Y;
                this.points[ptPos].Z = p0.Z;
                this.pointCount++;

                j = i;
                i++;
            }

            // Calculate line segment vetors and normalise
            if (closed)
            {
                j = count - 1;
                i = 0;
            }
            else
            {
                j = 0;
                i = 1;
            }
            // For each pair, writes onto points[j] the horizontal unit direction (dx, dz) towards
            // points[i] and the horizontal segment length; Y is ignored. For example (0,_,0) to
            // (3,_,4) gives d = 25, Length 5 and direction (0.6, 0.8). A zero-length segment keeps
            // Length 0 and direction (0, 0), because id stays 1.
            while (i < count)
            {
                var p0 = this.points[j];
                var p1 = this.points[i];

                p0.dx = p1.X - p0.X;
                p0.dz = p1.Z - p0.Z;
                var d = p0.dx * p0.dx + p0.dz * p0.dz;
                p0.Length = 0d;

                var id = 1d;
                if (d > 0)
                {
                    p0.Length = Math.Sqrt(d);
                    id = 1.0 / p0.Length;
                }

                p0.dx *= id;
                p0.dz *= id;

                // p0 is a copy of the struct, so the results must be written back into the array.
                points[j] = p0;

                j = i;
                i++;
            }

            // Close off the polygon
            if (!closed)
            {
                // Runs only when closed is false. It copies the previous direction onto the last
                // point and seeds the first point's miter from the perpendicular of its segment.
                points[firstPointIndex + i - 1].dx = points[firstPointIndex + i - 2].dx;
                points[firstPointIndex + i - 1].dz = points[firstPointIndex + i - 2].dz;

                points[firstPointIndex].dmx = points[firstPointIndex].dz;
                points[firstPointIndex].dmz = -points[firstPointIndex].dx;

                j = 0;
                i = 1;
            }
            else
            {
                // For the ring, the corner loop starts at the pair (count-1, 0), so points[0] also
                // receives a miter from its incoming segment.
                j = count - 1;
                i = 0;
            }

            // Calculate and average the normals at each corner (Smooths out corners)
            while (i < count)
            {
                // The corner vector is the average of the perpendiculars (dz, -dx) of the incoming
                // segment, stored on p0, and the outgoing segment, stored on p1. It is then
                // divided by its squared length. For example, directions (1,0) then (0,1) give
                // perpendiculars (0,-1) and (1,0), average (0.5,-0.5), d1 = 0.5 and scale 2. The
                // miter becomes (1,-1), which touches both walls offset by one unit. A straight
                // run leaves a unit vector unchanged.
                var p0 = this.points[firstPointIndex + j];
                var p1 = this.points[firstPointIndex + i];

                var p0dz = p0.dz;
                var p0_dx_NEGATED = -p0.dx;
                var p1dz = p1.dz;
                var p1_dx_NEGATED = -p1.dx;

                p1.dmx = (p0dz + p1dz) * 0.5;
                p1.dmz = (p0_dx_NEGATED + p1_dx_NEGATED) * 0.5;

                var d1 = p1.dmx * p1.dmx + p1.dmz * p1.dmz;
                // Near-opposite segments, such as a hairpin, average to almost zero. Below this
                // threshold the unscaled average is stored and CosAngle is not recomputed.
                if (d1 > 0.000001)
                {
                    var id2 = 1.0 / d1;
                    // Dividing by d1 grows without bound as corners sharpen, so the factor is
                    // clamped. A d1 of 0.001 would give 1000 but is limited to 600.
                    if (id2 > 600.0)
                    {
                        id2 = 600.0;
                    }
                    p1.dmx *= id2;
                    p1.dmz *= id2;

                    // Calulcate cos angle between segment and corner normal
                    var angleCosAlpha = p1.dx * p1.dmx + p1.dz * p1.dmz;
                    p1.CosAngle = angleCosAlpha;
                }

                // Only the miter and CosAngle are copied back, leaving the position and segment
                // direction of the entry as computed earlier.
                this.points[firstPointIndex + i].dmx = p1.dmx;
                this.points[firstPointIndex + i].dmz = p1.dmz;
                this.points[firstPointIndex + i].CosAngle = p1.CosAngle;

                j = i;
                i++;
            }

            // Output verticies
            j = 0;
            // Emits the walls between consecutive stored points, count-1 of them. The wall after
            // the loop closes the ring.
            i = 1;

            while (i < count)
            {
                var p0 = points[firstPointIndex + j];
                var p1 = points[firstPointIndex + i];

                // Since points[k] holds coordinate k-1, the wall from points[j] to points[j+1]
                // starts at coordinate j-1, and wallIndex names that coordinate. For count 4: j=0
                // gives c3→c0 with index 3, and j=1 gives c0→c1 with index 0.
                var wallIndex = j;
                if (closed)
                {
                    if (wallIndex == 0)
                    {
                        wallIndex = count - 1; // Wall between last and first pt
                    } 
                    else
                    {
                        wallIndex--;
                    }
                }
                // AddWall matches wallIndex against the facade assignment ranges, so the numbering
                // above decides which facade each wall gets.
                AddWall(p0, p1, objectInfo, wallIndex); // j = index of segment
              

                j = i;
                i++;
            }

            // The closing wall runs from points[count-1] to points[0], that is from coordinate
            // count-2 to count-1. For count 4 that is c2→c3 with index 2. Together with the loop,
            // every index from 0 to count-1 is used exactly once.
            var p0_3 = points[count - 1];
            var p1_3 = points[0];
            var wallIndex2 = count - 1; // Wall between last and first pt
            if (closed)
            {
                wallIndex2 = count - 2; // Wall between last and first pt
            }
            AddWall(p0_3, p1_3, objectInfo, wallIndex2);

            var generatedVertices = this.vertexCount - initialVertexCount;

            // Uses integer division of the vertices emitted by this call. Four walls with three
            // plain sections each produce 4 × 3 × 4 = 48 vertices, which gives 16.
            objectInfo.PolygonCount = generatedVertices / 3;
        }

        /// <summary>
        /// Rebuilds the same outline as ProcessBuilding, then emits the roof and, for raised
        /// buildings, an underside. It adds to PolygonCount, while ProcessBuilding assigns it, so
        /// ProcessBuilding must run first for the total to include both.
        /// </summary>
        public void BuildRoof(SceneryManagerProceduralBuildingItem objectInfo)
        {
            if (objectInfo.Coordinates.Count < 3)
            {
                return;
            }

            // New draw command
            this.forceNewDrawCall = true;

            // Snapshot for the PolygonCount increment at the end, taken before any roof geometry
            // is reserved.
            var initialVertexCount = this.vertexCount;

            // No points to start with
            this.pointCount = 0;

            var count = objectInfo.Coordinates.Count;
            var firstPointIndex = pointCount;
            var closed = false;

            // Building data is closed loop, so get rid of last point if its the same 
            // as the first.
            var firstP = objectInfo.Coordinates[0].Location;
            var lastP = objectInfo.Coordinates[count - 1].Location;
            if (firstP == lastP)
            {
                closed = true;
                count--;
            }
            else
            {
                closed = true;
            }

            // Copy the points
            int i, j;
            if (closed)
            {
                j = count - 1;
                i = 0;
            }
            else
            {
                j = 0;
                i = 1;
            }
            // The copy, direction and corner loops repeat the ProcessBuilding steps, so the roof
            // helpers see the same rotated outline and the same miters as the walls.
            while (i < count)
            {
                var p0geo = objectInfo.Coordinates[j].Location;
                var p1geo = objectInfo.Coordinates[i].Location;

                // Offet and project points onto the terrain (We ignore the height of the points in the building data)
                Vector3D p0;
                Vector3D p0Up;
                Vector3D p1;
                Vector3D p1Up;
                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(p0geo.Latitude), MathHelperD.ToRadians(p0geo.Longitude), objectInfo.Altitude, out p0, out p0Up);
                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(p1geo.Latitude), MathHelperD.ToRadians(p1geo.Longitude), objectInfo.Altitude, out p1, out p1Up);

                if (this.pointCount + 1 > this.points.Length)
                {
                    Array.Resize(ref this.points, Math.Max(this.pointCount + 1, (int)(this.points.Length * ArrayGrowthFactor)));
                }

                TransformPoint(ref p0, ref state.InvTransform, out p0);
                TransformPoint(ref p1, ref state.InvTransform, out p1);

                this.points[this.pointCount].X = p0.X;
                this.points[this.pointCount].Y = p0.Y;
                this.points[this.pointCount].Z = p0.Z;
                this.pointCount++;

                j = i;
                i++;
            }

            // Calculate line segment vetors and normalise
            if (closed)
            {
                j = count - 1;
                i = 0;
            }
            else
            {
                j = 0;
                i = 1;
            }

            // Debugging stuff
            var publicSceneryCommandQueue = InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>();
            // Points the debug renderer at the builder's local-to-world transform, matching the
            // space of the points computed here.
            publicSceneryCommandQueue.SetTransform(state.Transform);

            while (i < count)
            {
                var p0 = this.points[j];
                var p1 = this.points[i];

                p0.dx = p1.X - p0.X;
                p0.dz = p1.Z - p0.Z;
                var d = p0.dx * p0.dx + p0.dz * p0.dz;
                p0.Length = 0d;

                var id = 1d;
                if (d > 0)
                {
                    p0.Length = Math.Sqrt(d);
                    id = 1.0 / p0.Length;
                }

                p0.dx *= id;
                p0.dz *= id;

                points[j] = p0;

                j = i;
                i++;
            }

            // Close off the polygon
            if (!closed)
            {
                points[firstPointIndex + i - 1].dx = points[firstPointIndex + i - 2].dx;
                points[firstPointIndex + i - 1].dz = points[firstPointIndex + i - 2].dz;

                points[firstPointIndex].dmx = points[firstPointIndex].dz;
                points[firstPointIndex].dmz = -points[firstPointIndex].dx;

                j = 0;
                i = 1;
            }
            else
            {
                j = count - 1;
                i = 0;
            }

            // Calculate and average the normals at each corner (Smooths out corners)
            while (i < count)
            {
                // Computes the same miter and CosAngle values as the wall pass. BuildRoofFlatPart
                // and BuildRecessedRoof_Ledge inset the roof along these miters.
                var p0 = this.points[firstPointIndex + j];
                var p1 = this.points[firstPointIndex + i];

                var p0dz = p0.dz;
                var p0_dx_NEGATED = -p0.dx;
                var p1dz = p1.dz;
                var p1_dx_NEGATED = -p1.dx;

                p1.dmx = (p0dz + p1dz) * 0.5;
                p1.dmz = (p0_dx_NEGATED + p1_dx_NEGATED) * 0.5;

                // Calulcate And Output Corner
                var d1 = p1.dmx * p1.dmx + p1.dmz * p1.dmz;
                if (d1 > 0.000001)
                {
                    var id2 = 1.0 / d1;
                    if (id2 > 600.0)
                    {
                        id2 = 600.0;
                    }
                    p1.dmx *= id2;
                    p1.dmz *= id2;

                    // Calulcate cos angle between segment and corner normal
                    var fAngleCosAlpha = p1.dx * p1.dmx + p1.dz * p1.dmz;
                    p1.CosAngle = fAngleCosAlpha;
                }

                this.points[firstPointIndex + i].dmx = p1.dmx;
                this.points[firstPointIndex + i].dmz = p1.dmz;
                this.points[firstPointIndex + i].CosAngle = p1.CosAngle;

                j = i;
                i++;
            }

            // Add the floor/roof
            if (objectInfo.RoofDepth == 0)
            {
                // A roof depth of 0 yields only a flat cap at full height; BuildRoofFlatPart then
                // uses no inset. Any other depth lowers and insets the cap by RoofDepth and adds
                // the ledge ring and band around it.
                BuildRoofFlatPart(objectInfo, count);
            }
            else
            {
                BuildRoofFlatPart(objectInfo, count);
                BuildRecessedRoof_Ledge(objectInfo, count);
            }

            // Only buildings more than one unit above ground get a downward-facing polygon at
            // their base level.
            if (objectInfo.AltitudeAGL > 1f)
            {
                BuildFloor(objectInfo, count);
            }
            var generatedVertices = this.vertexCount - initialVertexCount;
            // Adds the roof's share to the wall count that ProcessBuilding wrote, again dividing
            // vertices by three.
            objectInfo.PolygonCount += generatedVertices / 3;
        }

        /// <summary>
        /// One horizontal band of a facade. AddWall stacks bands using VerticalRepeat and
        /// VerticalPhysicalSize, AddFloor derives the horizontal UV repeat, and BuildTile maps the
        /// uv rectangle and applies DepthOffset.
        /// </summary>
        [DataContract]
        public class FacadeVerticalSection
        {
            [PropertyName("Name", group: 3)]
            [DataMember]
            public string Name { get; set; }

            [PropertyName("Vertical Repeat", group: 2)]
            [DataMember]
            public bool VerticalRepeat { get; set; }

            /// <summary>
            /// The height of the band in the same units as the building height. In AddWall a
            /// negative value makes a fixed band span the whole building height.
            /// </summary>
            [PropertyName("Vertical Physical Size", group: 3)]
            [PropertySettings(0, 200, .1f)]
            [DataMember]
            public float VerticalPhysicalSize { get; set; }

            [PropertyName("Horizontal Repeat", group: 2)]
            [DataMember]
            public bool HorizontalRepeat { get; set; }

            /// <summary>
            /// The wall length divided by this value gives the UV repeat ratio when
            /// HorizontalRepeat is set. For example, 12 / 3 = 4.
            /// </summary>
            [PropertyName("Horizontal Physical Size", group: 3)]
            [PropertySettings(0, 200, .1f)]
            [DataMember]
            public float HorizontalPhysicalSize { get; set; }

            /// <summary>
            /// Together with uvY, uvWidth and uvHeight, this defines the band's rectangle in the
            /// facade texture. BuildTile maps U from uvX + uvWidth × ratio at the wall start to uvX
            /// at its end, and V from uvY + uvHeight at the floor to uvY at the ceiling.
            /// </summary>
            [PropertyName("uvX", group: 0)]
            [DataMember]
            public float uvX { get; set; }
            [PropertyName("uvY", group: 0)]
            [DataMember]
            public float uvY { get; set; }
            [PropertyName("uvWidth", group: 0)]
            [DataMember]
            public float uvWidth { get; set; }
            [PropertyName("uvHeight", group: 0)]
            [DataMember]
            public float uvHeight { get; set; }
            /// <summary>
            /// When nonzero, BuildTile shifts the band's face along the wall normal by this amount
            /// and adds a ceiling strip and a floor strip that join it to the unshifted wall lines.
            /// </summary>
            [PropertyName("DepthOffset", group: 0)]
            [DataMember]
            public float DepthOffset { get; internal set; }

            /// <summary>
            /// Has no DataMember attribute, so the data contract serializer neither writes nor
            /// reads it.
            /// </summary>
            public FacadesDefinition ParentDefinition { get; internal set; }
        }

        /// <summary>
        /// Its sections are stacked by AddWall in array order, starting at the floor and working
        /// upwards.
        /// </summary>
        [DataContract]
        public class FacadeDefinition
        {
            [PropertyName("Name", group: 3)]
            [DataMember]
            public string Name { get; set; }

            [PropertyName("Vertical Sections", group: 3)]
            [DataMember]
            public FacadeVerticalSection[] VerticalSections { get; set; }

        }

        /// <summary>
        /// Groups the facades that share one set of wall textures with the roof texture names and
        /// roof UV settings. The Texture2D properties carry no DataMember, so they are not
        /// serialized and are filled in separately.
        /// </summary>
        [DataContract]
        public class FacadesDefinition
        {
            /// <summary>
            /// An internal field without DataMember, so it is not part of the serialized contract.
            /// </summary>
            internal string Filename;

            [DataMember]
            [PropertyName("Texture Name", group: 0)]
            public string TextureName { get; set; }

            [DataMember]
            [PropertyName("Roof Texture Albedo", group: 1)]
            public string RoofTextureName { get; set; }

            [DataMember]
            [PropertyName("Roof Texture PBR", group: 1)]
            public string RoofTexturePBRName { get; set; }

            [DataMember]
            [PropertyName("Roof Texture Emissive", group: 1)]
            public string RoofTextureEmissiveName { get; set; }

            [DataMember]
            public string Name { get; internal set; }
            [DataMember]
            public string RefName { get; internal set; }
            [DataMember]
            public string Description { get; internal set; }

            [DataMember]
            public float RoofUVOffsetX { get; set; }

            [DataMember]
            public float RoofUVOffsetY { get; set; }

            /// <summary>
            /// Multiplies the rotated roof texture coordinates in BuildFloor and BuildRoofFlatPart;
            /// it defaults to 1.
            /// </summary>
            [DataMember]
            [PropertyName("RoofUVScaleX", group: 2)]
            [PropertySettings(0, 150, .001f)]
            public float RoofUVScaleX { get; set; } = 1.0f;

            [DataMember]
            [PropertySettings(0, 150, .001f)]
            [PropertyName("RoofUVScaleY", group: 3)]
            public float RoofUVScaleY { get; set; } = 1.0f;
            [DataMember]
            [PropertyName("Facades", group: 3)]
            public FacadeDefinition[] Facades { get; set; }
            [DataMember]
            public float Orientation { get; set; }
            /// <summary>
            /// AddWall reads these three textures for every wall, whichever facade was assigned to
            /// it.
            /// </summary>
            public Texture2D Albedo { get; set; }
            public Texture2D Emissive { get; set; }
            public Texture2D GlossOcclusionMetal { get; set; }
            /// <summary>
            /// BuildFloor, BuildRoofFlatPart and BuildRecessedRoof_Ledge pass these three textures
            /// to EnsureDrawCommand.
            /// </summary>
            public Texture2D RoofTextureAlbedo { get; internal set; }
            public Texture2D RoofTextureGlossOcclusionMetal { get; internal set; }
            public Texture2D RoofTextureEmissive { get; internal set; }

            /// <summary>
            /// Falls back to a fixed label when Name is null or empty.
            /// </summary>
            public override string ToString()
            {
                if (string.IsNullOrEmpty(this.Name))
                {
                    return "Unnamed Facade Definition";
                }

                return this.Name;
            }
        }

        /// <summary>
        /// One outline entry. Holds the local position, the horizontal length and unit direction of
        /// the segment to the next entry, the corner miter, and the dot product of that direction
        /// with the miter.
        /// </summary>
        private struct Point
        {
            public double X;
            public double Y;
            public double Z;
            /// <summary>
            /// The horizontal XZ length only; it stays 0 for a degenerate segment.
            /// </summary>
            public double Length;
            public double dx;
            public double dz;
            /// <summary>
            /// The corner offset vector, scaled so that moving by k × (dmx, dmz) reaches the corner
            /// of both adjacent walls offset by k.
            /// </summary>
            public double dmx;
            public double dmz;
            public double CosAngle;

            public Point(double x, double y, double z)
            {
                X = x;
                Y = y;
                Z = z;
                Length = 0;
                dx = 0;
                dz = 0;
                dmx = 0;
                dmz = 0;
                CosAngle = 0;
            }
        }

        /// <summary>
        /// The index range runs from StartIndex for IndexCount entries. Because StartVertex is 0,
        /// indices address the vertex array directly. VertexCount is the sum of the reservations
        /// and is checked against the 0x7FFF cap.
        /// </summary>
        public struct DrawCommand
        {
            public Texture2D AlbedoTexture;
            public Texture2D GlossOcclusionMetalTexture;
            public Texture2D EmissiveTexture;
            public int StartVertex;
            public int VertexCount;
            public int StartIndex;
            public int IndexCount;
            /// <summary>
            /// Copied from state.Transform by the emitters right after EnsureDrawCommand.
            /// </summary>
            internal MatrixD TransformToWorld;
            /// <summary>
            /// Float bounds in local space. They start inverted at MaxValue and MinValue, and each
            /// emitter widens them per written vertex.
            /// </summary>
            public Vector3 Min;
            public Vector3 Max;
            /// <summary>
            /// Layer and Output are part of the batching key, so commands with different values are
            /// never merged.
            /// </summary>
            public int Layer;
            public EffectFeature.Output Output;
        }

        private struct State
        {
            public MatrixD Transform;
            internal MatrixD InvTransform;
        }

        /// <summary>
        /// Picks the facade for one wall and stacks its vertical sections from the floor to
        /// objectInfo.Height, emitting one quad per band through AddFloor.
        /// </summary>
        private void AddWall(Point p0, Point p1, SceneryManagerProceduralBuildingItem objectInfo, int wallIndex)
        {
            var facadeDefinition = objectInfo.FacadeDefinition;
            FacadeDefinition facade = null;
            // A wall matches an assignment when wallIndex lies in [StartIndex, StartIndex +
            // Length). Later matches overwrite earlier ones. FacadeIndex is clamped to the last
            // facade, so with 3 facades an index of 5 selects facade 2.
            if (objectInfo.FacadeAssignmemts != null)
            {
                for (int i = 0; i < objectInfo.FacadeAssignmemts.Length; i++)
                {
                    FacadeAssignmentItem item = objectInfo.FacadeAssignmemts[i];
                    if (wallIndex >= item.StartIndex && wallIndex < item.StartIndex + item.Length)
                    {
                        var index = Math.Min(item.FacadeIndex, objectInfo.FacadeDefinition.Facades.Length - 1);
                        if (index >= 0)
                        {
                            facade = objectInfo.FacadeDefinition.Facades[index];
                        }
                    }
                }
            }

            // The first facade is used when there are no assignments or none covers this wall.
            if (facade == null)
            {
                facade = objectInfo.FacadeDefinition.Facades[0];
            }

            var height = objectInfo.Height;

            var startPos = new Vector3D(p0.X, p0.Y, p0.Z);
            var endPos = new Vector3D(p1.X, p1.Y, p1.Z);

            // copy facade-related objects
            var albedo = facadeDefinition.Albedo;
            var emissive = facadeDefinition.Emissive;
            var glossOcclusionMetal = facadeDefinition.GlossOcclusionMetal;

            // Generate sections
            double requisitedHeight = 0;
            double repeatingHeight = 0;
            // Sums the heights of the fixed sections. repeatingHeight ends up as the size of the
            // last repeating section in the array, not a sum.
            for (int i = 0; i < facade.VerticalSections.Length; ++i)
            {
                var section = facade.VerticalSections[i];
                if (!section.VerticalRepeat)
                {
                    requisitedHeight += section.VerticalPhysicalSize;
                }
                else
                {
                    repeatingHeight = section.VerticalPhysicalSize;
                }
            }

            // if there are no sizes at all, we pretend there is a section of each kind, and we just scale things accordingly
            if (requisitedHeight == 0.0 && repeatingHeight == 0.0)
            {
                requisitedHeight = 1.0;
                repeatingHeight = 1.0;
            }

            // nominal scaling
            var scale = 1.0;

            // if we are too small,
            if (requisitedHeight + repeatingHeight > height)
            {
                // When the nominal heights exceed the wall, both are scaled to fit. With height 5,
                // fixed 4 and repeating 3: scale = 5/7, fixed becomes 2.857 and repeating 2.143,
                // leaving exactly one repeat.
                scale = height / (requisitedHeight + repeatingHeight);
                requisitedHeight *= scale;
                repeatingHeight *= scale;
                
            }

            // Available height for the repeating sections
            double nrIterations = 0, distanceYStep = 0;

            // if we actually have space,
            if (requisitedHeight >= 0 && repeatingHeight > 0)
            {
                // Fits as many repeats as round to the space left, then stretches them to fill it.
                // With height 30, fixed 4 and repeating 3: available is 26, the iteration count is
                // round(8.67) = 9, and each step is 26/9 ≈ 2.889. If rounding gives 0, the step
                // divides by zero but the repeat loop below runs no iterations.
                double available = height - requisitedHeight;
                nrIterations = Math.Round(available / repeatingHeight);
                distanceYStep = available / nrIterations;
            }

            // Bands are stacked along local +Y. offsetHeight tracks how far the current band's
            // ceiling is above the footprint.
            var direction = Vector3D.Up;
            var sectionStartFloor = startPos;
            var sectionEndFloor = endPos;
            var offsetHeight = new Vector3D(0, 0, 0);
            for (int i = 0; i < facade.VerticalSections.Length; ++i)
            {
                var section = facade.VerticalSections[i];
                if (section.VerticalRepeat)
                {

                    // Each repeating section emits the full iteration count. A facade with two
                    // repeating sections therefore stacks two such runs.
                    for (int iteration = 0; iteration < nrIterations; ++iteration)
                    {
                        var sectionStartCeiling = startPos + offsetHeight + direction * distanceYStep;
                        var sectionEndCeiling = endPos + offsetHeight + direction * distanceYStep;
                        offsetHeight.Y += direction.Y * distanceYStep;
                        // The corner miters of both ends are passed as depth directions, so a band
                        // with a DepthOffset bends at the corners instead of shifting straight
                        // out.
                        AddFloor(sectionStartFloor, sectionEndFloor, sectionStartCeiling, sectionEndCeiling, new Vector3D(p0.dmx, 0.0, p0.dmz), new Vector3D(p1.dmx, 0.0, p1.dmz), facadeDefinition, section, albedo, emissive, glossOcclusionMetal);
                        // The ceiling of each band becomes the floor of the next, so the bands
                        // share edges without gaps.
                        sectionStartFloor = sectionStartCeiling;
                        sectionEndFloor = sectionEndCeiling;
                    }
                } else
                {

                    // Fixed bands use the same scale as above, keeping the stack within the wall
                    // height.
                    var vps = section.VerticalPhysicalSize * scale;
                    // a negative size takes the whole height
                    if (vps < 0.0)
                    {
                        vps = height;
                    }

                    var sectionStartCeiling = startPos + offsetHeight + direction * vps;
                    var sectionEndCeiling = endPos + offsetHeight + direction * vps;

                    offsetHeight.Y += vps;
                    AddFloor(sectionStartFloor, sectionEndFloor, sectionStartCeiling, sectionEndCeiling, new Vector3D(p0.dmx, 0.0, p0.dmz), new Vector3D(p1.dmx, 0.0, p1.dmz), facadeDefinition, section, albedo, emissive, glossOcclusionMetal);
                    sectionStartFloor = sectionStartCeiling;
                    sectionEndFloor = sectionEndCeiling;
                }
            }
        }

        /// <summary>
        /// Turns one band between two floor points and two ceiling points into a single quad across
        /// the whole wall. The only thing computed here is how often the texture width repeats
        /// along it.
        /// </summary>
        private void AddFloor(Vector3D startFloor, Vector3D endFloor, Vector3D startCeiling, Vector3D endCeiling, Vector3D depthDirectionStart, Vector3D depthDirectionEnd, FacadesDefinition objectDefinition, FacadeVerticalSection section, Texture2D albedo, Texture2D emissive, Texture2D glossOcclusionMetal)
        {

            // direction
            Vector3D direction;
            Vector3D.Subtract(ref endFloor, ref startFloor, out direction);

            // Compute length
            var length = direction.Length();
            direction.Normalize();

            // Compute tiles
            var tilesCount = 1.0;
            var iterationStart = startFloor;
            var iterationStartCeiling = startCeiling;
            TileIndex tileIndex;
            Vector3D iterationEnd, iterationEndCeiling;
            // if we want to repeat our facade horizontally, we compute how many repeats we actually need
            if (section.HorizontalRepeat)
            {
                var currentLengh = length;
                iterationEnd = iterationStart + (direction * currentLengh);
                iterationEndCeiling = iterationStartCeiling + (direction * currentLengh);

                tileIndex = TileIndex.Single;

                // The UV repeat ratio is the wall length over the physical tile width. For
                // example, a 12-unit wall with 3-unit tiles gives 4, so U spans four uvWidths
                // across a single quad.
                tilesCount = currentLengh / section.HorizontalPhysicalSize;
            }
            else
            {
                // Without horizontal repeat the ratio stays 1 and the section's uv width is
                // stretched over the whole wall.
                tileIndex = TileIndex.Single;

                float sectionLength = (float)length;
                iterationEnd = iterationStart + (direction * sectionLength);
                iterationEndCeiling = iterationStartCeiling + (direction * sectionLength);
            }
            // AddFloor always passes TileIndex.Single, so BuildTile applies the miter offsets at
            // both ends.
            BuildTile(iterationStart, iterationStartCeiling, iterationEnd, iterationEndCeiling, depthDirectionStart, depthDirectionEnd, direction, tilesCount, section, albedo, emissive, glossOcclusionMetal, tileIndex);
        }

        /// <summary>
        /// Writes one wall quad, plus two connecting strips when DepthOffset is nonzero, and widens
        /// the current draw command's bounds.
        /// </summary>
        private void BuildTile(Vector3D tileStartFloor, Vector3D tileStartCeiling, Vector3D tileEndFloor, Vector3D tileEndCeiling, Vector3D depthDirectionStart, Vector3D depthDirectionEnd, Vector3D direction, double scalingRatio, FacadeVerticalSection section, Texture2D albedo, Texture2D emissive, Texture2D glossOcclusionMetal, TileIndex tileIndex)
        {
            // A plain quad needs 4 vertices and 6 indices. A depth offset adds a ceiling strip and
            // a floor strip, for 12 vertices and 18 indices, all reserved in one EnsureDrawCommand
            // call.
            int vertCount = 4;
            int indCount = 6;
            if (section.DepthOffset != 0)
            {
                vertCount += 4 * 2;
                indCount += 6 * 2;
            }

            // Generate and ensure draw command
            var startIndex = EnsureDrawCommand(
                PrimitiveType.TriangleList,
                vertexCount: vertCount,
                indexCount: indCount,
                albedo, glossOcclusionMetal, emissive,
                output: EffectFeature.Output.Emissive);

            // Copy world transform
            drawCommands[drawCommandCount - 1].TransformToWorld = state.Transform;

            // triangle indexing
            indices[indexCount++] = startIndex;
            // startIndex is the absolute slot of v0, and the arrays were already grown for
            // everything this call writes. The vertices are v0 start floor, v1 start ceiling, v2
            // end ceiling and v3 end floor, joined by triangles (0,3,1) and (1,3,2). Wall commands
            // use the Emissive output while roof commands use the default Albedo, so the two never
            // share a command.
            indices[indexCount++] = startIndex + 3;
            indices[indexCount++] = startIndex + 1;

            indices[indexCount++] = startIndex + 1;
            indices[indexCount++] = startIndex + 3;
            indices[indexCount++] = startIndex + 2;

            // The negated cross product of the wall direction with Up is a horizontal vector
            // perpendicular to the wall. It serves as both the shift direction and the flat normal
            // of all four vertices.
            var directionTmp = Vector3D.Up;
            Vector3D filteredDepthDirection;
            Vector3D.Cross(ref direction, ref directionTmp, out filteredDepthDirection);
            Vector3D.Multiply(ref filteredDepthDirection, -1, out filteredDepthDirection);

            // Shifts every corner by DepthOffset along the wall normal. The start and end pairs
            // may be replaced just below.
            var startFloor = tileStartFloor + filteredDepthDirection * section.DepthOffset;
            var startCeiling = tileStartCeiling + filteredDepthDirection * section.DepthOffset;
            var endFloor = tileEndFloor + filteredDepthDirection * section.DepthOffset;
            var endCeiling = tileEndCeiling + filteredDepthDirection * section.DepthOffset;

            // The open ends of a run of tiles take the corner miter instead of the wall normal, so
            // faces shifted by DepthOffset reach the shifted faces of the adjacent walls.
            if (tileIndex == TileIndex.First || tileIndex == TileIndex.Single)
            {
                startFloor = tileStartFloor + depthDirectionStart * section.DepthOffset;
                startCeiling = tileStartCeiling + depthDirectionStart * section.DepthOffset;
            }

            if (tileIndex == TileIndex.Last || tileIndex == TileIndex.Single)
            {
                endFloor = tileEndFloor + depthDirectionEnd * section.DepthOffset;
                endCeiling = tileEndCeiling + depthDirectionEnd * section.DepthOffset;
            }

            // The ref locals write straight into the array slots reserved by EnsureDrawCommand.
            // vertexCount is advanced only after all four are filled.
            ref var v0 = ref this.vertices[this.vertexCount];
            ref var v1 = ref this.vertices[this.vertexCount + 1];
            ref var v2 = ref this.vertices[this.vertexCount + 2];
            ref var v3 = ref this.vertices[this.vertexCount + 3];

            v0.Position.X = (float)startFloor.X;
            v0.Position.Y = (float)startFloor.Y;
            v0.Position.Z = (float)startFloor.Z;
            v0.Normal.X = (float)filteredDepthDirection.X;
            v0.Normal.Y = (float)filteredDepthDirection.Y;
            v0.Normal.Z = (float)filteredDepthDirection.Z;
            // U runs from uvX + uvWidth × ratio at the wall start down to uvX at the end. V is uvY
            // + uvHeight at the floor and uvY at the ceiling.
            v0.TextureCoordinate.X = section.uvX + (section.uvWidth * (float)scalingRatio);
            v0.TextureCoordinate.Y = section.uvY + section.uvHeight;

            v1.Position.X = (float)startCeiling.X;
            v1.Position.Y = (float)startCeiling.Y;
            v1.Position.Z = (float)startCeiling.Z;
            v1.Normal.X = (float)filteredDepthDirection.X;
            v1.Normal.Y = (float)filteredDepthDirection.Y;
            v1.Normal.Z = (float)filteredDepthDirection.Z;
            v1.TextureCoordinate.X = section.uvX + (section.uvWidth * (float)scalingRatio);
            v1.TextureCoordinate.Y = section.uvY;

            v2.Position.X = (float)endCeiling.X;
            v2.Position.Y = (float)endCeiling.Y;
            v2.Position.Z = (float)endCeiling.Z;
            v2.Normal.X = (float)filteredDepthDirection.X;
            v2.Normal.Y = (float)filteredDepthDirection.Y;
            v2.Normal.Z = (float)filteredDepthDirection.Z;
            v2.TextureCoordinate.X = section.uvX;
            v2.TextureCoordinate.Y = section.uvY;

            v3.Position.X = (float)endFloor.X;
            v3.Position.Y = (float)endFloor.Y;
            v3.Position.Z = (float)endFloor.Z;
            v3.Normal.X = (float)filteredDepthDirection.X;
            v3.Normal.Y = (float)filteredDepthDirection.Y;
            v3.Normal.Z = (float)filteredDepthDirection.Z;
            v3.TextureCoordinate.X = section.uvX;
            v3.TextureCoordinate.Y = section.uvY + section.uvHeight;

            this.vertexCount += 4;

            // Each vertex widens the open command's local bounds. The first vertex of a new
            // command sets them, since they start inverted.
            ref var min = ref drawCommands[drawCommandCount - 1].Min;
            ref var max = ref drawCommands[drawCommandCount - 1].Max;

            min.X = v0.Position.X < min.X ? v0.Position.X : min.X;
            min.Y = v0.Position.Y < min.Y ? v0.Position.Y : min.Y;
            min.Z = v0.Position.Z < min.Z ? v0.Position.Z : min.Z;
            max.X = v0.Position.X > max.X ? v0.Position.X : max.X;
            max.Y = v0.Position.Y > max.Y ? v0.Position.Y : max.Y;
            max.Z = v0.Position.Z > max.Z ? v0.Position.Z : max.Z;

            min.X = v1.Position.X < min.X ? v1.Position.X : min.X;
            min.Y = v1.Position.Y < min.Y ? v1.Position.Y : min.Y;
            min.Z = v1.Position.Z < min.Z ? v1.Position.Z : min.Z;
            max.X = v1.Position.X > max.X ? v1.Position.X : max.X;
            max.Y = v1.Position.Y > max.Y ? v1.Position.Y : max.Y;
            max.Z = v1.Position.Z > max.Z ? v1.Position.Z : max.Z;

            min.X = v2.Position.X < min.X ? v2.Position.X : min.X;
            min.Y = v2.Position.Y < min.Y ? v2.Position.Y : min.Y;
            min.Z = v2.Position.Z < min.Z ? v2.Position.Z : min.Z;
            max.X = v2.Position.X > max.X ? v2.Position.X : max.X;
            max.Y = v2.Position.Y > max.Y ? v2.Position.Y : max.Y;
            max.Z = v2.Position.Z > max.Z ? v2.Position.Z : max.Z;

            min.X = v3.Position.X < min.X ? v3.Position.X : min.X;
            min.Y = v3.Position.Y < min.Y ? v3.Position.Y : min.Y;
            min.Z = v3.Position.Z < min.Z ? v3.Position.Z : min.Z;
            max.X = v3.Position.X > max.X ? v3.Position.X : max.X;
            max.Y = v3.Position.Y > max.Y ? v3.Position.Y : max.Y;
            max.Z = v3.Position.Z > max.Z ? v3.Position.Z : max.Z;

            if (section.DepthOffset != 0)
            {
                // The ceiling strip occupies vertices startIndex+4 to +7 and uses triangles
                // (4,6,5) and (5,6,7).
                var indexOffset = 4;
                indices[indexCount++] = startIndex + indexOffset;
                indices[indexCount++] = startIndex + indexOffset + 2;
                indices[indexCount++] = startIndex + indexOffset + 1;

                indices[indexCount++] = startIndex + indexOffset + 1;
                indices[indexCount++] = startIndex + indexOffset + 2;
                indices[indexCount++] = startIndex + indexOffset + 3;

                // Both strips sample a narrow U band from uvX to uvX + 0.01 of the section's
                // texture.
                var uvOffset = 0.01f;

                ref var op0 = ref this.vertices[this.vertexCount];
                ref var op1 = ref this.vertices[this.vertexCount + 1];
                ref var op2 = ref this.vertices[this.vertexCount + 2];
                ref var op3 = ref this.vertices[this.vertexCount + 3];

                // op0 and op1 lie on the unshifted ceiling line and op2 and op3 on the shifted
                // one, so the strip bridges the DepthOffset gap with a downward normal.
                op0.Position.X = (float)tileStartCeiling.X;
                op0.Position.Y = (float)tileStartCeiling.Y;
                op0.Position.Z = (float)tileStartCeiling.Z;
                op0.Normal.X = 0f;
                op0.Normal.Y = -1f;
                op0.Normal.Z = 0f;
                op0.TextureCoordinate.X = section.uvX + uvOffset;
                op0.TextureCoordinate.Y = section.uvY + section.uvHeight;

                op1.Position.X = (float)tileEndCeiling.X;
                op1.Position.Y = (float)tileEndCeiling.Y;
                op1.Position.Z = (float)tileEndCeiling.Z;
                op1.Normal.X = 0f;
                op1.Normal.Y = -1f;
                op1.Normal.Z = 0f;
                op1.TextureCoordinate.X = section.uvX + uvOffset;
                op1.TextureCoordinate.Y = section.uvY;

                op2.Position.X = (float)startCeiling.X;
                op2.Position.Y = (float)startCeiling.Y;
                op2.Position.Z = (float)startCeiling.Z;
                op2.Normal.X = 0f;
                op2.Normal.Y = -1f;
                op2.Normal.Z = 0f;
                op2.TextureCoordinate.X = section.uvX;
                op2.TextureCoordinate.Y = section.uvY;

                op3.Position.X = (float)endCeiling.X;
                op3.Position.Y = (float)endCeiling.Y;
                op3.Position.Z = (float)endCeiling.Z;
                op3.Normal.X = 0f;
                op3.Normal.Y = -1f;
                op3.Normal.Z = 0f;
                op3.TextureCoordinate.X = section.uvX;
                op3.TextureCoordinate.Y = section.uvY + section.uvHeight;

                this.vertexCount += 4;
                // The floor strip then starts at startIndex+8, and its first triangle lists its
                // vertices in the order 9, 8, 10.
                indexOffset += 4;

                ref var min2 = ref drawCommands[drawCommandCount - 1].Min;
                ref var max2 = ref drawCommands[drawCommandCount - 1].Max;

                min2.X = op0.Position.X < min2.X ? op0.Position.X : min2.X;
                min2.Y = op0.Position.Y < min2.Y ? op0.Position.Y : min2.Y;
                min2.Z = op0.Position.Z < min2.Z ? op0.Position.Z : min2.Z;
                max2.X = op0.Position.X > max2.X ? op0.Position.X : max2.X;
                max2.Y = op0.Position.Y > max2.Y ? op0.Position.Y : max2.Y;
                max2.Z = op0.Position.Z > max2.Z ? op0.Position.Z : max2.Z;

                min2.X = op1.Position.X < min2.X ? op1.Position.X : min2.X;
                min2.Y = op1.Position.Y < min2.Y ? op1.Position.Y : min2.Y;
                min2.Z = op1.Position.Z < min2.Z ? op1.Position.Z : min2.Z;
                max2.X = op1.Position.X > max2.X ? op1.Position.X : max2.X;
                max2.Y = op1.Position.Y > max2.Y ? op1.Position.Y : max2.Y;
                max2.Z = op1.Position.Z > max2.Z ? op1.Position.Z : max2.Z;

                min2.X = op2.Position.X < min2.X ? op2.Position.X : min2.X;
                min2.Y = op2.Position.Y < min2.Y ? op2.Position.Y : min2.Y;
                min2.Z = op2.Position.Z < min2.Z ? op2.Position.Z : min2.Z;
                max2.X = op2.Position.X > max2.X ? op2.Position.X : max2.X;
                max2.Y = op2.Position.Y > max2.Y ? op2.Position.Y : max2.Y;
                max2.Z = op2.Position.Z > max2.Z ? op2.Position.Z : max2.Z;

                min2.X = op3.Position.X < min2.X ? op3.Position.X : min2.X;
                min2.Y = op3.Position.Y < min2.Y ? op3.Position.Y : min2.Y;
                min2.Z = op3.Position.Z < min2.Z ? op3.Position.Z : min2.Z;
                max2.X = op3.Position.X > max2.X ? op3.Position.X : max2.X;
                max2.Y = op3.Position.Y > max2.Y ? op3.Position.Y : max2.Y;
                max2.Z = op3.Position.Z > max2.Z ? op3.Position.Z : max2.Z;

                indices[indexCount++] = startIndex + indexOffset + 1;
                indices[indexCount++] = startIndex + indexOffset;
                indices[indexCount++] = startIndex + indexOffset + 2;

                indices[indexCount++] = startIndex + indexOffset + 1;
                indices[indexCount++] = startIndex + indexOffset + 2;
                indices[indexCount++] = startIndex + indexOffset + 3;

                ref var dp0 = ref this.vertices[this.vertexCount];
                ref var dp1 = ref this.vertices[this.vertexCount + 1];
                ref var dp2 = ref this.vertices[this.vertexCount + 2];
                ref var dp3 = ref this.vertices[this.vertexCount + 3];

                // The floor strip mirrors the ceiling strip at floor level, joining the unshifted
                // and shifted floor lines with an upward normal.
                dp0.Position.X = (float)tileStartFloor.X;
                dp0.Position.Y = (float)tileStartFloor.Y;
                dp0.Position.Z = (float)tileStartFloor.Z;
                dp0.Normal.X = 0f;
                dp0.Normal.Y = 1f;
                dp0.Normal.Z = 0f;
                dp0.TextureCoordinate.X = section.uvX + uvOffset;
                dp0.TextureCoordinate.Y = section.uvY + section.uvHeight;

                dp1.Position.X = (float)tileEndFloor.X;
                dp1.Position.Y = (float)tileEndFloor.Y;
                dp1.Position.Z = (float)tileEndFloor.Z;
                dp1.Normal.X = 0f;
                dp1.Normal.Y = 1f;
                dp1.Normal.Z = 0f;
                dp1.TextureCoordinate.X = section.uvX + uvOffset;
                dp1.TextureCoordinate.Y = section.uvY;

                dp2.Position.X = (float)startFloor.X;
                dp2.Position.Y = (float)startFloor.Y;
                dp2.Position.Z = (float)startFloor.Z;
                dp2.Normal.X = 0f;
                dp2.Normal.Y = 1f;
                dp2.Normal.Z = 0f;
                dp2.TextureCoordinate.X = section.uvX;
                dp2.TextureCoordinate.Y = section.uvY;

                dp3.Position.X = (float)endFloor.X;
                dp3.Position.Y = (float)endFloor.Y;
                dp3.Position.Z = (float)endFloor.Z;
                dp3.Normal.X = 0f;
                dp3.Normal.Y = 1f;
                dp3.Normal.Z = 0f;
                dp3.TextureCoordinate.X = section.uvX;
                dp3.TextureCoordinate.Y = section.uvY + section.uvHeight;

                this.vertexCount += 4;

                ref var min3 = ref drawCommands[drawCommandCount - 1].Min;
                ref var max3 = ref drawCommands[drawCommandCount - 1].Max;

                min3.X = dp0.Position.X < min3.X ? dp0.Position.X : min3.X;
                min3.Y = dp0.Position.Y < min3.Y ? dp0.Position.Y : min3.Y;
                min3.Z = dp0.Position.Z < min3.Z ? dp0.Position.Z : min3.Z;
                max3.X = dp0.Position.X > max3.X ? dp0.Position.X : max3.X;
                max3.Y = dp0.Position.Y > max3.Y ? dp0.Position.Y : max3.Y;
                max3.Z = dp0.Position.Z > max3.Z ? dp0.Position.Z : max3.Z;

                min3.X = dp1.Position.X < min3.X ? dp1.Position.X : min3.X;
                min3.Y = dp1.Position.Y < min3.Y ? dp1.Position.Y : min3.Y;
                min3.Z = dp1.Position.Z < min3.Z ? dp1.Position.Z : min3.Z;
                max3.X = dp1.Position.X > max3.X ? dp1.Position.X : max3.X;
                max3.Y = dp1.Position.Y > max3.Y ? dp1.Position.Y : max3.Y;
                max3.Z = dp1.Position.Z > max3.Z ? dp1.Position.Z : max3.Z;

                min3.X = dp2.Position.X < min3.X ? dp2.Position.X : min3.X;
                min3.Y = dp2.Position.Y < min3.Y ? dp2.Position.Y : min3.Y;
                min3.Z = dp2.Position.Z < min3.Z ? dp2.Position.Z : min3.Z;
                max3.X = dp2.Position.X > max3.X ? dp2.Position.X : max3.X;
                max3.Y = dp2.Position.Y > max3.Y ? dp2.Position.Y : max3.Y;
                max3.Z = dp2.Position.Z > max3.Z ? dp2.Position.Z : max3.Z;

                min3.X = dp3.Position.X < min3.X ? dp3.Position.X : min3.X;
                min3.Y = dp3.Position.Y < min3.Y ? dp3.Position.Y : min3.Y;
                min3.Z = dp3.Position.Z < min3.Z ? dp3.Position.Z : min3.Z;
                max3.X = dp3.Position.X > max3.X ? dp3.Position.X : max3.X;
                max3.Y = dp3.Position.Y > max3.Y ? dp3.Position.Y : max3.Y;
                max3.Z = dp3.Position.Z > max3.Z ? dp3.Position.Z : max3.Z;
            }
        }

        /// <summary>
        /// Uploads the whole vertex and index arrays, including any unused tail past the counts,
        /// into buffers from the shared pools. It must run after geometry is added and before Draw,
        /// which hands these buffers on.
        /// </summary>
        public void Build()
        {
            var graphicsDevice = InfiniteRunwayGame.Instance.GraphicsDevice;
            if (vertexBufferPool == null)
            {
                vertexBufferPool = new VertexBufferPool<VertexPositionNormalTexture>(graphicsDevice, BufferUsage.None);
            }
            if (indexBufferPool == null)
            {
                indexBufferPool = new IndexBufferPool(graphicsDevice, IndexElementSize.ThirtyTwoBits, BufferUsage.None);
            }

            if (this.MainVertexBuffer != null)
            {
                // Buffers from an earlier Build go back to the pool before new ones are rented, so
                // each builder holds at most one vertex buffer and one index buffer.
                vertexBufferPool.Return(this.MainVertexBuffer);
                this.MainVertexBuffer = null;
            }
            // Requests a buffer for the array's full capacity rather than for vertexCount.
            this.MainVertexBuffer = vertexBufferPool.Rent(this.vertices.Length);
            this.MainVertexBuffer.SetData(this.vertices);

            if (this.MainIndexBuffer != null)
            {
                indexBufferPool.Return(this.MainIndexBuffer);
                this.MainIndexBuffer = null;
            }
            this.MainIndexBuffer = indexBufferPool.Rent(this.indices.Length);
            this.MainIndexBuffer.SetData(this.indices);
        }

        /// <summary>
        /// Returns any rented buffers to the shared pools. The CPU arrays and draw commands are
        /// left as they are.
        /// </summary>
        public void Dispose()
        {
            if (this.MainVertexBuffer != null)
            {
                vertexBufferPool.Return(this.MainVertexBuffer);
                this.MainVertexBuffer = null;
            }
            if (this.MainIndexBuffer != null)
            {
                indexBufferPool.Return(this.MainIndexBuffer);
                this.MainIndexBuffer = null;
            }
        }

        #region Floor/Roof

        /// <summary>
        /// Tessellates the outline at base level into a polygon facing down (normal -Y), using the
        /// roof textures.
        /// </summary>
        private void BuildFloor(SceneryManagerProceduralBuildingItem modelInfo, int sectionPointCount)
        {
            // extract veg and tex coords
            var textures = modelInfo.FacadeDefinition;

            var publicSceneryCommandQueue = InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>();
            publicSceneryCommandQueue.SetTransform(state.Transform);

            // Find extents
            var minx = double.MaxValue;
            var minz = double.MaxValue;
            var maxx = double.MinValue;
            var maxz = double.MinValue;

            // The contour has one vertex per outline point, so its size matches the count already
            // reduced for a repeated closing coordinate.
            var vertAraay = new ContourVertex[sectionPointCount];

            var first = 1;
            var j = 0;
            var i = 1;
            if (first == 1)
            {
                j = sectionPointCount - 1;
                i = 0;
            }
            while (i < sectionPointCount)
            {
                var p0 = points[j];

                // Stores the points in reverse order, cast to float, at their own base Y.
                // BuildRoofFlatPart stores them forwards.
                vertAraay[sectionPointCount - 1 - i] = new ContourVertex { Position = new LibTessDotNet.Vec3 { X = (float)p0.X, Y = (float)p0.Y, Z = (float)p0.Z } };

                minx = Math.Min(vertAraay[j].Position.X, minx);
                minz = Math.Min(vertAraay[j].Position.Z, minz);
                maxx = Math.Max(vertAraay[j].Position.X, maxx);
                maxz = Math.Max(vertAraay[j].Position.Z, maxz);

                j = i;
                i++;
            }

            // A fresh tessellator is used for each polygon, replacing the field.
            tess = new Tess();
            tess.AddContour(vertAraay);

            // With an element size of 3, Elements holds triangles as index triples into
            // tess.Vertices. The tessellator may add vertices where edges cross, so the vertex
            // count can differ from the outline count.
            tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);

            // When tessellation gives no result, the method returns before EnsureDrawCommand, so
            // nothing is reserved.
            if (tess.Vertices == null || tess.Elements == null)
            {
                return;
            }

            // Reserves exactly the tessellator's vertex and index counts. Layer and output take
            // their defaults, which keeps this command apart from the wall commands.
            var startIndex = EnsureDrawCommand(PrimitiveType.TriangleList, vertexCount: tess.Vertices.Length, indexCount: tess.Elements.Length, textures.RoofTextureAlbedo, textures.RoofTextureGlossOcclusionMetal, textures.RoofTextureEmissive);

            // Copy world transform
            drawCommands[drawCommandCount - 1].TransformToWorld = state.Transform;

            var textureScaleX = textures.RoofUVScaleX;
            var textureScaleY = textures.RoofUVScaleY;

            // Rotates the roof texture coordinates about Y by RoofOrientation degrees before they
            // are scaled.
            var rot = MatrixD.CreateRotationY(MathHelperD.ToRadians(modelInfo.RoofOrientation));

            for (i = 0; i < tess.Vertices.Length; i++)
            {
                // A mirrored offset scaled by 0.001. For example, minx 100, maxx 140 and X 110
                // give (140 - 10) × 0.001 = 0.13 before rotation and scaling.
                var x = (maxx - (tess.Vertices[i].Position.X - minx)) * 0.001; // modify 0.001 for easily slide texture (+ scale in the end)
                var z = (maxz - (tess.Vertices[i].Position.Z - minz)) * 0.001;


                var at = Vector3D.Transform(new Vector3D(x, 0, z), rot);
                x = at.X;
                z = at.Z;
                x *= textureScaleX;
                z *= textureScaleY;

                ref var v = ref this.vertices[this.vertexCount + i];
                v.Position.X = tess.Vertices[i].Position.X;
                v.Position.Y = tess.Vertices[i].Position.Y;
                v.Position.Z = tess.Vertices[i].Position.Z;
                v.Normal.X = 0f;
                v.Normal.Y = -1f;
                v.Normal.Z = 0f;
                v.TextureCoordinate.X = (float)x;
                v.TextureCoordinate.Y = (float)z;
        
                // Bounding box
                ref var min = ref drawCommands[drawCommandCount - 1].Min;
                ref var max = ref drawCommands[drawCommandCount - 1].Max;
                min.X = v.Position.X < min.X ? v.Position.X : min.X;
                min.Y = v.Position.Y < min.Y ? v.Position.Y : min.Y;
                min.Z = v.Position.Z < min.Z ? v.Position.Z : min.Z;
                max.X = v.Position.X > max.X ? v.Position.X : max.X;
                max.Y = v.Position.Y > max.Y ? v.Position.Y : max.Y;
                max.Z = v.Position.Z > max.Z ? v.Position.Z : max.Z;
            }

            // Copy indices
            for (i = 0; i < tess.Elements.Length; i++)
            {
                // Tessellator indices are relative to its own vertex list, so adding startIndex
                // makes them absolute in the shared vertex array.
                this.indices[this.indexCount++] = startIndex + tess.Elements[i];
            }

            // Vertices were written at vertexCount + i, so the count advances only once the whole
            // block is filled.
            this.vertexCount += tess.Vertices.Length;
        }


        /// <summary>
        /// Tessellates the roof cap at the top of the building. With a nonzero RoofDepth the cap is
        /// inset by half a miter and lowered by that depth.
        /// </summary>
        private void BuildRoofFlatPart(
            SceneryManagerProceduralBuildingItem modelInfo,
            int sectionPointCount)
        {
            // extract veg and tex coords
            var textures = modelInfo.FacadeDefinition;
            // A half-miter inset pulls each edge half a unit off the wall line. With no roof depth
            // there is no inset, so the cap meets the walls' top edge.
            var roofShrink = 0.5f;
            var roofHeightDrop = modelInfo.RoofDepth;
            if (roofHeightDrop == 0)
            {
                roofShrink = 0f;
            }

            var publicSceneryCommandQueue = InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>();
            publicSceneryCommandQueue.SetTransform(state.Transform);

            // Find extents
            var minx = double.MaxValue;
            var minz = double.MaxValue;
            var maxx = double.MinValue;
            var maxz = double.MinValue;

            var vertAraay = new ContourVertex[sectionPointCount];

            var first = 1;
            var j = 0;
            var i = 1;
            if (first == 1)
            {
                j = sectionPointCount - 1;
                i = 0;
            }
            while (i < sectionPointCount)
            {
                var p0 = points[j];

                // Stores the points forwards, with vertAraay[i] holding points[i-1] (wrapping
                // around). Each point is moved against its miter by roofShrink and raised by the
                // building height.
                vertAraay[i] = new ContourVertex { Position = new LibTessDotNet.Vec3 { X = (float)(p0.X - (p0.dmx * roofShrink)), Y = (float)(p0.Y + modelInfo.Height), Z = (float)(p0.Z - (p0.dmz * roofShrink)) } };

                minx = Math.Min(vertAraay[j].Position.X, minx);
                minz = Math.Min(vertAraay[j].Position.Z, minz);
                maxx = Math.Max(vertAraay[j].Position.X, maxx);
                maxz = Math.Max(vertAraay[j].Position.Z, maxz);

                j = i;
                i++;
            }

            tess = new Tess();
            tess.AddContour(vertAraay);

            tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);

            if (tess.Vertices == null || tess.Elements == null)
            {
                return;
            }

            // Ensure the draw command
            var startIndex = EnsureDrawCommand(PrimitiveType.TriangleList, vertexCount: tess.Vertices.Length, indexCount: tess.Elements.Length, textures.RoofTextureAlbedo, textures.RoofTextureGlossOcclusionMetal, textures.RoofTextureEmissive);
            // Copy world transforms
            drawCommands[drawCommandCount - 1].TransformToWorld = state.Transform;

            var textureScaleX = textures.RoofUVScaleX;
            var textureScaleY = textures.RoofUVScaleY;

            var rot = MatrixD.CreateRotationY(MathHelperD.ToRadians(modelInfo.RoofOrientation));

            // Build verts
            for (i = 0; i < tess.Vertices.Length; i++)
            {
                var x = (maxx - (tess.Vertices[i].Position.X - minx)) * 0.001; // modify 0.001 for easily slide texture (+ scale in the end)
                var z = (maxz - (tess.Vertices[i].Position.Z - minz)) * 0.001;

                var at = Vector3D.Transform(new Vector3D(x, 0, z), rot);
                x = at.X;
                z = at.Z;
                x *= textureScaleX;
                z *= textureScaleY;

                ref var v = ref this.vertices[this.vertexCount + i];
                v.Position.X = tess.Vertices[i].Position.X;
                // Lowers the cap by RoofDepth and gives it an upward normal.
                v.Position.Y = tess.Vertices[i].Position.Y - (float)roofHeightDrop;
                v.Position.Z = tess.Vertices[i].Position.Z;
                v.Normal.X = 0f;
                v.Normal.Y = 1f;
                v.Normal.Z = 0f;
                v.TextureCoordinate.X = (float)x;
                v.TextureCoordinate.Y = (float)z;
             
                ref var min = ref drawCommands[drawCommandCount - 1].Min;
                ref var max = ref drawCommands[drawCommandCount - 1].Max;
                min.X = v.Position.X < min.X ? v.Position.X : min.X;
                min.Y = v.Position.Y < min.Y ? v.Position.Y : min.Y;
                min.Z = v.Position.Z < min.Z ? v.Position.Z : min.Z;
                max.X = v.Position.X > max.X ? v.Position.X : max.X;
                max.Y = v.Position.Y > max.Y ? v.Position.Y : max.Y;
                max.Z = v.Position.Z > max.Z ? v.Position.Z : max.Z;
            }

            // Copy indices
            for (i = 0; i < tess.Elements.Length; i++)
            {
                this.indices[this.indexCount++] = startIndex + tess.Elements[i];
            }

            this.vertexCount += tess.Vertices.Length;
        }

        /// <summary>
        /// Builds two rings around the recessed cap at roof height. The first is a horizontal rim
        /// between the outline and its half-miter inset. The second is a one-unit band hanging down
        /// from that inset edge.
        /// </summary>
        private void BuildRecessedRoof_Ledge(SceneryManagerProceduralBuildingItem modelInfo, int sectionPointCount)
        {
            // extract veg and tex coords
            var textures = modelInfo.FacadeDefinition;

            var buildingHeight = modelInfo.Height;
            // Matches the 0.5 inset in BuildRoofFlatPart, so the rim's inner edge lies over the
            // inset cap outline.
            float roofShrink = 0.5f;
            float shadowLedgeHeirht = 1.0f;

            var publicSceneryCommandQueue = InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>();
            publicSceneryCommandQueue.SetTransform(state.Transform);

            // One reservation covers the whole rim: 4 vertices and 6 indices per outline segment,
            // exactly what the loop writes.
            var startIndex = EnsureDrawCommand(PrimitiveType.TriangleList, vertexCount: 4 * sectionPointCount, indexCount: 6 * sectionPointCount, textures.RoofTextureAlbedo, textures.RoofTextureGlossOcclusionMetal, textures.RoofTextureEmissive);

            var f = Microsoft.Xna.Framework.Vector3.Up;

            var first = 1;
            var j = 0;
            var i = 1;
            if (first == 1)
            {
                j = sectionPointCount - 1;
                i = 0;
            }
            while (i < sectionPointCount)
            {
                var p0 = this.points[j];
                var p1 = this.points[i];

                // Output indices
                this.indices[this.indexCount++] = startIndex;
                this.indices[this.indexCount++] = startIndex + 1;
                this.indices[this.indexCount++] = startIndex + 3;

                this.indices[this.indexCount++] = startIndex + 1;
                this.indices[this.indexCount++] = startIndex + 2;
                this.indices[this.indexCount++] = startIndex + 3;

                ref var v1 = ref this.vertices[this.vertexCount];
                ref var v2 = ref this.vertices[this.vertexCount + 1];
                ref var v3 = ref this.vertices[this.vertexCount + 2];
                ref var v4 = ref this.vertices[this.vertexCount + 3];


                v1.Position.X = (float)p0.X;
                v1.Position.Y = (float)(p0.Y + (buildingHeight));
                v1.Position.Z = (float)p0.Z;
                v1.Normal.X = f.X;
                v1.Normal.Y = f.Y;
                v1.Normal.Z = f.Z;
                // U comes from each corner's CosAngle scaled by 0.5, and V is 0 at the p0 end and
                // 1 at the p1 end.
                v1.TextureCoordinate.X = (float)p0.CosAngle * roofShrink;
                v1.TextureCoordinate.Y = (float)(0);
                this.vertexCount += 1;

                v2.Position.X = (float)p1.X;
                v2.Position.Y = (float)(p1.Y + (buildingHeight));
                v2.Position.Z = (float)p1.Z;
                v2.Normal.X = f.X;
                v2.Normal.Y = f.Y;
                v2.Normal.Z = f.Z;
                v2.TextureCoordinate.X = (float)p1.CosAngle * roofShrink;
                v2.TextureCoordinate.Y = (float)(1);
                this.vertexCount += 1;

                v3.Position.X = (float)(p1.X - (p1.dmx * roofShrink));
                v3.Position.Y = (float)(p1.Y + (buildingHeight));
                v3.Position.Z = (float)(p1.Z - (p1.dmz * roofShrink));
                v3.Normal.X = f.X;
                v3.Normal.Y = f.Y;
                v3.Normal.Z = f.Z;
                v3.TextureCoordinate.X = (float)p1.CosAngle * roofShrink;
                v3.TextureCoordinate.Y = (float)(1);
                this.vertexCount += 1;

                v4.Position.X = (float)(p0.X - (p0.dmx * roofShrink));
                v4.Position.Y = (float)(p0.Y + (buildingHeight));
                v4.Position.Z = (float)(p0.Z - (p0.dmz * roofShrink));
                v4.Normal.X = f.X;
                v4.Normal.Y = f.Y;
                v4.Normal.Z = f.Z;
                v4.TextureCoordinate.X = (float)p0.CosAngle * roofShrink;
                v4.TextureCoordinate.Y = (float)(0);

                this.vertexCount += 1;
                // startIndex moves to the next quad because the single reservation above covers
                // every segment.
                startIndex += 4;

                {
                    ref var min = ref drawCommands[drawCommandCount - 1].Min;
                    ref var max = ref drawCommands[drawCommandCount - 1].Max;

                    min.X = v1.Position.X < min.X ? v1.Position.X : min.X;
                    min.Y = v1.Position.Y < min.Y ? v1.Position.Y : min.Y;
                    min.Z = v1.Position.Z < min.Z ? v1.Position.Z : min.Z;
                    max.X = v1.Position.X > max.X ? v1.Position.X : max.X;
                    max.Y = v1.Position.Y > max.Y ? v1.Position.Y : max.Y;
                    max.Z = v1.Position.Z > max.Z ? v1.Position.Z : max.Z;

                    min.X = v2.Position.X < min.X ? v2.Position.X : min.X;
                    min.Y = v2.Position.Y < min.Y ? v2.Position.Y : min.Y;
                    min.Z = v2.Position.Z < min.Z ? v2.Position.Z : min.Z;
                    max.X = v2.Position.X > max.X ? v2.Position.X : max.X;
                    max.Y = v2.Position.Y > max.Y ? v2.Position.Y : max.Y;
                    max.Z = v2.Position.Z > max.Z ? v2.Position.Z : max.Z;

                    min.X = v3.Position.X < min.X ? v3.Position.X : min.X;
                    min.Y = v3.Position.Y < min.Y ? v3.Position.Y : min.Y;
                    min.Z = v3.Position.Z < min.Z ? v3.Position.Z : min.Z;
                    max.X = v3.Position.X > max.X ? v3.Position.X : max.X;
                    max.Y = v3.Position.Y > max.Y ? v3.Position.Y : max.Y;
                    max.Z = v3.Position.Z > max.Z ? v3.Position.Z : max.Z;

                    min.X = v4.Position.X < min.X ? v4.Position.X : min.X;
                    min.Y = v4.Position.Y < min.Y ? v4.Position.Y : min.Y;
                    min.Z = v4.Position.Z < min.Z ? v4.Position.Z : min.Z;
                    max.X = v4.Position.X > max.X ? v4.Position.X : max.X;
                    max.Y = v4.Position.Y > max.Y ? v4.Position.Y : max.Y;
                    max.Z = v4.Position.Z > max.Z ? v4.Position.Z : max.Z;
                }

                j = i;
                i++;
            }

            //  Build Shadow Ledge

            var startIndex2 = EnsureDrawCommand(PrimitiveType.TriangleList, vertexCount: 4 * sectionPointCount, indexCount: 6 * sectionPointCount, textures.RoofTextureAlbedo, textures.RoofTextureGlossOcclusionMetal, textures.RoofTextureEmissive);

            // Reserves the band in one call. The flag was consumed earlier, so the band joins the
            // open roof command unless the vertex cap forces a new one.
            j = sectionPointCount - 1;
            i = 0;
            while (i < sectionPointCount)
            {
                var p0 = points[j];
                var p1 = points[i];

                Vector3D dir;
                var p0b = new Vector3D(p0.X, p0.Y, p0.Z);
                var p1b = new Vector3D(p1.X, p1.Y, p1.Z);
                // The band's normal is the negated cross product of the segment with Up, a
                // horizontal vector perpendicular to that segment, shared by its four vertices.
                var p0p = p1b - p0b;
                var p0pb = new Vector3D(p0p.X, p0p.Y, p0p.Z);
                var p0pc = Vector3D.Up;
                Vector3D.Cross(ref p0pb, ref p0pc, out dir);
                Vector3D.Multiply(ref dir, -1.0, out dir);

                // The full 3D distance between the two points is used to repeat the texture along
                // the band.
                float lengthOfSegment = (float)p0p.Length();

                this.indices[this.indexCount++] = startIndex2;
                this.indices[this.indexCount++] = startIndex2 + 1;
                this.indices[this.indexCount++] = startIndex2 + 3;

                this.indices[this.indexCount++] = startIndex2 + 1;
                this.indices[this.indexCount++] = startIndex2 + 2;
                this.indices[this.indexCount++] = startIndex2 + 3;

                ref var v1b = ref this.vertices[this.vertexCount];
                ref var v2b = ref this.vertices[this.vertexCount + 1];
                ref var v3b = ref this.vertices[this.vertexCount + 2];
                ref var v4b = ref this.vertices[this.vertexCount + 3];

                // The top edge sits at roof height on the inset ring, and v3 and v4 sit
                // shadowLedgeHeirht lower.
                v1b.Position.X = (float)(p0.X - (p0.dmx * roofShrink));
                v1b.Position.Y = (float)(p0.Y + (buildingHeight));
                v1b.Position.Z = (float)(p0.Z - (p0.dmz * roofShrink));

                v1b.Normal.X = (float)dir.X;
                v1b.Normal.Y = (float)dir.Y;
                v1b.Normal.Z = (float)dir.Z;

                v1b.TextureCoordinate.X = (float)0.0f;
                v1b.TextureCoordinate.Y = (float)0.0f;
                this.vertexCount += 1;

                v2b.Position.X = (float)(p1.X - (p1.dmx * roofShrink));
                v2b.Position.Y = (float)(p1.Y + (buildingHeight));
                v2b.Position.Z = (float)(p1.Z - (p1.dmz * roofShrink));

                v2b.Normal.X = (float)dir.X;
                v2b.Normal.Y = (float)dir.Y;
                v2b.Normal.Z = (float)dir.Z;
                // U grows 0.05 per unit of segment length and V 0.01 per unit of building height:
                // a 20-unit segment gives U 1.0 and a 30-unit building gives V 0.3.
                v2b.TextureCoordinate.X = lengthOfSegment * 0.05f;
                v2b.TextureCoordinate.Y = (float)(0);
                this.vertexCount += 1;

                v3b.Position.X = (float)(p1.X - (p1.dmx * roofShrink));
                v3b.Position.Y = (float)(p1.Y + buildingHeight - shadowLedgeHeirht);
                v3b.Position.Z = (float)(p1.Z - (p1.dmz * roofShrink));

                v3b.Normal.X = (float)dir.X;
                v3b.Normal.Y = (float)dir.Y;
                v3b.Normal.Z = (float)dir.Z;

                v3b.TextureCoordinate.X = lengthOfSegment * 0.05f;
                v3b.TextureCoordinate.Y = buildingHeight * 0.01f;
                this.vertexCount += 1;

                v4b.Position.X = (float)(p0.X - (p0.dmx * roofShrink));
                v4b.Position.Y = (float)(p0.Y + buildingHeight - shadowLedgeHeirht);
                v4b.Position.Z = (float)(p0.Z - (p0.dmz * roofShrink));

                v4b.Normal.X = (float)dir.X;
                v4b.Normal.Y = (float)dir.Y;
                v4b.Normal.Z = (float)dir.Z;

                v4b.TextureCoordinate.X = (float)(0);
                v4b.TextureCoordinate.Y = buildingHeight * 0.01f;

                this.vertexCount += 1;
                startIndex2 += 4;

                {
                    ref var min = ref drawCommands[drawCommandCount - 1].Min;
                    ref var max = ref drawCommands[drawCommandCount - 1].Max;

                    min.X = v1b.Position.X < min.X ? v1b.Position.X : min.X;
                    min.Y = v1b.Position.Y < min.Y ? v1b.Position.Y : min.Y;
                    min.Z = v1b.Position.Z < min.Z ? v1b.Position.Z : min.Z;
                    max.X = v1b.Position.X > max.X ? v1b.Position.X : max.X;
                    max.Y = v1b.Position.Y > max.Y ? v1b.Position.Y : max.Y;
                    max.Z = v1b.Position.Z > max.Z ? v1b.Position.Z : max.Z;

                    min.X = v2b.Position.X < min.X ? v2b.Position.X : min.X;
                    min.Y = v2b.Position.Y < min.Y ? v2b.Position.Y : min.Y;
                    min.Z = v2b.Position.Z < min.Z ? v2b.Position.Z : min.Z;
                    max.X = v2b.Position.X > max.X ? v2b.Position.X : max.X;
                    max.Y = v2b.Position.Y > max.Y ? v2b.Position.Y : max.Y;
                    max.Z = v2b.Position.Z > max.Z ? v2b.Position.Z : max.Z;

                    min.X = v3b.Position.X < min.X ? v3b.Position.X : min.X;
                    min.Y = v3b.Position.Y < min.Y ? v3b.Position.Y : min.Y;
                    min.Z = v3b.Position.Z < min.Z ? v3b.Position.Z : min.Z;
                    max.X = v3b.Position.X > max.X ? v3b.Position.X : max.X;
                    max.Y = v3b.Position.Y > max.Y ? v3b.Position.Y : max.Y;
                    max.Z = v3b.Position.Z > max.Z ? v3b.Position.Z : max.Z;

                    min.X = v4b.Position.X < min.X ? v4b.Position.X : min.X;
                    min.Y = v4b.Position.Y < min.Y ? v4b.Position.Y : min.Y;
                    min.Z = v4b.Position.Z < min.Z ? v4b.Position.Z : min.Z;
                    max.X = v4b.Position.X > max.X ? v4b.Position.X : max.X;
                    max.Y = v4b.Position.Y > max.Y ? v4b.Position.Y : max.Y;
                    max.Z = v4b.Position.Z > max.Z ? v4b.Position.Z : max.Z;
                }

                j = i;
                i++;
            }
        }

        #endregion

        /// <summary>
        /// Grows the arrays for the requested vertex and index counts, then opens a new draw
        /// command or extends the last one. It returns the absolute index of the first vertex the
        /// caller will write. Callers must write exactly what they reserved, because the counts are
        /// added to the command here.
        /// </summary>
        private int EnsureDrawCommand(PrimitiveType primitiveType, int vertexCount, int indexCount, Texture2D albedoTexture, Texture2D glossOcclusionMetalTexture, Texture2D emissiveTexture, int layer = 0, EffectFeature.Output output = EffectFeature.Output.Albedo)
        {
            // Ensure vertices array
            if (this.vertexCount + vertexCount > vertices.Length)
            {
                // Grows to the larger of the needed size and 1.5 times the current size. With 256
                // slots and a need of 300, the array becomes 384.
                Array.Resize(ref vertices, Math.Max(this.vertexCount + vertexCount, (int)(vertices.Length * ArrayGrowthFactor)));
            }

            // Ensure indices array
            if (this.indexCount + indexCount > indices.Length)
            {
                Array.Resize(ref indices, Math.Max(this.indexCount + indexCount, (int)(indices.Length * ArrayGrowthFactor)));
            }

            // Ensure draw command
            var isNewDrawCommand = false;
            // Consumes the per-building flag, so only the first reservation after ProcessBuilding
            // or BuildRoof starts a new command.
            if (forceNewDrawCall)
            {
                forceNewDrawCall = false;
                isNewDrawCommand = true;
            }
            else if (drawCommandCount == 0)
            {
                isNewDrawCommand = true;
            }
            else
            {
                var drawCommand = drawCommands[drawCommandCount - 1];
                // 0x7FFF is 32767 vertices per command. A command already holding 32760 vertices
                // that receives a 12-vertex tile is closed and a new one opened.
                if (drawCommand.VertexCount + vertexCount > 0x7FFF)
                {
                    isNewDrawCommand = true;
                }
                else if (!ReferenceEquals(albedoTexture, drawCommand.AlbedoTexture))
                {
                    // The albedo texture is compared by reference identity, not by content.
                    isNewDrawCommand = true;
                }
                else if (!ReferenceEquals(albedoTexture, drawCommand.AlbedoTexture))
                {
                    isNewDrawCommand = true;
                }
                // The layer and output checks run after the chain above, so either one can still
                // force a new command.
                if (layer != drawCommand.Layer)
                {
                    isNewDrawCommand = true;
                }
                if (output != drawCommand.Output)
                {
                    isNewDrawCommand = true;
                }
            }

            if (isNewDrawCommand)
            {
                // The new command starts at the current index count. StartVertex stays 0 because
                // indices are stored as absolute vertex positions.
                var drawCommand = new DrawCommand
                {
                    StartIndex = this.indexCount,
                    StartVertex = 0,
                    AlbedoTexture = albedoTexture,
                    GlossOcclusionMetalTexture = glossOcclusionMetalTexture,
                    EmissiveTexture = emissiveTexture,
                    Layer = layer,
                    Output = output,
                };
                // The bounds start inverted so the first vertex written to this command sets both
                // corners.
                drawCommand.Min.X = float.MaxValue;
                drawCommand.Min.Y = float.MaxValue;
                drawCommand.Min.Z = float.MaxValue;
                drawCommand.Max.X = float.MinValue;
                drawCommand.Max.Y = float.MinValue;
                drawCommand.Max.Z = float.MinValue;
                if (drawCommandCount + 1 > drawCommands.Length)
                {
                    Array.Resize(ref drawCommands, Math.Max(drawCommandCount + 1, (int)(drawCommands.Length * ArrayGrowthFactor)));
                }
                drawCommands[drawCommandCount++] = drawCommand;
            }

            // Adds the reservation to the last command, whether new or reused. VertexCount
            // therefore tracks reserved vertices for the cap check above.
            drawCommands[drawCommandCount - 1].VertexCount += vertexCount;
            drawCommands[drawCommandCount - 1].IndexCount += indexCount;

            // This is the slot of the first vertex to write. With 100 vertices already present, a
            // 4-vertex tile writes slots 100–103 and indexes them from 100.
            return (int)this.vertexCount;
        }

        /// <summary>
        /// Passes the commands, the GPU buffers from the last Build and the current counts to the
        /// callback. Nothing is called when there are no commands.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Draw(Action<DrawCommand[], int, VertexBuffer, int, IndexBuffer, int> flushAction)
        {
            if (this.drawCommandCount > 0)
            {
                flushAction.Invoke(this.drawCommands, drawCommandCount, this.MainVertexBuffer, this.vertexCount, this.MainIndexBuffer, this.indexCount);
            }
        }

        /// <summary>
        /// Passes the CPU arrays and counts to the callback, then empties the command list. The
        /// arrays keep their capacity and contents for reuse.
        /// </summary>
        public void Flush(Action<DrawCommand[], int, VertexPositionNormalTexture[], int, int[], int> flushAction)
        {
            if (this.drawCommandCount > 0)
            {
                flushAction.Invoke(this.drawCommands, drawCommandCount, this.vertices, this.vertexCount, this.indices, this.indexCount);
                // Clearing the entries also drops the texture references they hold.
                Array.Clear(this.drawCommands, 0, this.drawCommandCount);
                this.drawCommandCount = 0;
            }
            // The counts reset even when there were no commands, so the next building writes from
            // slot 0.
            this.vertexCount = 0;
            this.indexCount = 0;
        }

        /// <summary>
        /// Compares squared distance with an already squared tolerance. For a tolerance of 0.01,
        /// pass 0.0001.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool PointEquals(ref Alvatec.Framework.Vector3D p0, ref Alvatec.Framework.Vector3D p1, double distanceToleranceSquared)
        {
            var dx = p1.X - p0.X;
            var dy = p1.Y - p0.Y;
            var dz = p1.Z - p0.Z;
            return (dx * dx + dy * dy + dz * dz) <= distanceToleranceSquared;
        }

        /// <summary>
        /// A by-ref wrapper around Vector3D.Transform that avoids copying the matrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void TransformPoint(ref Alvatec.Framework.Vector3D p, ref Alvatec.Framework.MatrixD transform, out Alvatec.Framework.Vector3D result)
        {
            Alvatec.Framework.Vector3D.Transform(ref p, ref transform, out result);
        }

        /// <summary>
        /// Returns false if any component is NaN or positive or negative infinity.
        /// </summary>
        private static bool IsValid(double x, double y, double z)
        {
            return !double.IsNaN(x) && !double.IsNaN(y) && !double.IsNaN(z) &&
                   !double.IsInfinity(x) && !double.IsInfinity(y) && !double.IsInfinity(z);
        }

        /// <summary>
        /// BuildTile's First, Last and Single checks decide which ends of a tile take the corner
        /// miter offsets. AddFloor passes only Single.
        /// </summary>
        private enum TileIndex
        {
            First,
            Middle,
            Last,
            Single,
        }
    }
}
