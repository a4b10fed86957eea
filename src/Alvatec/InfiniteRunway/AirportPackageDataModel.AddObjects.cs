/*
 * Builds scenery items for an airport package (placed models, pavements, the airport boundary,
 * taxiway lines, runway pavements, runway numbers and runways) and registers each under a fresh ID
 * from UniqueIDHelper. Every add method stores its item in allItemsArray at that ID, increases
 * allItemsCount and appends the ID to objects; some also add it to a typed list such as Pavements,
 * TaxiwayLines or Runways. Models also get a slot in packed arrays rented from modelIndexPool,
 * plus a skin, animation states and a transform. Pavement outlines go through AddPavementFromApt,
 * which splits their edges into painted or lit runs and passes each run through
 * AddTaxiwayLineFromApt, SplitLinesByLightsType and SplitLinesByPaint before AddTaxiwayLine stores
 * it.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportPackageDataModel
    {
        /// <summary>
        /// Returns the new scenery ID, or -1 when the model is unknown, is filtered out or cannot
        /// be created. The bounds are widened before any of these checks, so a rejected object
        /// still grows MinBounds and MaxBounds.
        /// </summary>
        internal int AddObject(string model, double latitude, double longitude, float altitude, double orientation, float scale, string name, RenleLixGeojsonProperties properties = null)
        {
            MinBounds.Latitude = Math.Min(latitude, MinBounds.Latitude);
            MinBounds.Longitude = Math.Min(longitude, MinBounds.Longitude);
            MaxBounds.Latitude = Math.Max(latitude, MaxBounds.Latitude);
            MaxBounds.Longitude = Math.Max(longitude, MaxBounds.Longitude);
            UpdateBoundingBox(altitude);

            // Passed by ref, so model may be changed by the lookup; the changed value is stored
            // later as ModelName.
            ModelInfo modelInfo = ModelBankManager.GetModel(ref model);
            if (modelInfo == null)
                return -1;

            // Outside the scenery editor, helper models are never placed.
            if (!CloudService.SceneryEditor)
                if (modelInfo.Helper)
                    return -1;

            // Outside the editor, a model is skipped when the ObjectDensity setting, as an int, is
            // below the model's Importance as an int.
            if (!CloudService.SceneryEditor)
                if ((int)ApplicationSettings.Instance.ObjectDensity < (int)modelInfo.Importance)
                    return -1;

            // In the editor, a helper model that matches an aircraft by ShortName takes data from
            // that aircraft's AircraftConfiguration.json under ContentRoot. If no aircraft matches
            // or the file is missing, the model is placed unchanged.
            if (modelInfo.Helper && CloudService.SceneryEditor)
            {
                AircraftDataModel aircraftData = AircraftManager.AircraftDataModels.Where(x => x.ShortName == modelInfo.ModelRefName).FirstOrDefault();
                string path = Path.Combine(aircraftData?.Path ?? string.Empty, "AircraftConfiguration");
                path = Path.Combine(FileSystem.ContentRoot, path);
                string fsPath = path + ".json";
                fsPath = FileSystem.FixPathForPlatform(fsPath);
                if (aircraftData != null && FileSystem.FileExists(fsPath))
                {
                    var aircraftConfig = Serializer.DeserializeJsonFromFile<Alvatec.InfiniteRunway.Core.AircraftConfiguration>(fsPath);

                    // Lifts the object by the aircraft's reset offset, so the stored Altitude and
                    // AltitudeAGL both include it.
                    altitude += aircraftConfig.ResetAltitudeOffset;

                    // The suffix checks skip model paths that already end in LOD_0 or Aircraft;
                    // otherwise the first configured model file, or "Aircraft" when none is
                    // listed, is appended to the path.
                    if (aircraftData != null)
                        if (!modelInfo.ModelPath.EndsWith("LOD_0"))
                            if (!modelInfo.ModelPath.EndsWith("Aircraft"))
                            {
                                if (aircraftConfig.ModelFiles.Length > 0)
                                    modelInfo.ModelPath += aircraftConfig.ModelFiles[0];
                                else
                                    modelInfo.ModelPath += "Aircraft";
                                // Builds one animation definition per configured animation, named
                                // after its AnimationType, then one "Steering" definition for each
                                // wheel that has steering nodes. The result replaces
                                // modelInfo.Animations.
                                List<ModelAnimationDefinition> animations = new List<ModelAnimationDefinition>();
                                foreach (var animation in aircraftConfig.AnimationDefinitions)
                                {
                                    var a = new ModelAnimationDefinition()
                                    {
                                        Nodes = animation.Nodes,
                                    };

                                    // Elevator, both flaps, the right aileron and the rudder start
                                    // at 0.5; every other type keeps DefaultState 0, which later
                                    // maps to -1 (no percentage to set).
                                    if (animation.AnimationType == AnimationType.Elevator)
                                        a.DefaultState = 0.5f;
                                    if (animation.AnimationType == AnimationType.LeftFlap || animation.AnimationType == AnimationType.RightFlap)
                                        a.DefaultState = 0.5f;
                                    if (animation.AnimationType == AnimationType.RightAileron)
                                        a.DefaultState = 0.5f;
                                    if (animation.AnimationType == AnimationType.Rudder)
                                        a.DefaultState = 0.5f;

                                    a.Name = animation.AnimationType.ToString();
                                    animations.Add(a);
                                }
                                foreach (var wheel in aircraftConfig.WheelDefinitions)
                                {
                                    if (wheel.SteeringNodes != null)
                                        if (wheel.SteeringNodes.Length > 0)
                                        {

                                            ModelAnimationDefinition animation = new ModelAnimationDefinition()
                                            {
                                                Nodes = wheel.SteeringNodes,
                                                DefaultState = 0.5f,
                                            };
                                            animation.Name = "Steering";
                                            animations.Add(animation);
                                        }
                                }
                                modelInfo.Animations = animations.ToArray();
                            }
                }
            }

            // The created model ID is the handle that LoadSkin, Play and SetAnimationPercentage
            // take below; searchID is the separate ID the item is stored under.
            int modelID = SceneryModelManager.Create(modelInfo);
            if (modelID == -1)
                return -1;

            int searchID = UniqueIDHelper.GetUniqueID();
            // Models in the "ATC Towers" group are also recorded as (scenery ID, model ID) pairs
            // in atcTowerModelIDs.
            if (string.Compare(modelInfo.Group, "ATC Towers") == 0)
                atcTowerModelIDs.Add(new Tuple<int, int>(searchID, modelID));
            float boundingRadius = SceneryModelManager.GetBoundingRadius(modelID);

            // Animation states from the properties are reconciled with the model's animations so
            // that there is exactly one state per animation, in index order.
            var animationStates = properties?.AnimationStates;
            if (modelInfo.Animations != null)
            {
                if (modelInfo.Animations != null)
                    if (animationStates == null || animationStates.Length == 0)
                    {
                        List<AnimationState> animationStateList = new List<AnimationState>();
                        int index = 0;
                        foreach (var animation in modelInfo.Animations)
                        {
                            var anim = modelInfo.Animations[index];
                            animationStateList.Add(new AnimationState()
                            {
                                Name = anim.Name,
                                AnimationIndex = index,
                                Autoplay = anim.Autoplay,
                                Percentage = anim.DefaultState != 0 ? anim.DefaultState : -1f
                            });
                            index++;
                        }

                        animationStates = animationStateList.ToArray();
                    }
                if (animationStates != null && animationStates.Length > 0)
                {
                    // Count mismatch: the list is rebuilt at the model's length. For example, with
                    // 3 animations and 2 given states, the first two keep their given percentages
                    // and the third uses its default; states past the model's count are dropped.
                    if (animationStates.Length != modelInfo.Animations.Length)
                    {
                        List<AnimationState> animationStateList = new List<AnimationState>();
                        int index = 0;
                        foreach (var animation in modelInfo.Animations)
                        {
                            var anim = modelInfo.Animations[index];
                            float percentage = anim.DefaultState != 0 ? anim.DefaultState : -1f;
                            if (index < animationStates.Length)
                            {
                                percentage = animationStates[index].Percentage;
                            }
                            animationStateList.Add(new AnimationState()
                            {
                                Name = anim.Name,
                                AnimationIndex = index,
                                Autoplay = anim.Autoplay,
                                Percentage = percentage,
                            });
                            index++;
                        }
                        animationStates = animationStateList.ToArray();
                    }

                    // Names are reset from the model's animations by index, so a state's own Name
                    // is never kept.
                    if (animationStates.Length == modelInfo.Animations.Length)
                    {
                        int index = 0;
                        foreach (var animationState in animationStates)
                        {
                            animationState.Name = modelInfo.Animations[index].Name;
                            index++;
                        }
                    }
                }
            }
            else
            {
                // A model without animations drops any states that were given.
                if (animationStates != null)
                    if (animationStates.Length > 0)
                        animationStates = null;
            }

            // AltitudeAGL is measured from the airport elevation; for example, an altitude of 105
            // with an elevation of 100 gives 5.
            SceneryManagerModelItem item = new SceneryManagerModelItem()
            {
                ID = searchID,
                ModelID = modelID,
                longitude = longitude,
                Orientation = (float)orientation,
                ModelRefName = modelInfo.ModelRefName,
                latitude = latitude,
                Altitude = altitude,
                AltitudeAGL = altitude - Airport.ElevationInMeters,
                ModelName = model,
                Name = name,  //INFO: This is the name of the imported model, can be useful for debugging
                Scale = scale,
                Update = modelInfo.Update,
                Radius = boundingRadius,
                Animations = animationStates != null ? animationStates.ToArray() : null,
                ObjectType = SceneryObjectType.Model,

            };

            // allItemsArray is indexed directly by scenery ID, so it is grown to ID + 1 before the
            // write.
            EnsureAllItemsCapacity(item.ID + 1);
            allItemsArray[item.ID] = item;
            allItemsCount++;

            // Models also live in packed arrays at a pooled index. instanceIDtoPackedModelIDs maps
            // scenery ID to packed index and packedModelIDtoSceneryObjectID maps back, so both
            // must be written together with the packed entries.
            int packedIndex = modelIndexPool.Rent();

            EnsureSparseArrayCapacity(item.ID + 1);
            instanceIDtoPackedModelIDs[item.ID] = packedIndex;

            EnsureModelsPackedArrayCapacity(packedIndex + 1);
            packedModelsArray[packedIndex] = item;
            packedModelIDs[packedIndex] = item.ModelID;
            // The packed ground elevation starts as the object's altitude, including any reset
            // offset added above.
            packedGroundElevations[packedIndex] = altitude;
            packedModelIDtoSceneryObjectID[packedIndex] = item.ID;

            packedModelsCount++;

            objects.Add(searchID);

            // Only items that end up with at least one animation state are tracked in
            // animatedInstances.
            if (item.Animations != null && item.Animations.Length > 0)
            {
                animatedInstances.Add(item);
            }

            string[] texturePaths = null;

            // Without explicit texture paths, the directory of the model path (backslashes turned
            // into slashes) under ContentRoot/Content is used as the single texture folder.
            if (modelInfo.TexturePaths != null && modelInfo.TexturePaths.Length > 0)
            {
                texturePaths = modelInfo.TexturePaths;
            }
            else
            {
                texturePaths = new string[] { Path.Combine(FileSystem.ContentRoot, "Content", Path.GetDirectoryName(modelInfo.ModelPath.Replace("\\", "/"))) };
            }

            SceneryModelManager.LoadSkin(item.ModelID, texturePaths, modelInfo.VisibleGroups, System.Array.Empty<string>(), modelInfo.SkinID);

            if (item.Animations != null)
            {
                foreach (var animation in item.Animations)
                {
                    // Autoplay animations are started. Others are posed only when Percentage is 0
                    // or more, so states holding -1 stay untouched. Each pose runs
                    // UpdateAnimations and then ResetUpdatedAnimationsList right away.
                    if (animation.Autoplay)
                    {
                        SceneryModelManager.Play(item.ModelID, animation.AnimationIndex);
                    }
                    else if (animation.Percentage >= 0)
                    {
                        SceneryModelManager.SetAnimationPercentage(item.ModelID, animation.AnimationIndex, animation.Percentage);
                        SceneryModelManager.UpdateAnimations();
                        SceneryModelManager.ResetUpdatedAnimationsList();
                    }
                }
            }

            // The transform is applied only after the item is stored, because UpdateTransform
            // receives just the ID.
            UpdateTransform(item.ID);

            Modified = true;
            return searchID;
        }

        /// <summary>
        /// Turns a pavement outline into the marking lines along its edges, then adds the pavement
        /// itself with the full point list. The changes to paint and lights made on the way are
        /// made on the same node objects, so AddPavement receives the changed nodes.
        /// </summary>
        internal int AddPavementFromApt(string name, List<PathNode<Coordinate>> points, SurfaceType surfaceType, float textureGrainOrientation)
        {
            // This local counter is separate from the lineCount field that AddTaxiwayLineFromApt
            // uses for naming.
            int lineCount = 0;
            List<List<PathNode<Coordinate>>> lineSegments = new List<List<PathNode<Coordinate>>>();
            List<PathNode<Coordinate>> lineSegment = new List<PathNode<Coordinate>>();
            lineSegments.Add(lineSegment);
            // Cuts the outline into rings at each LineEnd node except the last one, closing each
            // ring by repeating its first node; the final ring is closed below unless it already
            // ends on its first node.
            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var nodeType = point.NodeType;

                lineSegment.Add(point);

                if (nodeType == NodeType.LineEnd)
                    if (i != points.Count - 1)
                    {
                        lineSegment.Add(lineSegment[0]);
                        lineSegment = new List<PathNode<Coordinate>>();
                        lineSegments.Add(lineSegment);
                    }
            }
            if (lineSegment.Count > 0)
                if (lineSegment[0] != lineSegment[lineSegment.Count - 1])
                {
                    lineSegment.Add(lineSegment[0]);
                }

            for (int si = 0; si < lineSegments.Count; si++)
            {
                var lSeg = lineSegments[si];
                List<List<PathNode<Coordinate>>> lineSegmentList = new List<List<PathNode<Coordinate>>>();
                lineSegment = new List<PathNode<Coordinate>>();
                for (int i = 0; i < lSeg.Count; i++)
                {
                    PathNode<Coordinate> segmentPoint = lSeg[i];
                    // Edges whose paint code lies from 101 to 106 lose both paint and lights, and
                    // Thick paint is cleared, so neither produces a marking line here.
                    if ((int)segmentPoint.PaintLineType >= 101 && (int)segmentPoint.PaintLineType <= 106)
                    {
                        segmentPoint.LightsType = TaxiwayLightType.None;
                        segmentPoint.PaintLineType = LineType.None;
                    }
                    if (segmentPoint.PaintLineType == LineType.Thick)
                    {
                        segmentPoint.PaintLineType = LineType.None;
                    }
                }

                // Walks each ring and starts a new line whenever paint or lights change between
                // the last collected node and the current one. The current line is ended with a
                // copy of the changing node, and a node is added only if it has paint or lights.
                // For example, paints Y, Y, None, None give one line: Y, Y and a copy of the first
                // None.
                for (int i = 0; i < lSeg.Count; i++)
                {
                    PathNode<Coordinate> segmentPoint = lSeg[i];
                    if (lineSegment.Count != 0)
                    {
                        var prevP = lineSegment[lineSegment.Count - 1];
                        if (prevP.LightsType != segmentPoint.LightsType || prevP.PaintLineType != segmentPoint.PaintLineType)
                        {
                            bool addPoint = false;

                            var point = new PathNode<Coordinate>()
                            {
                                Location = segmentPoint.Location,
                                PaintLineType = segmentPoint.PaintLineType,
                                ControlPoint = segmentPoint.ControlPoint,
                                LightsType = segmentPoint.LightsType,
                                NodeType = segmentPoint.NodeType,
                            };

                            // A closing CurveEnd or LineEnd is turned into CurveStart or
                            // SimpleLine and followed by the ring's first node, so the line runs
                            // back to where the ring began.
                            if (point.NodeType == NodeType.CurveEnd)
                            {
                                addPoint = true;
                                point.NodeType = NodeType.CurveStart;
                            }
                            else if (point.NodeType == NodeType.LineEnd)
                            {
                                addPoint = true;
                                point.NodeType = NodeType.SimpleLine;
                            }

                            lineSegment.Add(point);
                            if (addPoint)
                                lineSegment.Add(lSeg[0]);
                            lineSegmentList.Add(lineSegment);
                            lineSegment = new List<PathNode<Coordinate>>();
                            lineCount++;
                        }
                    }
                    if (segmentPoint.PaintLineType != LineType.None || segmentPoint.LightsType != TaxiwayLightType.None)
                    {
                        var point = new PathNode<Coordinate>()
                        {
                            Location = segmentPoint.Location,
                            PaintLineType = segmentPoint.PaintLineType,
                            ControlPoint = segmentPoint.ControlPoint,
                            LightsType = segmentPoint.LightsType,
                            NodeType = segmentPoint.NodeType,
                        };

                        bool addPoint = false;

                        if (point.NodeType == NodeType.CurveEnd)
                        {
                            addPoint = true;
                            point.NodeType = NodeType.CurveStart;
                        }
                        else if (point.NodeType == NodeType.LineEnd)
                        {
                            addPoint = true;
                            point.NodeType = NodeType.SimpleLine;
                        }

                        lineSegment.Add(point);
                        if (addPoint)
                            lineSegment.Add(lSeg[0]);
                    }
                }
                // Stores the last open line unless it is empty.
                if (lineSegment != null)
                    if (lineSegment.Count > 0)
                    {
                        lineSegmentList.Add(lineSegment);
                    }

                int i2 = 0;

                foreach (var l in lineSegmentList)
                {
                    AddTaxiwayLineFromApt(l, string.Format("{0} Line {1}", name, i2++));
                }
            }

            // The pavement item is added only after all of its marking lines.
            return AddPavement(name, points, surfaceType, textureGrainOrientation);
        }

        /// <summary>
        /// Builds a pavement item at the centre and radius of its points at airport elevation, then
        /// hands it to BuildingManager. The shape is updated first, so BuildingManager receives it
        /// with its shape already computed.
        /// </summary>
        internal int AddPavement(string name, List<PathNode<Coordinate>> points, SurfaceType surfaceType, float textureGrainOrientation)
        {
            float airportElevation = this.AirportElevation;
            double longitude, latitude;
            float radius;
            SceneryUtils.GetCenterOfCoordinates(points, airportElevation, out longitude, out latitude, out radius);

            int searchID = UniqueIDHelper.GetUniqueID();

            SceneryManagerPavementItem item = new SceneryManagerPavementItem()
            {
                ID = searchID,
                BezierPoints = new List<Vector3D>(),
                Coordinates = points,
                latitude = latitude,
                longitude = longitude,
                Name = name, //INFO: This is the name of the taxiway, can be useful for debugging
                Radius = radius,
                Altitude = airportElevation,
                SurfaceType = surfaceType,
                TextureGrainOrientation = textureGrainOrientation,
            };
            SceneryUtils.UpdateObjectShape(item);

            BuildingManager.AddPavement(item);

            EnsureAllItemsCapacity(item.ID + 1);
            allItemsArray[item.ID] = item;
            allItemsCount++;
            Pavements.Add(searchID);

            objects.Add(searchID);

            return searchID;
        }

        /// <summary>
        /// Boundary keeps only the most recent ID; an earlier boundary stays in allItemsArray and
        /// objects but is no longer referenced by Boundary.
        /// </summary>
        internal int AddAirportBoundary(List<PathNode<Coordinate>> points)
        {
            float airportElevation = this.AirportElevation;
            double longitude, latitude;
            float radius;
            SceneryUtils.GetCenterOfCoordinates(points, airportElevation, out longitude, out latitude, out radius);

            int searchID = UniqueIDHelper.GetUniqueID();

            PathBasedSceneryItem item = new PathBasedSceneryItem()
            {
                ID = searchID,
                BezierPoints = new List<Vector3D>(),
                Coordinates = points,
                latitude = latitude,
                longitude = longitude,
                Name = "Airport Boundary",
                Radius = radius,
                Altitude = airportElevation,
                ObjectType = SceneryObjectType.AirportBoundary,
            };
            SceneryUtils.UpdateObjectShape(item);

            EnsureAllItemsCapacity(item.ID + 1);
            allItemsArray[item.ID] = item;
            allItemsCount++;
            Boundary = item.ID;

            objects.Add(searchID);
            return searchID;
        }

        /// <summary>
        /// The name is rebuilt as "Line N" from the lineCount field, which grows with each call, so
        /// the argument is not used. The points are split first by lights type and then by paint,
        /// and each piece becomes its own taxiway line.
        /// </summary>
        internal void AddTaxiwayLineFromApt(List<PathNode<Coordinate>> points, string name)
        {
            name = string.Format("{0} {1}", "Line", lineCount);
            lineCount++;
            var newPoints = SplitLinesByLightsType(points, name);
            // Parts can now have lights type assigned.  Check for different line types in the lines
            var newPoints2 = SplitLinesByPaint(newPoints, name);
            // Splits have been done.  Now create the taxiways.
            if (newPoints2.Count == 1)
            {
                // don't mess with the names
                var lineType = newPoints2[0][0].PaintLineType;
                // A single piece keeps the plain name. Its paint and lights come from its first
                // node, which the split helpers fill in from the second node when it has none.
                var lightType = newPoints2[0][0].LightsType;
                _ = AddTaxiwayLine(newPoints2[0], name, lineType, lightType, Usage.Unknown, GraphEdgeDirection.TwoWay, Category.F, -1, false);
            }
            else
            {
                for (int i = 0; i < newPoints2.Count; i++)
                {
                    // Several pieces are named "Line N-0", "Line N-1" and so on, each typed by its
                    // own first node.
                    _ = AddTaxiwayLine(newPoints2[i], string.Format("{0}-{1}", name, i), newPoints2[i][0].PaintLineType, newPoints2[i][0].LightsType, Usage.Unknown, GraphEdgeDirection.TwoWay, Category.F, -1, false);
                }
            }
        }

        /// <summary>
        /// Runway number items are frozen and never saved, so they are rebuilt rather than stored
        /// in the package. They use the RunwayNumber line type with the given texture rectangle.
        /// </summary>
        internal int AddRunwayNumber(List<PathNode<Coordinate>> points, string name, RectangleF textureCoords, float width = -1f)
        {
            float altitude = AirportElevation;
            double longitude, latitude;
            float radius;
            SceneryUtils.GetCenterOfCoordinates(points, altitude, out longitude, out latitude, out radius);

            int searchID = UniqueIDHelper.GetUniqueID();
            // With more than two points, a trailing node that repeats the first node's location as
            // an unpainted SimpleLine is removed from the caller's list. The centre and radius
            // were computed before this, so they still include that node.
            if (points.Count > 0)
                if (points.Count > 2)
                {
                    var p = points[points.Count - 1];
                    if (p.Location == points[0].Location)
                        if (p.NodeType == NodeType.SimpleLine)
                            if (p.PaintLineType == LineType.None)
                                points.RemoveAt(points.Count - 1);
                }

            SceneryManagerTaxiwayLine item = new SceneryManagerTaxiwayLine()
            {
                ID = searchID,
                BezierPoints = new List<Vector3D>(),
                Coordinates = points,
                latitude = latitude,
                longitude = longitude,
                Name = name,
                Radius = radius,
                Altitude = altitude,
                ObjectType = SceneryObjectType.TaxiLine,
                PaintLineType = LineType.RunwayNumber,
                Width = width,
                TextureCoordinates = textureCoords,
                Frozen = true,
                SkipSaving = true
            };
            item.Usage = Usage.Unknown;

            SceneryUtils.UpdateObjectShape(item);

            EnsureAllItemsCapacity(item.ID + 1);
            allItemsArray[item.ID] = item;
            allItemsCount++;

            objects.Add(searchID);
            return searchID;
        }

        /// <summary>
        /// Creates a frozen, unsaved runway surface line of the given type, surface and width. It
        /// is kept only in allItemsArray and objects, and not in TaxiwayLines.
        /// </summary>
        internal int AddRunwayPavement(List<PathNode<Coordinate>> points, string name, LineType lineType, SurfaceType surfaceType, float width = -1f)
        {
            float altitude = AirportElevation;
            double longitude, latitude;
            float radius;
            SceneryUtils.GetCenterOfCoordinates(points, altitude, out longitude, out latitude, out radius);

            int searchID = UniqueIDHelper.GetUniqueID();
            // Same removal of a trailing closing node as in AddRunwayNumber; the two-point paths
            // from DrawRunway are never trimmed.
            if (points.Count > 0)
                if (points.Count > 2)
                {
                    var p = points[points.Count - 1];
                    if (p.Location == points[0].Location)
                        if (p.NodeType == NodeType.SimpleLine)
                            if (p.PaintLineType == LineType.None)
                                points.RemoveAt(points.Count - 1);
                }

            SceneryManagerTaxiwayLine item = new SceneryManagerTaxiwayLine()
            {
                ID = searchID,
                BezierPoints = new List<Vector3D>(),
                Coordinates = points,
                latitude = latitude,
                longitude = longitude,
                Name = name,
                Radius = radius,
                Altitude = altitude,
                ObjectType = SceneryObjectType.TaxiLine,
                PaintLineType = lineType,
                Surface = surfaceType,
                Width = width,
                Frozen = true,
                SkipSaving = true
            };
            item.Usage = Usage.Unknown;

            SceneryUtils.UpdateObjectShape(item);

            EnsureAllItemsCapacity(item.ID + 1);
            allItemsArray[item.ID] = item;
            allItemsCount++;

            objects.Add(searchID);
            return searchID;
        }

        /// <summary>
        /// A width of -1 is passed through unchanged. runtimeMarking makes the line frozen and
        /// unsaved, raises the minimum bounding box size from 0.25 to 5 and keeps it out of
        /// TaxiwayLines.
        /// </summary>
        internal int AddTaxiwayLine(List<PathNode<Coordinate>> points, string name, LineType paintLineType = LineType.SolidYellow, TaxiwayLightType lightType = TaxiwayLightType.None, Usage usage = Usage.Unknown, GraphEdgeDirection direction = GraphEdgeDirection.TwoWay, Category category = Category.F, float width = -1f, bool runtimeMarking = false)
        {
            float airportElevation = this.AirportElevation;
            double longitude, latitude;
            float radius;

            SceneryUtils.GetCenterOfCoordinates(points, airportElevation, out longitude, out latitude, out radius);

            int searchID = UniqueIDHelper.GetUniqueID();

            LineType lineType = paintLineType;
            // With more than two points, a trailing unpainted SimpleLine node at the first node's
            // location is removed from the caller's list after the centre was measured.
            if (points.Count > 0)
                if (points.Count > 2)
                {
                    var p = points[points.Count - 1];
                    if (p.Location == points[0].Location)
                        if (p.NodeType == NodeType.SimpleLine)
                            if (p.PaintLineType == LineType.None)
                                points.RemoveAt(points.Count - 1);
                }

            SceneryManagerTaxiwayLine item = new SceneryManagerTaxiwayLine()
            {
                ID = searchID,
                BezierPoints = new List<Vector3D>(),
                Coordinates = points,
                latitude = latitude,
                longitude = longitude,
                Name = name, //INFO: This is the name of the taxiway, can be useful for debugging
                Radius = radius,
                Altitude = airportElevation,
                ObjectType = SceneryObjectType.TaxiLine,
                PaintLineType = lineType,
                LightsType = lightType,
                Category = category,
                Width = width,
                Direction = direction,
                Frozen = runtimeMarking,
                SkipSaving = runtimeMarking,
                BoundingBoxMinSize = runtimeMarking ? 5f : 0.25f,
            };

            // Unknown usage is resolved from the paint. Solid yellow, hold-short, ILS-critical and
            // runway-hold lines, bordered or not, shorter than 2.75 (in GetLength's units) get
            // None and longer ones get Aircraft; other paint keeps Unknown.
            if (usage == Usage.Unknown)
            {
                if (usage != Usage.None)
                {
                    switch (lineType)
                    {
                        case LineType.SolidYellow:
                        case LineType.HoldShort:
                        case LineType.IlsCriticalCenterline:
                        case LineType.SolidYellowBordered:
                        case LineType.HoldShortBordered:
                        case LineType.IlsCriticalCenterlineBordered:
                        case LineType.RunwayHold:
                            if (item.GetLength() < 2.75)
                            {
                                item.Usage = Usage.None;
                            }
                            else
                            {
                                item.Usage = Usage.Aircraft;
                            }
                            break;
                        default:
                            item.Usage = usage;
                            break;
                    }
                }
            }
            else
            {
                item.Usage = usage;
            }
            // The shape is refreshed after Usage is set.
            SceneryUtils.UpdateObjectShape(item);

            EnsureAllItemsCapacity(item.ID + 1);
            allItemsArray[item.ID] = item;
            allItemsCount++;
            if (!runtimeMarking)
                TaxiwayLines.Add(searchID);

            objects.Add(searchID);
            return searchID;
        }

        /// <summary>
        /// Splits each piece wherever paint changes to another non-None type. The old piece ends
        /// with a copy of the changing node (without LightsType) and the new piece starts with the
        /// node itself. None nodes never change the tracked type, so for paints Y, Y, None, H, H
        /// the result is Y, Y, None, H' and then H, H. Empty input lists would fail on the
        /// last-node read.
        /// </summary>
        List<List<PathNode<Coordinate>>> SplitLinesByPaint(List<List<PathNode<Coordinate>>> pointsList, string name)
        {
            List<List<PathNode<Coordinate>>> newPointsList = new List<List<PathNode<Coordinate>>>();
            foreach (var _points in pointsList)
            {
                List<PathNode<Coordinate>> newPoints = new List<PathNode<Coordinate>>();
                newPointsList.Add(newPoints);
                var points = _points;
                LineType prevNodeLineType = LineType.None;
                var lastPoint = points[points.Count - 1];
                bool isShape = false;
                // A piece ending in CurveEnd or LineEnd is a closed shape. Its last node is made a
                // SimpleLine unless it is a CurveEnd, and a SimpleLine node at the first node's
                // location is appended. These changes are made to the input list itself.
                if (lastPoint.NodeType == NodeType.CurveEnd || lastPoint.NodeType == NodeType.LineEnd)
                {
                    isShape = true;
                }
                // An unpainted first node takes the second node's paint, so the first piece is not
                // typed None.
                if (points[0].PaintLineType == LineType.None)
                    if (points.Count > 1)
                        points[0].PaintLineType = points[1].PaintLineType;
                if (isShape)
                {
                    if (points[points.Count - 1].NodeType != NodeType.CurveEnd)
                        points[points.Count - 1].NodeType = NodeType.SimpleLine;
                    points.Add(new PathNode<Coordinate>() { NodeType = NodeType.SimpleLine, Location = points[0].Location, PaintLineType = points[points.Count - 1].PaintLineType });
                }
                for (int i = 0; i < points.Count; i++)
                {
                    PathNode<Coordinate> pathNode = points[i];
                    if (newPoints.Count == 0)
                    {
                        newPoints.Add(pathNode);
                        prevNodeLineType = pathNode.PaintLineType;
                    }
                    else
                    {
                        if (prevNodeLineType != pathNode.PaintLineType && pathNode.PaintLineType != LineType.None)
                        {
                            newPoints.Add(new PathNode<Coordinate>()
                            {
                                ControlPoint = pathNode.ControlPoint,
                                Location = pathNode.Location,
                                NodeType = pathNode.NodeType,
                                PaintLineType = pathNode.PaintLineType,
                            });
                            newPoints = new List<PathNode<Coordinate>>();
                            newPointsList.Add(newPoints);
                            newPoints.Add(pathNode);
                            prevNodeLineType = pathNode.PaintLineType;
                        }
                        else
                        {
                            newPoints.Add(pathNode);
                            if (pathNode.PaintLineType != LineType.None)
                                prevNodeLineType = pathNode.PaintLineType;
                        }
                    }
                }
            }
            return newPointsList;
        }

        /// <summary>
        /// Same splitting as SplitLinesByPaint, but keyed on LightsType and over a single list. The
        /// closing node copies both paint and lights from the last node, while the copy that ends a
        /// piece carries paint but no lights.
        /// </summary>
        List<List<PathNode<Coordinate>>> SplitLinesByLightsType(List<PathNode<Coordinate>> points, string name)
        {
            List<List<PathNode<Coordinate>>> newPointsList = new List<List<PathNode<Coordinate>>>();
            List<PathNode<Coordinate>> newPoints = new List<PathNode<Coordinate>>();
            newPointsList.Add(newPoints);
            TaxiwayLightType prevNoteLightsType = TaxiwayLightType.None;

            var lastPoint = points[points.Count - 1];
            bool isShape = false;
            if (lastPoint.NodeType == NodeType.CurveEnd || lastPoint.NodeType == NodeType.LineEnd)
            {
                isShape = true;
            }
            // An unlit first node takes the second node's lights type. The input list is changed
            // here and by the closing step below.
            if (points[0].LightsType == TaxiwayLightType.None)
                if (points.Count > 1)
                    points[0].LightsType = points[1].LightsType;
            if (isShape)
            {
                if (points[points.Count - 1].NodeType != NodeType.CurveEnd)
                    points[points.Count - 1].NodeType = NodeType.SimpleLine;
                points.Add(new PathNode<Coordinate>() { NodeType = NodeType.SimpleLine, Location = points[0].Location, PaintLineType = points[points.Count - 1].PaintLineType, LightsType = points[points.Count - 1].LightsType });
            }
            for (int i = 0; i < points.Count; i++)
            {
                PathNode<Coordinate> pathNode = points[i];
                if (newPoints.Count == 0)
                {
                    newPoints.Add(pathNode);
                    prevNoteLightsType = pathNode.LightsType;
                }
                else
                {
                    // A change to another non-None lights type starts a new piece; unlit nodes
                    // join the current piece without resetting the tracked type.
                    if (prevNoteLightsType != pathNode.LightsType && pathNode.LightsType != TaxiwayLightType.None)
                    {
                        newPoints.Add(new PathNode<Coordinate>()
                        {
                            ControlPoint = pathNode.ControlPoint,
                            Location = pathNode.Location,
                            NodeType = pathNode.NodeType,
                            PaintLineType = pathNode.PaintLineType,
                        });
                        newPoints = new List<PathNode<Coordinate>>();
                        newPointsList.Add(newPoints);
                        newPoints.Add(pathNode);
                        prevNoteLightsType = pathNode.LightsType;
                    }
                    else
                    {
                        newPoints.Add(pathNode);
                        if (pathNode.LightsType != TaxiwayLightType.None)
                            prevNoteLightsType = pathNode.LightsType;
                    }
                }
            }

            return newPointsList;
        }

        /// <summary>
        /// Represents the runway as a two-node path from the low end to the high end, the last node
        /// marked OpenLineEnd, and registers it in Runways.
        /// </summary>
        internal int AddRunway(RunwayDefinition runway)
        {
            List<PathNode<Coordinate>> coords = new List<PathNode<Coordinate>>();
            coords.Add(new PathNode<Coordinate>() { Location = runway.LowEnd.Location, NodeType = NodeType.SimpleLine });
            coords.Add(new PathNode<Coordinate>() { Location = runway.HighEnd.Location, NodeType = NodeType.OpenLineEnd });

            float airportElevation = this.AirportElevation;
            double longitude, latitude;
            float radius;
            SceneryUtils.GetCenterOfCoordinates(coords, airportElevation, out longitude, out latitude, out radius);

            int searchID = UniqueIDHelper.GetUniqueID();

            SceneryManagerRunway item = new SceneryManagerRunway()
            {
                ID = searchID,
                BezierPoints = new List<Vector3D>(),
                Coordinates = coords,
                latitude = latitude,
                longitude = longitude,
                Name = runway.ToString(),
                Altitude = airportElevation,
                ObjectType = SceneryObjectType.Runway,
                Runway = runway,
            };
            SceneryUtils.UpdateObjectShape(item);

            Runways.Add(searchID);

            EnsureAllItemsCapacity(item.ID + 1);
            allItemsArray[item.ID] = item;
            allItemsCount++;

            objects.Add(searchID);
            return searchID;
        }

        /// <summary>
        /// Draws the pavement first, then the edge stripes and painted markings, then the runway
        /// number placeholders.
        /// </summary>
        void CreateRunwayMarkings(RunwayDefinition runway)
        {
            DrawRunway(runway);
            if (runway.Surface == SurfaceType.Concrete || runway.Surface == SurfaceType.Asphalt)
            {
                // Paved runways with precision markings at either end, or with any shoulder, get
                // two Thick edge stripes along the full length from the high end. The stripe is
                // 0.9 wide from a runway width of 30.5 and 0.45 below it; for example, width 45
                // gives an offset of (45 - 0.9) / 2 = 22.05 on each side.
                if (runway.LowEnd.Markings == RunwayMarkingType.PrecisionNonInstrument || runway.LowEnd.Markings == RunwayMarkingType.Precision || runway.HighEnd.Markings == RunwayMarkingType.PrecisionNonInstrument || runway.HighEnd.Markings == RunwayMarkingType.Precision
                    || runway.ShoulderSurface != ShoulderSurfaceType.None
                    )
                {
                    var _stripeWidth = runway.Width >= 30.5f ? .9f : .45f;
                    var offset = (runway.Width - _stripeWidth) / 2f;
                    AddRunwayStripe(runway, runway.HighEnd, 0f, offset, runway.Length, _stripeWidth, LineType.Thick, 0);
                    AddRunwayStripe(runway, runway.HighEnd, 0f, -offset, runway.Length, _stripeWidth, LineType.Thick, 0);
                }
            }
            AddRunwayThresholdMarkings(runway);
            AddRunwayCenterLineMarkings(runway);
            AddRunwayAimingPointMarkings(runway);
            AddRunwayTouchdownZoneMarkings(runway);
            // Number placeholders are drawn only for asphalt or concrete runways at least 15 wide.
            if (runway.Width >= 15)
                if (runway.Surface == SurfaceType.Asphalt || runway.Surface == SurfaceType.Concrete)
                    DrawRunwayNumberPlaceholders(runway);
        }


        /// <summary>
        /// Extends the runway by its overruns. The high-end point moves against the high end's
        /// heading by HighEnd.Overrun, and the low-end point moves along that heading by
        /// LowEnd.Overrun; the two results form a two-node path.
        /// </summary>
        void DrawRunway(RunwayDefinition runway)
        {
            // Create runway pavement
            Vector3D highEnd = new Vector3D();
            Geodesy.LatLonToNormal(MathHelperD.ToRadians(runway.HighEnd.Location.Latitude), MathHelperD.ToRadians(runway.HighEnd.Location.Longitude), out highEnd);
            Vector3D lowEnd = new Vector3D();
            Geodesy.LatLonToNormal(MathHelperD.ToRadians(runway.LowEnd.Location.Latitude), MathHelperD.ToRadians(runway.LowEnd.Location.Longitude), out lowEnd);

            var heading = MathHelperD.ToRadians(runway.HighEnd.Heading);

            Vector3D P2 = new Vector3D();
            // Geodesy works on unit normal vectors and radians, so the ends are converted and the
            // results turned back into degrees.
            Geodesy.Destination(Ellipsoid.Default, highEnd, runway.HighEnd.Overrun, heading + MathHelperD.PI, out P2);
            double lat1, lon1;
            Geodesy.NormalToLatLon(ref P2, out lat1, out lon1);
            Geodesy.Destination(Ellipsoid.Default, lowEnd, runway.LowEnd.Overrun, heading, out P2);
            double lat4, lon4;
            Geodesy.NormalToLatLon(ref P2, out lat4, out lon4);

            var pathNodeList = new List<PathNode<Coordinate>>();
            pathNodeList.Add(new PathNode<Coordinate>() { Location = new Coordinate(MathHelperD.ToDegrees(lat1), MathHelperD.ToDegrees(lon1)) });
            pathNodeList.Add(new PathNode<Coordinate>() { Location = new Coordinate(MathHelperD.ToDegrees(lat4), MathHelperD.ToDegrees(lon4)) });

            var id = 0;
            // With a shoulder, a layer 1.5 times the runway width is added first with the Outline
            // line type and the shoulder's surface (Concrete, else Asphalt); for example, width 30
            // gives 45. Both this layer and the runway-width layer are recorded in
            // airportFeatures.
            if (runway.ShoulderSurface != ShoulderSurfaceType.None)
            {
                var surfaceType = runway.ShoulderSurface == ShoulderSurfaceType.Concrete ? SurfaceType.Concrete : SurfaceType.Asphalt;
                id = AddRunwayPavement(pathNodeList, string.Format("Runway {0}", runway.ToString()), LineType.Outline, surfaceType, runway.Width * 1.5f);
                airportFeatures.Add(id);
            }
            id = AddRunwayPavement(pathNodeList, string.Format("Runway Shoulder {0}", runway.ToString()), LineType.Shoulder, runway.Surface, runway.Width);
            airportFeatures.Add(id);
        }
    }
}
