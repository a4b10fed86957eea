/*
 * Validates an airport scenery package and returns a list of findings, each an error code with
 * affected object IDs and extra text. Check runs a fixed series of private checks that append to
 * one shared list: boundary containment, models on runways, overlapping models, model count,
 * polygon areas and taxiway line names. The checks fill only the code, IDs and detail text. Check
 * then copies severity and the standard message from the static Errors table. Geometry comes from
 * CheckDistanceFromPath and CheckPointDistanceFromPath, which combine a point-in-polygon test with
 * distances to polygon edges.
 */
using Alvatec.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public static class SceneryCheck
    {
        /// <summary>
        /// Lookup table that maps each error code to its message and severity, filled once by the
        /// static constructor. Every code that a check emits must have an entry here, because Check
        /// dereferences the match without testing it for null.
        /// </summary>
        static SceneryCheckMessage[] Errors;
        static SceneryCheck()
        {
            Errors = new SceneryCheckMessage[]
            {
                new SceneryCheckMessage(){ Message = "No boundary found in airport (No item boundary check has been performed)", Severity = SceneryCheckSeverity.Error, Code = SceneryCheckErrorCodes.NoBoundaryFound},
                new SceneryCheckMessage(){ Message = "Item outside airport boundary. Scenery objects cannot be more than 10m outside the airport boundary", Severity = SceneryCheckSeverity.Error, Code = SceneryCheckErrorCodes.ItemOutsideOfBoundary},
                new SceneryCheckMessage(){ Message = "Object on runway", Severity = SceneryCheckSeverity.Error, Code = SceneryCheckErrorCodes.ObjectOnRunway},
                new SceneryCheckMessage(){ Message = "Objects Overlaping", Severity = SceneryCheckSeverity.Error, Code = SceneryCheckErrorCodes.ObjectsOverlaping},
                new SceneryCheckMessage(){ Message = "Objects In Close Proximity", Severity = SceneryCheckSeverity.Warning, Code = SceneryCheckErrorCodes.ObjectProximity},
                new SceneryCheckMessage(){ Message = "Too many objects in scenery", Severity = SceneryCheckSeverity.Error, Code = SceneryCheckErrorCodes.ObjectCount},
                new SceneryCheckMessage(){ Message = "Lots of objects in scenery. Getting near limit.", Severity = SceneryCheckSeverity.Warning, Code = SceneryCheckErrorCodes.ObjectCountWarning},
                new SceneryCheckMessage(){ Message = "Building area is too large.", Severity = SceneryCheckSeverity.Error, Code = SceneryCheckErrorCodes.BuildingAreaOutOfBounds},
                new SceneryCheckMessage(){ Message = "Taxiway area is too large.", Severity = SceneryCheckSeverity.Error, Code = SceneryCheckErrorCodes.TaxiwayAreaOutOfBounds},
                new SceneryCheckMessage(){ Message = "Incorrect Taxiway Name.", Severity = SceneryCheckSeverity.Warning, Code = SceneryCheckErrorCodes.TaxiwayNameIncorrect},
            };
        }

        /// <summary>
        /// Runs every check against the same list, so results come out grouped in call order. An
        /// empty package gives an empty array unless the boundary or count checks fire.
        /// </summary>
        public static SceneryCheckItem[] Check(AirportPackageDataModel datamodel)
        {
            List<SceneryCheckItem> errors = new List<SceneryCheckItem>();

            // When no boundary exists, this adds NoBoundaryFound and skips every per-object
            // containment test.
            CheckBoundary(errors, datamodel);
            CheckObjectsOnRunways(errors, datamodel);
            CheckObjectOverlap(errors, datamodel);
            CheckObjectCountAndDensity(errors, datamodel);
            CheckBuildings(errors, datamodel);
            CheckPolygonAreas(errors, datamodel);
            CheckTaxiways(errors, datamodel);

            // Severity and Message are looked up by code after all checks finish, so a check only
            // needs to set ErrorCode, IDs and AdditionalInfo.
            foreach (var error in errors)
            {
                var matched = Errors.Where(x => x.Code == error.ErrorCode).FirstOrDefault();

                error.Severity = matched.Severity;
                error.Message = matched.Message;
            }

            return errors.ToArray();
        }

        /// <summary>
        /// Flags aircraft taxi lines whose paint type is one of the five listed centreline or strip
        /// styles and whose name is longer than four characters or not made of uppercase letters
        /// and digits.
        /// </summary>
        private static void CheckTaxiways(List<SceneryCheckItem> items, AirportPackageDataModel datamodel)
        {
            foreach (int id in datamodel.Objects)
            {
                var info = datamodel.GetObjectInfo(id);

                if (info.ObjectType == SceneryObjectType.TaxiLine)
                {
                    var item = info as SceneryManagerTaxiwayLine;

                    if (item.Usage == Usage.Aircraft)
                    {
                        // Only these paint types are name-checked. Other aircraft line types and
                        // non-aircraft lines pass whatever their name is.
                        if (item.PaintLineType == LineType.APRON_SRTIP || item.PaintLineType == LineType.TAXIWAY_STRIP ||
                            item.PaintLineType == LineType.TAXI_LNE || item.PaintLineType == LineType.RED1 ||
                            item.PaintLineType == LineType.YELLOW1)
                        {
                            // For example, "A12" passes, while "Alpha" fails on both length and
                            // case. An empty name passes, because IsAllUpper returns true when
                            // there are no characters.
                            if (info.Name.Length > 4 || !IsAllUpper(info.Name))
                            {
                                // "APRON" is exempt even though its five characters exceed the
                                // four-character limit.
                                if (!(info.Name == "APRON"))
                                {
                                    items.Add(new SceneryCheckItem()
                                    {
                                        ErrorCode = SceneryCheckErrorCodes.TaxiwayNameIncorrect,
                                        IDs = new int[] { info.ID },
                                        AdditionalInfo = string.Format("Name {0}. Max length: {1} chars, all caps only.",
                                            info.Name, 4)
                                    });
                                }
                                
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when every character is a digit or an uppercase letter. Punctuation fails,
        /// so "B-2" is rejected because of the hyphen.
        /// </summary>
        private static bool IsAllUpper(string input)
        {
            for (int i = 0; i < input.Length; i++)
            {
                // Uses char.IsNumber rather than char.IsDigit, so numeric characters beyond 0-9
                // also count as allowed.
                if (!char.IsNumber(input[i]) && !char.IsUpper(input[i])) return false;
            }

            return true;
        }

        private static void CheckPolygonAreas(List<SceneryCheckItem> items, AirportPackageDataModel datamodel)
        {
            // Area limits in square metres, matching the units that CalculatePolygonArea returns.
            int maxAreaBuilding = 398000;

            // 2000 × 2500 × 2 = 10,000,000 square metres. The double product is cast to int after
            // it is computed.
            int maxAreaPavement = (int)((double)2000.0 * 2500.0 * 2.0);

            for (int i = 0; i < datamodel.Objects.Count; i++)
            {
                var simpleitem = datamodel.GetObjectInfo(datamodel.Objects[i]);
                // Only path-based items have a polygon. Other objects are skipped.
                if (simpleitem is PathBasedSceneryItem)
                {
                    var item = simpleitem as PathBasedSceneryItem;

                    // Buildings and pavements are measured the same way. Pavement findings use the
                    // taxiway error code and message.
                    double area = CalculatePolygonArea(item.Coordinates);
                    if (item.ObjectType == SceneryObjectType.Building)
                    {
                        if (area > maxAreaBuilding)
                        {
                            items.Add(new SceneryCheckItem()
                            {
                                ErrorCode = SceneryCheckErrorCodes.BuildingAreaOutOfBounds,
                                IDs = new int[] { item.ID },
                                AdditionalInfo = string.Format("Building ({0} {1}) area of {2:N} square meters is too large. Max is {3:N} square meters", item.Name, item.ID, area, maxAreaBuilding)
                            });
                        }
                    }
                    else if (item.ObjectType == SceneryObjectType.Pavement)
                    {
                        if (area > maxAreaPavement)
                        {
                            items.Add(new SceneryCheckItem()
                            {
                                ErrorCode = SceneryCheckErrorCodes.TaxiwayAreaOutOfBounds,
                                IDs = new int[] { item.ID },
                                AdditionalInfo = string.Format("Taxiway ({0} {1}) area of {2:N} square meters is too large. Max is {3:N} square meters", item.Name, item.ID, area, maxAreaPavement)
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes the area enclosed by a lat/lon ring on a sphere. Each vertex is re-expressed as
        /// an angular distance and an azimuth about the point at 0° latitude, 0° longitude. A line
        /// integral of (1 − cos distance) over the azimuth steps is summed, and the resulting
        /// fraction of the sphere is scaled by Earth's surface area.
        /// </summary>
        private static double CalculatePolygonArea(List<PathNode<Coordinate>> coordinates)
        {
            List<double> latArray = new List<double>();
            List<double> lonArray = new List<double>();

            // Splits the path nodes into parallel latitude and longitude lists in degrees.
            for (int i = 0;i < coordinates.Count; i++)
            {
                latArray.Add(coordinates[i].Location.Latitude);
                lonArray.Add(coordinates[i].Location.Longitude);
            }

            double P2 = 0;
            double P1Lat = 0;
            double P1Lon = 0;
            double FirstLat = 0;
            double FirstLon = 0;

            for (int i = 0; i < latArray.Count; i++)
            {
                // Haversine angular distance, in radians, from the point (0°, 0°) to this vertex.
                // With a = sin²(lat/2) + cos(lat)·sin²(lon/2), it is 2·atan2(√a, √(1−a)).
                double Lat_D = 2 * Math.Atan2(
                    Math.Sqrt(
                        Math.Pow(Math.Sin(latArray[i] * Math.PI / 180 / 2), 2) + Math.Cos(latArray[i] * Math.PI / 180) *
                        Math.Pow(Math.Sin(lonArray[i] * Math.PI / 180 / 2), 2)), Math.Sqrt(1 - Math.Pow(Math.Sin(latArray[i] * Math.PI / 180 / 2), 2) -
                                                                                        Math.Cos(latArray[i] * Math.PI / 180) * Math.Pow(Math.Sin(lonArray[i] * Math.PI / 180 / 2), 2)));
                double Lat_A = 0;
                // At the poles the azimuth is fixed at 0 for the north pole and π for the south
                // pole instead of being taken from atan2.
                if (latArray[i] >= 90)
                {
                    Lat_A = 0;
                }
                else if (latArray[i] <= -90)
                {
                    Lat_A = Math.PI;
                }
                else
                {
                    // Bearing of the vertex as seen from (0°, 0°), reduced by % 2π. C# % keeps the
                    // sign, so the result can stay negative.
                    Lat_A = Math.Atan2(Math.Cos(latArray[i] * Math.PI / 180) * Math.Sin(lonArray[i] * Math.PI / 180), Math.Sin(latArray[i] * Math.PI / 180)) %
                            (2 * Math.PI);

                }

                // The first vertex is stored so the ring can be closed back to it after the loop.
                if (i == 0)
                {
                    FirstLat = Lat_D;
                    FirstLon = Lat_A;
                }

                if (i > 0 && i < latArray.Count)
                {
                    // Adds (1 − cos of the mid distance) × the azimuth step. The step is wrapped
                    // into [−π, π]. For example, a step of 1.5π gives 1.5 − 2·ceil(0.25) = −0.5,
                    // which becomes −0.5π.
                    P2 = P2 + (1 - Math.Cos(P1Lat + ((Lat_D - P1Lat) / 2))) * Math.PI *
                         (Math.Abs(Lat_A - P1Lon) / Math.PI - 2 * Math.Ceiling((Math.Abs(Lat_A - P1Lon) / Math.PI - 1) / 2)) *
                         Math.Sign(Lat_A - P1Lon);
                }

                P1Lat = Lat_D;
                P1Lon = Lat_A;
            }

            // Closing term from the last vertex back to the first. It uses the raw azimuth
            // difference.
            P2 = P2 + (1 - Math.Cos(P1Lat + ((FirstLat - P1Lat) / 2))) * (FirstLon - P1Lon);

            // Fraction of the whole sphere, since the full sphere integrates to 4π.
            double f = Math.Abs(P2) / 4 / Math.PI;
            // 5.10072e14 m² is Earth's surface area. Taking min(f, 1 − f) picks the smaller of the
            // two regions the ring separates, so the result does not depend on winding direction.
            double SA = 5.10072e14 * (Math.Min(f, 1 - f));

            return SA;

        }

        private static void CheckBuildings(List<SceneryCheckItem> items, AirportPackageDataModel datamodel)
        {
        }

        /// <summary>
        /// Counts entries in datamodel.Models. Above 10,000 it adds a warning, and above 15,000 an
        /// error instead. For example, 12,000 gives a warning and exactly 15,000 is still only a
        /// warning. Both report the 15,000 maximum.
        /// </summary>
        private static void CheckObjectCountAndDensity(List<SceneryCheckItem> items, AirportPackageDataModel datamodel)
        {
            int countMax = 15000;
            int countMaxWarning = 10000;
            if (datamodel.Models.Length > countMaxWarning)
            {
                if (datamodel.Models.Length > countMax)
                {
                    items.Add(
                        new SceneryCheckItem()
                        {
                            ErrorCode = SceneryCheckErrorCodes.ObjectCount,
                            AdditionalInfo = string.Format("{0} objects in scenery. Max is {1}", datamodel.Models.Length, countMax)
                        }
                        );
                }
                else
                {
                    items.Add(
                        new SceneryCheckItem()
                        {
                            ErrorCode = SceneryCheckErrorCodes.ObjectCountWarning,
                            AdditionalInfo = string.Format("{0} objects in scenery. Max is {1}", datamodel.Models.Length, countMax)
                        }
                        );
                }
            }
        }

        /// <summary>
        /// Compares every non-jetbridge model against every other by anchor position. A pair closer
        /// than 0.1 at near-equal altitude is reported as overlapping, and one closer than 0.3 as
        /// close proximity.
        /// </summary>
        private static void CheckObjectOverlap(List<SceneryCheckItem> items, AirportPackageDataModel datamodel)
        {
            List<Coordinate> coordinates = new List<Coordinate>();
            List<int> idNumbers = new List<int>();

            foreach (var model in datamodel.Models)
            {
                if (model != null)
                {
                    // Jetbridge models are left out of the comparison. The test lowercases the
                    // name first, so it ignores case.
                    if (!model.ModelRefName.ToLower().Contains("jetbridge"))
                    {
                        coordinates.Add(new Coordinate(model.longitude, model.latitude));
                        idNumbers.Add(model.ID);
                    }
                }
            }

            // The i/j loops visit each unordered pair twice, so every close pair produces two
            // findings with the IDs in opposite order. The cost grows with the square of the model
            // count, for example about 10^8 distance calls at 10,000 models.
            for (int i = 0;i < coordinates.Count ;i++ )
            {
                var coordinate = coordinates[i];

                for (int j = 0;j < coordinates.Count; j++)
                {
                    var otherCoordinate = coordinates[j];

                    // idNumbers stays index-aligned with coordinates, which lets i and j map back
                    // to object IDs.
                    if (j != i)
                    {
                        double distance = Geodesy.Distance(Ellipsoid.Default, MathHelperD.ToRadians(coordinate.Longitude), MathHelperD.ToRadians(coordinate.Latitude), MathHelperD.ToRadians(otherCoordinate.Longitude), MathHelperD.ToRadians(otherCoordinate.Latitude));

                        // Geodesy.Distance takes radians in longitude, latitude order. The
                        // messages print its result as metres.
                        if (distance < 0.1)
                        {
                            var thisObject = datamodel.GetObjectInfo(idNumbers[i]);
                            var otherObject = datamodel.GetObjectInfo(idNumbers[j]);

                            // Objects stacked vertically by 0.1 or more are not reported, even
                            // when their horizontal positions coincide.
                            if (Math.Abs(thisObject.Altitude - otherObject.Altitude) < 0.1)
                            {
                                items.Add(
                                    new SceneryCheckItem()
                                    {
                                        IDs = new int[] {thisObject.ID,otherObject.ID},
                                        ErrorCode = SceneryCheckErrorCodes.ObjectsOverlaping,
                                        AdditionalInfo = string.Format("{0} ({1}) and {2} ({3}) are {4:0.000}m apart", otherObject.Name, otherObject.ID, thisObject.Name, thisObject.ID,distance)
                                    }
                                    );
                            }
                            
                        }
                        else if (distance < 0.3)
                        {
                            // Same lookup and altitude test as the overlap branch. It reaches here
                            // only for distances from 0.1 up to, but not including, 0.3.
                            var thisObject = datamodel.GetObjectInfo(idNumbers[i]);
                            var otherObject = datamodel.GetObjectInfo(idNumbers[j]);
                            if (Math.Abs(thisObject.Altitude - otherObject.Altitude) < 0.1)
                            {
                                items.Add(
                               new SceneryCheckItem()
                               {
                                   IDs = new int[] { thisObject.ID, otherObject.ID },
                                   ErrorCode = SceneryCheckErrorCodes.ObjectProximity,
                                   AdditionalInfo = string.Format("{0} ({1}) and {2} ({3}) are {4:0.000}m apart", otherObject.Name, otherObject.ID, thisObject.Name, thisObject.ID, distance)
                               }
                               );
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a four-corner polygon for each runway from its ends and half its width. Any Model
        /// object whose anchor point falls inside that polygon is reported as on the runway.
        /// </summary>
        private static void CheckObjectsOnRunways(List<SceneryCheckItem> items, AirportPackageDataModel datamodel)
        {
            for (int i = 0; i < datamodel.Runways.Count; i++)
            {
                // Each ID in datamodel.Runways must resolve to a SceneryManagerRunway in order to
                // reach its RunwayDefinition.
                RunwayDefinition runway = (datamodel.GetObjectInfo(datamodel.Runways[i]) as SceneryManagerRunway).Runway;

                // Holds one centre point per runway end, so RunwayEnds is expected to have at most
                // two entries.
                Coordinate[] runwayPosition = new Coordinate[2];

                for (int y = 0; y < runway.RunwayEnds.Length; y++)
                {
                    var thisEnd = runway.RunwayEnds[y];
                    var start = thisEnd.Location;

                    // A rhumb move of zero distance from the end's location, used to obtain the
                    // end point as a new Coordinate.
                    Datum.Wgs84.RhumbDestination(ref start, thisEnd.Heading, 0, out runwayPosition[y]);
                }


                // Each edge point is offset half the runway width from the centre.
                float width = runway.Width * 0.5f;
                List<PathNode<Coordinate>> coordinates = new List<PathNode<Coordinate>>();
                for (int y = 0; y < runway.RunwayEnds.Length; y++)
                {
                    var thisEnd = runway.RunwayEnds[y];
                    var thisCoordinate = runwayPosition[y];

                    // The perpendicular headings on each side. C# % keeps the sign, so a heading
                    // of 45 gives −45 here.
                    float hdgNorm = (thisEnd.Heading - 90.0f) % 360;
                    float hdgOpp = (thisEnd.Heading + 90.0f) % 360;

                    Coordinate originLeft = new Coordinate();
                    Coordinate originRight = new Coordinate();

                    // Points are added as left then right for each end. When the two end headings
                    // are reciprocal, the second end's left lies on the first end's right side, so
                    // the four points go around the rectangle in order rather than crossing.
                    Datum.Wgs84.RhumbDestination(ref thisCoordinate, hdgOpp, width, out originLeft);

                    Datum.Wgs84.RhumbDestination(ref thisCoordinate, hdgNorm, width, out originRight);

                    // The corners are wrapped in PathNode so the list can be passed to the same
                    // path helper that the boundary check uses.
                    coordinates.Add(
                         new PathNode<Coordinate>() { Location = originLeft });

                    coordinates.Add(
                            new PathNode<Coordinate>() { Location = originRight });
                }

                // Every object is tested against this runway, so one model can be reported once
                // per runway it lies on.
                for (int j = 0; j < datamodel.Objects.Count; j++)
                {
                    var item = datamodel.GetObjectInfo(datamodel.Objects[j]);

                    if (item.ObjectType == SceneryObjectType.Model)
                    {
                        double min;
                        double max;

                        CheckDistanceFromPath(coordinates, item, out min, out max);

                        // A min of exactly 0 comes from the point-in-polygon branch, which means
                        // the model's anchor lies inside the runway rectangle.
                        if (min == 0)
                        {
                            items.Add(new SceneryCheckItem()
                            {
                                IDs = new int[] { item.ID },
                                ErrorCode = SceneryCheckErrorCodes.ObjectOnRunway,
                                AdditionalInfo = string.Format("{0} ({1})", item.Name, item.ID)
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires each saved, non-boundary object to lie within 10 of the airport boundary
        /// polygon. Path items are judged by their vertices and other objects by their anchor
        /// point.
        /// </summary>
        private static void CheckBoundary(List<SceneryCheckItem> errors, AirportPackageDataModel datamodel)
        {
            // A boundary ID of −1 means the package has no boundary. In that case the containment
            // test is skipped entirely.
            if (datamodel.Boundary == -1)
            {
                errors.Add(new SceneryCheckItem()
                {
                    ErrorCode = SceneryCheckErrorCodes.NoBoundaryFound
                });
                return;
            }

            // The boundary must be a path-based item, because its Coordinates form the reference
            // polygon.
            var boundaryItem = datamodel.GetObjectInfo(datamodel.Boundary) as PathBasedSceneryItem;

            for (int i = 0; i < datamodel.Objects.Count; i++)
            {
                var objectId = datamodel.Objects[i];

                var objectToCheck = datamodel.GetObjectInfo(objectId);

                // Items marked SkipSaving, and the boundary itself, are not tested.
                if (!objectToCheck.SkipSaving &&
                    objectToCheck.ObjectType != SceneryObjectType.AirportBoundary)
                {
                    double min;
                    double max;

                    CheckDistanceFromPath(boundaryItem.Coordinates, objectToCheck, out min, out max);

                    // Both branches use the same 10 threshold, which the message text gives as 10
                    // m. Only the detail text differs.
                    if (objectToCheck is PathBasedSceneryItem)
                    {
                        if (min > 10)
                        {
                            errors.Add(
                                new SceneryCheckItem()
                                {
                                    IDs = new int[] { objectToCheck.ID },
                                    ErrorCode = SceneryCheckErrorCodes.ItemOutsideOfBoundary,
                                    AdditionalInfo = string.Format("{0} has points going out of bounds", objectToCheck.Name)
                                }
                                );
                        }
                    }
                    else
                    {
                        if (min > 10)
                        {
                            errors.Add(
                            new SceneryCheckItem()
                            {
                                IDs = new int[] { objectToCheck.ID },
                                ErrorCode = SceneryCheckErrorCodes.ItemOutsideOfBoundary,
                                AdditionalInfo = string.Format("{0}", objectToCheck.Name)
                            }
                            );
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for min when the object lies inside the reference polygon. For path items it
        /// instead scans each vertex, keeping the smallest and largest distances.
        /// </summary>
        private static void CheckDistanceFromPath(List<PathNode<Coordinate>> referenceCoordinates, SceneryManagerItemBase objectToCheck, out double min, out double max)
        {
            min = double.MaxValue;
            max = 0;
            CheckPointDistanceFromPath(referenceCoordinates, new Coordinate(objectToCheck.longitude, objectToCheck.latitude), out min, out max);
            // A non-path object whose anchor is inside the polygon returns early with min and max
            // at 0.
            if (min == 0 && !(objectToCheck is PathBasedSceneryItem))
            {
                return;
            }

            // For path items the anchor result is discarded and recomputed from the vertices. One
            // vertex inside the polygon is enough to make min 0.
            if (objectToCheck is PathBasedSceneryItem)
            {
                min = double.MaxValue;
                max = 0;

                var normalItem = objectToCheck as PathBasedSceneryItem;

                // Vertices are tested in path order.
                for (int i = 0; i < normalItem.Coordinates.Count; i++)
                {
                    double oMin, oMax;

                    CheckPointDistanceFromPath(referenceCoordinates, normalItem.Coordinates[i].Location, out oMin, out oMax);

                    // The scan stops at the first vertex farther than 10 and sets min to that
                    // distance. This lets callers that test min > 10 detect any stray vertex, even
                    // if earlier vertices were closer.
                    if (oMin > 10)
                    {
                        min = oMin;
                        break;
                    }

                    min = Math.Min(min, oMin);
                    max = Math.Max(max, oMax);
                }
            }
        }

        /// <summary>
        /// Tests whether a point is inside the polygon given by the reference nodes, returning 0
        /// for both outputs if so. Otherwise it returns the smallest and largest distances from the
        /// point to successive edges.
        /// </summary>
        private static void CheckPointDistanceFromPath(List<PathNode<Coordinate>> referenceCoordinates, Coordinate location, out double minDistance,out double maxDistance)
        {
            // The polygon is flattened into an interleaved array of latitude then longitude, one
            // pair per node.
            double[] dataarray = new double[referenceCoordinates.Count * 2];

            int index = 0;
            for (int j = 0;j < referenceCoordinates.Count; j++)
            {
                dataarray[index] = referenceCoordinates[j].Location.Latitude;
                dataarray[index + 1] = referenceCoordinates[j].Location.Longitude;

                index = index + 2;
            }

            // Arguments are passed in this longitude, latitude order to the polygon test.
            if (MathHelperD.PointInCoordinatesPolygon(dataarray, location.Longitude, location.Latitude))
            {
                minDistance = 0;
                maxDistance = 0;
                return;
            }

            // Reached only when the point is outside. With fewer than two nodes, no segment is
            // measured and min stays at double.MaxValue.
            minDistance = double.MaxValue;
            maxDistance = 0;

            int e = 1;
            int s = 0;
            int f = 1;

            if (e == 0)
            {
                s = referenceCoordinates.Count - 1;
                f = 0;
            }

            // Walks the consecutive node pairs 0–1, 1–2, up to (n−2)–(n−1). A ring of four corners
            // therefore measures three edges.
            while (f < referenceCoordinates.Count)
            {
                var p1 = referenceCoordinates[s];
                var p2 = referenceCoordinates[f];

                // Converts both segment ends and the point to world-space vectors at altitude 0.
                // The second output vector is not used.
                Geodesy.LatLonToWorld(Ellipsoid.Default, p1.Location.LatitudeRad, p1.Location.LongitudeRad, 0.0, out Vector3D p1w, out Vector3D itemDirVector);
                Geodesy.LatLonToWorld(Ellipsoid.Default, p2.Location.LatitudeRad, p2.Location.LongitudeRad, 0.0, out Vector3D p2w, out itemDirVector);
                Geodesy.LatLonToWorld(Ellipsoid.Default, location.LatitudeRad, location.LongitudeRad, 0.0, out Vector3D pw, out itemDirVector);

                // The distance is computed between these world-space vectors by
                // MathUtils.DistanceFromLine.
                double distance = MathUtils.DistanceFromLine(ref p1w, ref p2w, ref pw);

                minDistance = Math.Min(distance, minDistance);
                maxDistance = Math.Max(distance, maxDistance);

                // Moves the segment forward by one: s takes the old f, then f is incremented.
                s = f++;
            }
        }
    }
}
