/*
 * Builds the airport scenery model from outside data and takes it apart again. LoadAPTFile reads
 * the first airport from an apt database file and adds its start locations, lights, beacon,
 * properties, runways, viewpoint, boundary, pavements and taxi lines. AddKMLFromFile turns KML
 * placemarks into GeoJSON line features, and LoadOsm converts an OSM file; both pass the result to
 * LoadFeatureCollection. That method sends each feature to the Add methods and
 * CreateObjectFromBank according to its geometry and object type. Destroy and DeleteObject remove
 * objects and keep the packed model arrays dense, and the lineCount field carries state from
 * LoadAPTFile into LoadFeatureCollection.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Tools.AirportParser;
using GeoJSON.Net;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportPackageDataModel
    {
        /// <summary>
        /// Loads an APT database file - full spec for version 8 and below https://developer.x-plane.com/article/airport-data-apt-dat-file-format-specification/
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        internal bool LoadAPTFile(string file)
        {
            // Resets the MultiLineString counter used by LoadFeatureCollection, so the count
            // restarts with every apt load.
            lineCount = 0;

            XPlaneDatabaseParser apd = new XPlaneDatabaseParser();
            apd.LoadAirport(file);

            // Only the first airport the parser returns is used. If the file gives no airport, the
            // method returns false before any scenery object is added.
            var parserAirport = apd.GetAirports().FirstOrDefault();

            if (parserAirport == null)
                return false;

            // Stored in meters as AirportElevation, which is also the base for the viewpoint
            // height and for the Elevation in AirportProperties below.
            AirportElevation = (float)FlightSimUtils.ConvertFeetToMeters(parserAirport.ElevationInFeet);

            foreach (var startLocation in parserAirport.StartLocations)
            {
                // Start locations from an apt file get an empty terminal string and null stops,
                // since the parser supplies neither.
                AddStartLocation(
                    startLocation.Location.Latitude, startLocation.Location.Longitude, startLocation.Name, string.Empty, startLocation.OperationType, startLocation.Orientation,
                    startLocation.Size, startLocation.StartType, startLocation.EquipmentTypes, null);
            }

            if (parserAirport.LightingObjects != null)
            {
                foreach (LightingObject lightingObject in parserAirport.LightingObjects)
                {
                    // Sequence bars are skipped, and every other lighting type becomes a landing
                    // guidance light.
                    if (lightingObject.LightingObjectType != LightingObjectType.SequenceBar)
                    {
                        AddLandingGuidanceLight(lightingObject.Location.Latitude, lightingObject.Location.Longitude, lightingObject.LightingObjectType, lightingObject.GlideSlope, lightingObject.Orientation, lightingObject.RunwayIdentifier);
                    }
                }
            }

            if (parserAirport.Beacon != null)
            {
                var beacon = parserAirport.Beacon;
                AddBeacon(beacon.Location.Latitude, beacon.Location.Longitude, beacon.Type, beacon.Name);
            }

            // With an Airport attached, its definition supplies ICAO, name, class, location and
            // frequencies, while city, country, IATA, FAA code and state still come from the
            // parsed file. Without one, every value comes from the parser. In both cases
            // SpokenName copies Name.
            if (Airport != null)
            {
                var airportDefinition = Airport.Definition;

                AirportProperties = new AirportProperties()
                {
                    Elevation = (float)AirportElevation,
                    ICAO = airportDefinition.ICAO,
                    Name = airportDefinition.Name,
                    SpokenName = airportDefinition.Name,
                    AirportClass = airportDefinition.AirportClass,
                    Latitude = airportDefinition.Location.Latitude,
                    Longitude = airportDefinition.Location.Longitude,
                    Frequencies = airportDefinition.Frequencies.ToArray(),
                    City = parserAirport.City,
                    Country = parserAirport.Country,
                    IATACode = parserAirport.IATACode,
                    FAACode = parserAirport.FAACode,
                    State = parserAirport.State,
                };
            }
            else
            {
                AirportProperties = new AirportProperties()
                {
                    Elevation = (float)AirportElevation,
                    ICAO = parserAirport.ICAO,
                    Name = parserAirport.Name,
                    SpokenName = parserAirport.Name,
                    AirportClass = parserAirport.AirportClass,
                    Latitude = parserAirport.Location.Latitude,
                    Longitude = parserAirport.Location.Longitude,
                    Frequencies = parserAirport.ParsedFrequencies.ToArray(),
                    City = parserAirport.City,
                    Country = parserAirport.Country,
                    IATACode = parserAirport.IATACode,
                    FAACode = parserAirport.FAACode,
                    State = parserAirport.State,
                };
            }

            // Each parsed runway definition is passed unchanged to AddRunway.
            foreach (RunwayDefinition runway in parserAirport.Runways)
            {
                AddRunway(runway);
            }

            if (parserAirport.LoadedViewpoint != null)
            {
                var viewpoint = parserAirport.LoadedViewpoint;
                // The viewpoint height is added on top of the airport elevation, so it is treated
                // as relative to the airport. For example, an airport at 100 m gives 100 m plus
                // the viewpoint's elevation converted from feet.
                AddViewPoint(viewpoint.Location.Latitude, viewpoint.Location.Longitude, viewpoint.Name, (float)AirportElevation + FlightSimUtils.ConvertFeetToMeters(viewpoint.Elevation));
            }

            if (parserAirport.LatLonBoundaries != null)
            {
                AddAirportBoundary(parserAirport.LatLonBoundaries.Points);
            }

            // Pavements are added from last to first in parser order. Reversing this loop changes
            // the order in which pavements enter the model.
            for (int i = parserAirport.LatLonPavements.Count - 1; i >= 0; i--)
            {
                var pavement = parserAirport.LatLonPavements[i];
                AddPavementFromApt( pavement.Name,  pavement.Points, pavement.SurfaceType, pavement.TextureGrainOrientation);
            }

            foreach ( var pavementLine in parserAirport.LatLonLines)
            {
                AddTaxiwayLineFromApt(pavementLine.Points, pavementLine.Name);
            }

            //check and hide any short taxiway lines near start locations
            for (int i = 0; i < TaxiwayLines.Count; i++)
            {
                // TaxiwayLines holds object IDs, and GetObjectInfo resolves each ID to its scenery
                // item so its length and position can be read.
                SceneryManagerTaxiwayLine taxiLine = GetObjectInfo(TaxiwayLines[i]) as SceneryManagerTaxiwayLine;

                // Only lines shorter than 12, in the units GetLength returns, are checked. Such a
                // line is hidden (Usage.None) when its stored position is closer than 5 to any
                // start location. The inner loop does not stop at the first match, but setting
                // Usage again has no further effect.
                if (taxiLine.GetLength() < 12)
                {
                    for (int s = 0; s < StartLocations.Count; s++)
                    {
                        SceneryManagerStartLocation startLocTax = GetObjectInfo(StartLocations[s]) as SceneryManagerStartLocation;

                        // The Coordinate constructor takes longitude first, then latitude.
                        if (Coordinate.Distance(new Coordinate(taxiLine.longitude, taxiLine.latitude), new Coordinate(startLocTax.longitude, startLocTax.latitude)) < 5)
                        {
                            taxiLine.Usage = Usage.None;
                        }
                    }
                }
            }

            // Invalidated once, after every object has been added, rather than once per object.
            Invalidate(false);
            return true;
        }

        /// <summary>
        /// Adds a KML file that contains polyline data. This could be geoposition data of runway locations from gpxv files.
        /// Adding this file will add line start locations, or pavement if specified
        /// </summary>
        /// <param name="filename">The filename of the KML</param>
        /// <param name="objectType">The scenery object type to add *currently only SceneryObjectType.StartLocation or SceneryObjectType.Pavement are supported</param>
        /// <returns></returns>
        public bool AddKMLFromFile(string filename, SceneryObjectType objectType)
        {
            // Any exception, from loading the XML through number parsing to loading features, is
            // swallowed and returned as false. Objects added before the exception stay in the
            // model.
            try
            {
                XDocument doc = XDocument.Load(filename);

                XNamespace dfltNamespace = "http://www.opengis.net/kml/2.2";
                // Collects Placemark elements in the KML namespace at any depth, not only direct
                // children.
                var sectionElements = doc.Descendants(dfltNamespace + "Placemark");

                FeatureCollection collection = new GeoJSON.Net.Feature.FeatureCollection();

                foreach ( var item in sectionElements)
                {
                    // Only the first coordinates element of each placemark is read. A placemark
                    // without one makes the whole call return false through the catch.
                    var coordinates = item.Descendants(dfltNamespace + "coordinates").FirstOrDefault();

                    var positions = new List<Position>();
                    var cleanedString = coordinates.Value;

                    // KML coordinate tuples are separated by whitespace, and each tuple is
                    // "longitude,latitude[,altitude]"; tuples with two or three parts are kept,
                    // with longitude and latitude swapped into Position order.
                    var splitted = cleanedString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                    // At least two tuples are needed to form a line, so a single-point placemark
                    // is dropped. For example, "10.5,47.2,0 10.6,47.3,0" gives the positions
                    // (47.2, 10.5) and (47.3, 10.6).
                    if (splitted.Length > 1)
                    {
                        foreach (var coord in splitted)
                        {
                            var withinBrackets = coord;
                            var nums = withinBrackets.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            // Tuples with any other number of comma-separated parts are silently
                            // skipped.
                            if (nums.Length == 2 || nums.Length == 3)
                            {
                                // Position takes latitude first, so index 1 comes before index 0.
                                // Altitude is discarded, and parsing uses the invariant culture so
                                // '.' is always the decimal separator.
                                positions.Add(new Position(double.Parse(nums[1].Trim(), CultureInfo.InvariantCulture), double.Parse(nums[0].Trim(), CultureInfo.InvariantCulture)));
                            }
                        }


                        // Each placemark becomes one LineString feature with no properties of its
                        // own, which is why the forced object type applies to it.
                        var feature = new Feature(new LineString(positions));
                        collection.Features.Add(feature);
                    }
                    
                }

                // Roofs are always auto oriented for KML input, and objectType is forced only for
                // features that have no "renlelix" property.
                this.LoadFeatureCollection(this.Airport.ElevationInMeters, collection, true, objectType);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public void LoadOsm(string filename, Airport airport)
        {
            // The OSM file is converted into a GeoJSON feature collection first and then loaded
            // like any other collection.
            var currentCollection = OsmToFeatureConverter.Load(filename);

            // Loaded at the airport's elevation, with no roof orientation and no forced object
            // type.
            LoadFeatureCollection(airport.ElevationInMeters, currentCollection);
        }

        /// <summary>
        /// Each feature goes through two stages. First its geometry (line, multi-line, polygon or
        /// multipolygon) can create objects through LoadObjectFromCoordinates or AddPavement; then
        /// its object type can create start locations, beacons, lights, viewpoints, airport
        /// properties or bank models. Both stages run for every feature that is not filtered out. A
        /// feature counts as handled if either stage created something. Features that are not
        /// handled and not duplicates are collected while the scenery editor is active.
        /// </summary>
        public void LoadFeatureCollection(double elevation, FeatureCollection currentCollection, bool autoOrientRoof = false, SceneryObjectType forceObjectType = SceneryObjectType.None)
        {
            Vector3D nToC = new Vector3D();
            Vector3D eToC = new Vector3D();

            // A local counter of MultiLineString features since the last reset. It is used
            // together with the lineCount field to skip some of them.
            int loadedLineCount = 0;

            // iterates through the feature collection (from geojson format) and adds the corresponding objects

            foreach (var feature in currentCollection.Features)
            {
                string refFileName = string.Empty;
                double latitude = 0;
                double longitude = 0;

                string name = string.Empty;
                float orientation = 0;
                float height = 0;
                object val;
                bool isHandled = false;
                // The id and height read here are passed to every LoadObjectFromCoordinates call
                // made for this feature.
                GetInt(feature.Properties, "id", out int id);
                GetFloat(feature.Properties, "height", out height);

                if (feature.Properties.ContainsKey("ele"))
                {
                    GetFloat(feature.Properties, "ele", out float elevationFromProperties);
                    // This overwrites the elevation parameter itself. The value therefore also
                    // applies to every later feature in the collection that has no "ele" of its
                    // own.
                    elevation = elevationFromProperties;
                }

                GetFloat(feature.Properties, "scale", out float scale);

                // Set by LoadObjectFromCoordinates or CreateObjectFromBank. A Duplicate status
                // keeps the feature out of the unknown list at the end.
                OSMLoadStatus loadStatus = OSMLoadStatus.OK;


                // Features without a "renlelix" property keep these default properties, unless
                // forceObjectType overrides the object type.
                RenleLixGeojsonProperties properties = new RenleLixGeojsonProperties();

                if (feature.Properties.TryGetValue("renlelix", out val))
                {
                    // The object type from the "renlelix" property takes precedence over
                    // forceObjectType; LoadFilter is applied only to features that carry this
                    // property.
                    properties = Alvatec.Framework.Serializer.DeserializeJson<RenleLixGeojsonProperties>(val.ToString());

                    // A filtered-out feature is skipped entirely and is not recorded as unknown.
                    if (LoadFilter != null && !LoadFilter.Contains(properties.ObjectType))
                        continue;
                }
                else if (forceObjectType != SceneryObjectType.None)
                {
                    properties.ObjectType = forceObjectType;
                }

                bool foundAeroway = feature.Properties.TryGetValue("aeroway", out val);

                if (feature.Properties.TryGetValue("bank-file", out val))
                {
                    refFileName = (string)val;
                }

                if (feature.Properties.TryGetValue("name", out val))
                {
                    name = (string)val;
                }

                // The JSON reader gives whole numbers as long and fractional ones as double. Any
                // other type leaves the orientation at 0.
                if (feature.Properties.TryGetValue("orientation", out val))
                {
                    if (val is double)
                    {
                        orientation = (float)(double)val;
                    }
                    else if (val is long)
                    {
                        orientation = (long)val;
                    }
                }

                if (feature.Geometry.Type == GeoJSONObjectType.LineString)
                {
                    var p = (LineString)(feature.Geometry);
                    var lineString = p.Coordinates;

                    // An empty LineString creates nothing and leaves the feature unhandled.
                    if (lineString.Count > 0)
                    {
                        int newID = LoadObjectFromCoordinates(elevation, name, height, lineString, properties, id, feature, ref loadStatus);

                        if (newID != -1)
                        {
                            if (autoOrientRoof)
                                SceneryEditorUtils.AutoOrientRoof(new int[1] { newID });

                            // The loaded features dictionary is keyed by the new object ID and is
                            // only kept while the scenery editor is active.
                            if ( CloudService.SceneryEditor &&  !loadedFeaturesDictionary.ContainsKey(newID))
                                loadedFeaturesDictionary.Add(newID, feature);

                            isHandled = true;
                        }
                    }
                }

                if (feature.Geometry.Type == GeoJSONObjectType.MultiLineString)
                {
                    // lineCount is a field and keeps counting across calls, while loadedLineCount
                    // starts at 0 on each call. Traced from a fresh apt load: features 1 and 2
                    // load and feature 3 is skipped. At feature 10 both counters reset, so
                    // features 10 and 11 load and 12 is skipped; the same happens at 20, 21 and
                    // 22, and so on.
                    if (++lineCount == 10)
                    {
                        // hack for (littlenavmap) bug where number of lines * 2 are written for tier 1 airports
                        loadedLineCount = 0;
                        lineCount = 0;
                    }

                    if (loadedLineCount++ == 2)
                    {
                        // Skipped features bypass everything below, including the unknown-feature
                        // list.
                        continue;
                    }

                    var p = (MultiLineString)(feature.Geometry);

                    var multiLineString = p.Coordinates;

                    if (multiLineString.Count > 0)
                    {
                        for (int i = 0; i < multiLineString.Count; i++)
                        {
                            var lineString = multiLineString[i];
                            // Every inner line becomes a separate object, and each one reuses the
                            // feature's name, height, properties and id.
                            int newID = LoadObjectFromCoordinates(elevation, name, height, lineString.Coordinates, properties, id, feature, ref loadStatus);

                            if (newID != -1)
                            {
                                if (autoOrientRoof)
                                    SceneryEditorUtils.AutoOrientRoof(new int[1] { newID });

                                if (CloudService.SceneryEditor)
                                    loadedFeaturesDictionary.Add(newID, feature);

                                isHandled = true;
                            }
                        }
                    }
                }

                // Only Point geometry sets latitude and longitude. For any other geometry they
                // stay 0, so the point-based branches below receive 0, 0.
                if (feature.Geometry.Type == GeoJSONObjectType.Point)
                {
                    var p = (Point)(feature.Geometry);
                    latitude = p.Coordinates.Latitude;
                    longitude = p.Coordinates.Longitude;
                }

                if (feature.Geometry.Type == GeoJSONObjectType.MultiPolygon)
                {
                    if ( properties.ObjectType == SceneryObjectType.Pavement)
                    {
                        // A pavement MultiPolygon without an "renlelix_pavement" property is
                        // left unhandled.
                        if (feature.Properties.TryGetValue("renlelix_pavement", out val))
                        {
                            // A pavement MultiPolygon without a "renlelix_pavement" property falls
                            // through unhandled.
                            RenleLixPavementGeojsonProperties pavementProperties = Serializer.DeserializeJson<RenleLixPavementGeojsonProperties>(val.ToString());

                            // All rings of all polygons, outer and inner, are appended in order to
                            // this one list. A whole MultiPolygon therefore becomes a single
                            // pavement outline.
                            var featureCoordinates = new List<PathNode<Coordinate>>();

                            // note total islands support (inner coordinates)
                            var multipolygon = (MultiPolygon)(feature.Geometry);

                            if (multipolygon.Coordinates.Count > 0)
                            {
                                for (int multiIndex = 0; multiIndex < multipolygon.Coordinates.Count; multiIndex++)
                                {
                                    Polygon polygon = multipolygon.Coordinates[multiIndex];

                                    for (int ii = 0; ii < polygon.Coordinates.Count; ii++)
                                    {
                                        var list = polygon.Coordinates[ii].Coordinates;
                                        var newPoints = new List<Vector3D>();

                                        for (int i = 0; i < list.Count; i++)
                                        {
                                            Geodesy.LatLonToWorld(Alvatec.Framework.Ellipsoid.Default, MathHelperD.ToRadians(list[i].Latitude), MathHelperD.ToRadians(list[i].Longitude), this.AirportElevation, out nToC, out eToC);

                                            // The last point of each ring is marked CornerSmooth
                                            // and every other point CornerMedium. The Coordinate
                                            // is built longitude first.
                                            PathNode<Coordinate> pathNode = new PathNode<Coordinate>()
                                            {
                                                NodeType = i == list.Count - 1 ? NodeType.CornerSmooth : NodeType.CornerMedium,
                                                Location = new Coordinate(list[i].Longitude, list[i].Latitude)
                                            };

                                            featureCoordinates.Add(pathNode);
                                        }
                                    }
                                }
                            }

                            // The pavement is created only after every ring has been collected.
                            int newID = AddPavement(name, featureCoordinates, pavementProperties.SurfaceType, pavementProperties.TextureGrainOrientation);

                            if (CloudService.SceneryEditor && !loadedFeaturesDictionary.ContainsKey(newID))
                                loadedFeaturesDictionary.Add(newID, feature);

                            isHandled = true;

                            var pavement = GetObjectInfo(newID) as SceneryManagerPavementItem;

                            // GeoJSON rings repeat their first point at the end, so the collected
                            // nodes contain repeats. These are removed before the shape is
                            // rebuilt.
                            SceneryUtils.RemoveDuplicatePoints(pavement);
                            SceneryUtils.UpdateObjectShape(pavement);
                        }
                    }
                    else
                    {
                        var multipolygon = (MultiPolygon)(feature.Geometry);

                        if (multipolygon.Coordinates.Count > 0)
                        {
                            for (int multiIndex = 0; multiIndex < multipolygon.Coordinates.Count; multiIndex++)
                            {
                                Polygon polygon = multipolygon.Coordinates[multiIndex];
                                // Only the outer ring of each polygon is used, so holes are
                                // ignored. Each polygon becomes its own object.
                                int newID = LoadObjectFromCoordinates(elevation, name, height, polygon.Coordinates[0].Coordinates, properties, id, feature, ref loadStatus);

                                if (newID != -1)
                                {
                                    if (autoOrientRoof)
                                        SceneryEditorUtils.AutoOrientRoof(new int[1] { newID });

                                    if (CloudService.SceneryEditor)
                                        loadedFeaturesDictionary.Add(newID, feature);
                                    
                                    // Only this branch also adds the new ID to the objects list
                                    // here, which Destroy later empties.
                                    objects.Add(newID);
                                    isHandled = true;
                                }
                            }
                        }
                    }

                }

                if (feature.Geometry.Type == GeoJSONObjectType.Polygon)
                {
                    var polygon = (Polygon)(feature.Geometry);
                    if (polygon.Coordinates.Count > 0)
                    {
                        // As with multipolygons, only the outer ring is loaded.
                        int newID = LoadObjectFromCoordinates(elevation, name, height, polygon.Coordinates[0].Coordinates, properties, id, feature, ref loadStatus);

                        if (newID != -1)
                        {
                            if (autoOrientRoof)
                                SceneryEditorUtils.AutoOrientRoof(new int[1] { newID } );

                            if (CloudService.SceneryEditor)
                                loadedFeaturesDictionary.Add(newID, feature);

                            isHandled = true;
                        }
                    }
                }

                // This type dispatch runs even if a geometry branch already created an object for
                // the same feature. Start locations need a "renlelix_startlocation" property, and
                // their position comes from Point coordinates.
                if (properties.ObjectType == SceneryObjectType.StartLocation)
                {
                    
                    if (feature.Properties.TryGetValue("renlelix_startlocation", out val))
                    {
                        RenleLixStartLocationGeojsonProperties startLocationProperties = Serializer.DeserializeJson<RenleLixStartLocationGeojsonProperties>(val.ToString());
                        int newID = AddStartLocation(latitude, longitude, name, startLocationProperties.Terminal, startLocationProperties.OperationType, orientation, startLocationProperties.Size, startLocationProperties.StartType, startLocationProperties.EquipmentTypes, startLocationProperties.Stops);

                        if (CloudService.SceneryEditor)
                            loadedFeaturesDictionary.Add(newID, feature);

                        isHandled = true;
                    }
                }
                else if (properties.ObjectType == SceneryObjectType.Beacon)
                {
                    if (feature.Properties.TryGetValue("renlelix_beacon", out val))
                    {
                        RenleLixBeaconGeojsonProperties beaconProperties = Serializer.DeserializeJson<RenleLixBeaconGeojsonProperties>(val.ToString());
                        // Placed at the Point coordinates, using the beacon type from the property
                        // and the feature's name.
                        int newID = AddBeacon(latitude, longitude, beaconProperties.BeaconType, name);

                        if (CloudService.SceneryEditor)
                            loadedFeaturesDictionary.Add(newID, feature);

                        isHandled = true;
                    }
                }
                else if (properties.ObjectType == SceneryObjectType.LandingGuidanceLight)
                {
                    if (feature.Properties.TryGetValue("renlelix_landing_guidance", out val))
                    {
                        RenleLixLandingGuidanceGeojsonProperties landingGuidanceProperties = Serializer.DeserializeJson<RenleLixLandingGuidanceGeojsonProperties>(val.ToString());
                        // Uses the orientation read from the feature's "orientation" property, not
                        // one from the landing guidance properties.
                        int newID = AddLandingGuidanceLight(latitude, longitude, landingGuidanceProperties.LightingObjectType, landingGuidanceProperties.Glideslope, orientation, landingGuidanceProperties.RunwayIdentifier);

                        if (CloudService.SceneryEditor)
                            loadedFeaturesDictionary.Add(newID, feature);

                        isHandled = true;
                    }
                }
                else if (properties.ObjectType == SceneryObjectType.Viewpoint)
                {
                    // A viewpoint property supplies its own location, name and elevation. Without
                    // one, the Point coordinates and the current elevation are used, and the new
                    // ID is not recorded in the loaded features dictionary.
                    if (feature.Properties.TryGetValue("renlelix_viewpoint", out val))
                    {
                        Viewpoint viewPoint = Serializer.DeserializeJson<Viewpoint>(val.ToString());
                        int newID = AddViewPoint(viewPoint.Location.Latitude, viewPoint.Location.Longitude, viewPoint.Name, viewPoint.Elevation);

                        if (CloudService.SceneryEditor)
                            loadedFeaturesDictionary.Add(newID, feature);

                        isHandled = true;
                    }
                    else
                    {
                        AddViewPoint(latitude, longitude, name, (float)elevation);
                        isHandled = true;
                    }
                }
                else if (properties.ObjectType == SceneryObjectType.AirportProperties)
                {
                    if (feature.Properties.TryGetValue("renlelix_airport_properties", out val))
                    {
                        // Replaces the whole AirportProperties object, including any values
                        // LoadAPTFile set earlier.
                        AirportProperties = Serializer.DeserializeJson<AirportProperties>(val.ToString());

                        isHandled = true;
                    }
                }
                else
                {
                    // The model reference comes from ModelRefName in the properties if present,
                    // otherwise from "bank-file".
                    string modelRef = string.Empty;

                    if (!string.IsNullOrEmpty(properties.ModelRefName))
                    {
                        modelRef = properties.ModelRefName;
                    }
                    else if (!string.IsNullOrEmpty(refFileName))
                    {
                        modelRef = refFileName;
                    }

                    // Both coordinates must be non-zero. This excludes every non-Point feature and
                    // also any point lying exactly on latitude 0 or longitude 0.
                    if (!string.IsNullOrEmpty(modelRef) && latitude != 0 && longitude != 0)
                    {
                        // The same elevation is passed as both the base and the property
                        // elevation. For example, 120 gives 120, and 0 stays 0 because a zero
                        // property elevation falls back to the base.
                        int newID = CreateObjectFromBank(elevation, modelRef, latitude, longitude, name, orientation, (float)elevation, scale, properties, ref loadStatus);
                        if (newID != -1)
                        {
                            if (autoOrientRoof)
                                SceneryEditorUtils.AutoOrientRoof(new int[1] { newID });

                            if (CloudService.SceneryEditor)
                                loadedFeaturesDictionary.Add(newID, feature);

                            isHandled = true;
                        }
                    }
                }

                // Only recorded while the scenery editor is active. Duplicates are not recorded,
                // because they were recognized rather than failed.
                if (!isHandled && loadStatus != OSMLoadStatus.Duplicate && CloudService.SceneryEditor) // this means there was an issue loading this feature (might be out of bounds or not supported)
                {
                    id++;
                    unknownFeaturesList.Add(feature);
                }
            }

            // The building manager is pointed at the current Airport after every feature has been
            // loaded.
            buildingManager.Airport = Airport;

            // Invalidation is skipped when the core or its airport manager does not exist yet.
            if (InfiniteRunwayCore.Instance != null && InfiniteRunwayCore.Instance.AirportManager != null)
                Invalidate(false);
        }

        /// <summary>
        /// Removes packed models first, then buildings, then the remaining objects in the objects
        /// list. After that it clears the airport features and destroys the building manager.
        /// </summary>
        public  void Destroy()
        {
            // Each deletion of a packed model moves the last packed model into the freed slot and
            // lowers packedModelsCount, so deleting slot 0 repeatedly empties the array.
            while (packedModelsCount != 0)
            {
                var model = packedModelsArray[0];

                if (model != null)
                    DeleteObject(model.ID);
            }

            for (int i = 0; i < buildingsArray.Length; i++)
            {
                if (buildingsArray[i] != null)
                    DeleteObject(buildingsArray[i].ID);
            }

            while (objects.Count != 0)
            {
                // DeleteObject removes the ID from objects, so this loop shrinks the list until it
                // is empty.
                DeleteObject(objects[0]); // runways, pavements etc - OSM only (currently)
            }

            airportFeatures.Clear();

            buildingManager.Destroy();
        }
    
        /// <summary>
        /// SetDirty and the scenery editor deletion happen before the lookup, so they also run for
        /// IDs that have no item. Those IDs then return without changing any counts.
        /// </summary>
        internal void DeleteObject(int deletedID)
        {
            AirportEditorControl.SetDirty();
            SceneryEditor.DeleteObject(deletedID);

            SceneryManagerItemBase deletedObject = GetObjectInfo(deletedID);

            if (deletedObject == null)
            {
                return;
            }

            // Model items live in parallel packed arrays that are kept dense. A deleted model's
            // slot is filled with the last entry: with a count of 5, deleting packed index 1 moves
            // index 4 into slot 1, remaps that model's ID to 1, drops the count to 4 and returns
            // index 4 to the pool.
            if (deletedObject is SceneryManagerModelItem)
            {

                int localPackedModelID = instanceIDtoPackedModelIDs[deletedID];

                // A model with no packed index skips the packed cleanup but still reaches the
                // objects removal and the allItemsCount decrement below.
                if (localPackedModelID != -1)
                {
                    SceneryManagerModelItem deletedModel = packedModelsArray[localPackedModelID];

                    if (deletedModel.Animations != null && deletedModel.Animations.Length > 0)
                    {
                        animatedInstances.Remove(deletedModel);
                    }

                    int lastPackedIndex = packedModelsCount - 1;
                    int lastPackedID = packedModelIDtoSceneryObjectID[lastPackedIndex];

                    // When the deleted model is itself the last entry, this points its own ID back
                    // at its slot. The later assignment of -1 must stay after this line so the
                    // deleted ID ends up unmapped.
                    instanceIDtoPackedModelIDs[lastPackedID] = localPackedModelID;

                    packedModelsArray[localPackedModelID] = packedModelsArray[lastPackedIndex];
                    packedModelIDs[localPackedModelID] = packedModelIDs[lastPackedIndex];
                    packedGroundElevations[localPackedModelID] = packedGroundElevations[lastPackedIndex];

                    packedModelIDtoSceneryObjectID[localPackedModelID] = packedModelIDtoSceneryObjectID[lastPackedIndex];
                    packedModelTransforms[localPackedModelID] = packedModelTransforms[lastPackedIndex];

                    packedModelsCount--;
                    // The last index goes back to the pool, not the deleted one, because the moved
                    // model now occupies the deleted slot.
                    modelIndexPool.Return(lastPackedIndex);

                    allItemsArray[deletedID] = null;
                    instanceIDtoPackedModelIDs[deletedID] = -1;

                    packedModelsArray[lastPackedIndex] = null;
                    packedModelIDs[lastPackedIndex] = -1;
                    packedGroundElevations[lastPackedIndex] = 0;

                    // Releases the model resource and the unique ID after the arrays no longer
                    // refer to them.
                    SceneryModelManager.Destroy(deletedModel.ModelID);
                    UniqueIDHelper.ReleaseUniqueID(deletedID);
                }
               
            }
            else if (deletedObject.ObjectType == SceneryObjectType.StartLocation)
            {

                allItemsArray[deletedID] = null;
                UniqueIDHelper.ReleaseUniqueID(deletedID);

                // Besides clearing its slot and releasing its ID, a start location must also leave
                // the StartLocations list.
                StartLocations.Remove(deletedID);
            }
            else if (deletedObject.ObjectType == SceneryObjectType.AirportBoundary)
            {
                // Boundaries and viewpoints are kept in no typed list, so clearing the slot and
                // releasing the ID is enough.
                allItemsArray[deletedID] = null;
                UniqueIDHelper.ReleaseUniqueID(deletedID);
            }
            else if (deletedObject.ObjectType == SceneryObjectType.Pavement)
            {
                allItemsArray[deletedID] = null;
                UniqueIDHelper.ReleaseUniqueID(deletedID);

                Pavements.Remove(deletedID);

                // pavementCount is kept in step with the Pavements list.
                pavementCount--;
            }
            else if (deletedObject.ObjectType == SceneryObjectType.Runway)
            {
                allItemsArray[deletedID] = null;

                Runways.Remove(deletedID);
                UniqueIDHelper.ReleaseUniqueID(deletedID);
            }
            else if (deletedObject.ObjectType == SceneryObjectType.Viewpoint)
            {
                allItemsArray[deletedID] = null;
                UniqueIDHelper.ReleaseUniqueID(deletedID);
            }
            else if (deletedObject.ObjectType == SceneryObjectType.Beacon)
            {
                allItemsArray[deletedID] = null;

                Beacons.Remove(deletedID);
                UniqueIDHelper.ReleaseUniqueID(deletedID);
            }
            else if (deletedObject.ObjectType == SceneryObjectType.LandingGuidanceLight)
            {
                allItemsArray[deletedID] = null;

                LandingGuidanceLights.Remove(deletedID);
                UniqueIDHelper.ReleaseUniqueID(deletedID);
            }
            else if (deletedObject.ObjectType == SceneryObjectType.TaxiLine)
            {
                allItemsArray[deletedID] = null;

                // taxiwayLinesCount is kept in step with the TaxiwayLines list.
                taxiwayLinesCount--;

                TaxiwayLines.Remove(deletedID);
                UniqueIDHelper.ReleaseUniqueID(deletedID);
            }
            else if (deletedObject.ObjectType == SceneryObjectType.None)
            {
                // Items of type None are buildings. Their local building index goes back to the
                // pool and the building manager drops them.
                int localBuildingID = instanceIDtoLocalBuildingIDs[deletedID];

                instanceIDtoLocalBuildingIDs[deletedID] = -1;
                buildingIndexPool.Return(localBuildingID);

                buildingsArray[localBuildingID] = null;
                allItemsArray[deletedID] = null;

                buildingManager.RemoveBuilding(deletedID);
                UniqueIDHelper.ReleaseUniqueID(deletedID);
            }
            else
            {
                // The throw happens after SetDirty and the scenery editor deletion but before
                // objects and allItemsCount are updated.
                throw new Exception("Type needs to handle its deletion");
            }

            objects.Remove(deletedID);

            allItemsCount--;
        }

        public int CreateObjectFromBank(double elevation, string bankRef, double latitude, double longitude, string name, float orientation, float elevationFromProperties,
            float scale, RenleLixGeojsonProperties properties, ref OSMLoadStatus loadStatus)
        {
            // The bounds grow with every call, including calls that end up rejected as duplicates
            // below.
            MinBounds.Latitude = Math.Min(latitude, MinBounds.Latitude);
            MinBounds.Longitude = Math.Min(longitude, MinBounds.Longitude);
            MaxBounds.Latitude = Math.Max(latitude, MaxBounds.Latitude);
            MaxBounds.Longitude = Math.Max(longitude, MaxBounds.Longitude);

            UpdateBoundingBox(elevationFromProperties);

            double actualElevation = elevation;

            // CheckForDuplicate returns false for a duplicate. In that case no object is added, -1
            // is returned and the status tells the caller why.
            if (!CheckForDuplicate(bankRef, elevation, latitude, longitude, orientation))
            {
                loadStatus = OSMLoadStatus.Duplicate;
                return -1;
            }

            // A non-zero property elevation replaces the base. For example, base 120 with property
            // 135 gives 135, and property 0 keeps 120. The duplicate check above uses the base
            // value.
            if (elevationFromProperties != 0)
                actualElevation = elevationFromProperties;

            int id = AddObject(bankRef, latitude, longitude, (float)actualElevation, orientation, scale, name, properties);
            loadStatus = OSMLoadStatus.OK;
            // Modified is set only when an object was actually added.
            Modified = true;

            return id;
        }
    }
}
