/*
 * Converts the model's scenery items into GeoJSON features for saving, and tears down the runtime
 * tables that hold buildings, pavements and taxiway lines. Each Save method builds one Feature per
 * qualifying item, with a Point, LineString or MultiPolygon geometry, common "name", "ele" and
 * "renlelix" (object type) properties and often a type-specific block, then appends it to the
 * given collection. Point-style savers rebuild a feature previously loaded under the same item ID
 * in loadedFeaturesDictionary, keeping its Id and properties, and store the rebuilt feature back
 * there. Taxilines and pavements are read from the TaxiwayLines and Pavements ID lists through
 * GetObjectInfo rather than from the passed grouping, and their world-space points are converted
 * to latitude and longitude. CleanupRuntimeStructures releases the IDs, slots and counts those
 * items hold in the shared structures.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using System.Linq;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Alvatec.InfiniteRunway.Core;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace Alvatec.InfiniteRunway
{
	public partial class AirportPackageDataModel
	{
		#region Save

		/// <summary>
		/// Writes one Point feature for each item in the group whose ObjectType is
		/// LandingGuidanceLight; other items in the group are passed over.
		/// </summary>
		private void SaveLandingGuidanceLight(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
			foreach (var item in items)
			{
				if (item.ObjectType == SceneryObjectType.LandingGuidanceLight)
				{
					var lglItem = (item as SceneryManagerLandingGuidanceLight);

					Feature feature;
					// With a loaded feature for this ID, the new Feature gets the current position
					// plus the loaded Properties and Id, so properties this method never sets stay
					// present; the rebuilt feature then replaces the dictionary entry.
					if (!loadedFeaturesDictionary.TryGetValue(item.ID, out feature))
					{
						// With no loaded feature, a fresh one is made and is not added to
						// loadedFeaturesDictionary.
						feature = new Feature(
							new Point(new Position(item.latitude, item.longitude)));
					}
					else
					{
						feature = new Feature(
							new Point(new Position(item.latitude, item.longitude)),
							feature.Properties,
							feature.Id);

						loadedFeaturesDictionary[item.ID] = feature;
					}

					// These assignments overwrite any orientation, name or elevation carried over
					// from the loaded feature.
					feature.Properties["orientation"] = lglItem.Orientation;
					feature.Properties["name"] = lglItem.Name;
					feature.Properties["ele"] = lglItem.Altitude;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					renleLixGeojsonProperties.ObjectType = lglItem.ObjectType;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;
					// Runway identifier, glideslope and lighting type go into their own property
					// block, separate from the shared "renlelix" block that carries the
					// object type.
					feature.Properties["renlelix_landing_guidance"]
						= new RenleLixLandingGuidanceGeojsonProperties()
						{
							Glideslope = lglItem.Glideslope,
							LightingObjectType = lglItem.LightingObjectType,
							RunwayIdentifier = lglItem.RunwayIdentifier
						};
					collection.Features.Add(feature);

				}
			}
		}

		/// <summary>
		/// Emits a single Point feature at the airport reference position, or nothing when
		/// AirportProperties is null.
		/// </summary>
		private void SaveAirportProperties(FeatureCollection collection)
		{
            if (AirportProperties == null)
            {
                return;
            }
            Feature feature = new Feature(
					new Point(new Position(AirportProperties.Latitude, AirportProperties.Longitude)));

				feature.Properties["name"] = AirportProperties.Name;
				// Elevation is converted from feet to meters here, whereas the other savers write
				// Altitude into "ele" unconverted.
				feature.Properties["ele"] = FlightSimUtils.ConvertFeetToMeters(AirportProperties.Elevation);

				var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
				renleLixGeojsonProperties.ObjectType = SceneryObjectType.AirportProperties;
				feature.Properties["renlelix"] = renleLixGeojsonProperties;
				// Unlike the other savers, the type-specific block here is the AirportProperties
				// object itself rather than a dedicated properties class.
				feature.Properties["renlelix_airport_properties"] = AirportProperties;
					
				collection.Features.Add(feature);
		}
			/// <summary>
			/// Writes each SceneryManagerRunway in the group as a LineString through its
			/// Coordinates in order, taking latitude and longitude directly from each node's
			/// Location.
			/// </summary>
			private void SaveRunways(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
			foreach (var item in items)
			{
				if (item is SceneryManagerRunway)
				{
					Feature feature;
					var typedItem = item as SceneryManagerRunway;

					loadedFeaturesDictionary.TryGetValue(item.ID, out feature);

					List<Position> positionsLine = new List<Position>();

					foreach (var LocationItem in typedItem.Coordinates)
					{
						positionsLine.Add(new Position(LocationItem.Location.Latitude, LocationItem.Location.Longitude));
					}

					// The feature is built from scratch, so only the properties set below appear
					// on it and loadedFeaturesDictionary is left as it was.
					feature = new Feature(new LineString(positionsLine));
					// Adding before the properties are filled in works because the collection
					// holds this same Feature object.
					collection.Features.Add(feature);

					feature.Properties["ele"] = typedItem.Altitude;
					feature.Properties["name"] = typedItem.Name;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					renleLixGeojsonProperties.ObjectType = typedItem.ObjectType;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;
					// The runway block is the item's Runway object as it stands.
					feature.Properties["renlelix_runway"] = typedItem.Runway;
				}
			}
		}

		/// <summary>
		/// Walks the TaxiwayLines ID list, not the items grouping, and writes each taxiway line
		/// with at least two Coordinates as a LineString.
		/// </summary>
		private void SaveTaxilines(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
	

			foreach (var id in TaxiwayLines)
			{

				var item = GetObjectInfo(id);
				// Items flagged SkipSaving are left out of the output entirely.
				if (item.SkipSaving)
					continue;
				// The Coordinates count gates the item, but the line itself is drawn through
				// BezierPoints, so the two lists can differ in length.
				if (item is SceneryManagerTaxiwayLine
					&& (item as SceneryManagerTaxiwayLine).Coordinates.Count >= 2)
				{
					Feature feature;
					var typedItem = item as SceneryManagerTaxiwayLine;

					loadedFeaturesDictionary.TryGetValue(item.ID, out feature);
					List<Position> positionsLine = new List<Position>();

					Vector3D transformedPositon;
					double latitude = 0, longitude = 0, altitude = 0;
					foreach (var LocationItem in typedItem.BezierPoints)
					{
						// The copy is needed because WorldToLatLon takes the position by ref, and
						// a foreach iteration variable cannot be passed by ref.
						transformedPositon = LocationItem;
						// The world-space point is converted on the default ellipsoid to latitude
						// and longitude in radians, hence ToDegrees below; altitude is discarded.
						Alvatec.Framework.Geodesy.WorldToLatLon(
							Alvatec.Framework.Ellipsoid.Default,
							ref transformedPositon,
							out latitude, out longitude, out altitude);
						positionsLine.Add(new Position(latitude.ToDegrees(), longitude.ToDegrees()));
					}

					feature = new Feature(new LineString(positionsLine));
					collection.Features.Add(feature);

					feature.Properties["ele"] = typedItem.Altitude;
					feature.Properties["name"] = typedItem.Name;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					renleLixGeojsonProperties.ObjectType = typedItem.ObjectType;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;
					// Category, direction, paint, lights and usage go into a taxiline-specific
					// block alongside the shared one.
					feature.Properties["renlelix_taxiline"] = new RenleLixTaxiwayLineGeojsonProperties()
					{
						Category = typedItem.Category,
						Direction = typedItem.Direction,
						PaintLineType = typedItem.PaintLineType,
						LightsType = typedItem.LightsType,
						Usage = typedItem.Usage
					};
				}
			}
		}

		/// <summary>
		/// Writes any PathBasedSceneryItem with at least two Coordinates as a LineString with only
		/// the common properties and no type-specific block.
		/// </summary>
		private void SaveBoundary(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
			foreach (var item in items)
			{
				if (item is PathBasedSceneryItem
					&& (item as PathBasedSceneryItem).Coordinates.Count >= 2)
				{
					Feature feature;
					var typedItem = item as PathBasedSceneryItem;

					loadedFeaturesDictionary.TryGetValue(item.ID, out feature);

					List<Position> positionsLine = new List<Position>();

					foreach (var LocationItem in typedItem.Coordinates)
					{
						positionsLine.Add(new Position(LocationItem.Location.Latitude, LocationItem.Location.Longitude));
					}

					feature = new Feature(new LineString(positionsLine));
					collection.Features.Add(feature);

					feature.Properties["ele"] = typedItem.Altitude;
					feature.Properties["name"] = typedItem.Name;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					renleLixGeojsonProperties.ObjectType = typedItem.ObjectType;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;

				}
			}
		}

		/// <summary>
		/// Walks the Pavements ID list, not the items grouping, and writes each pavement as a
		/// MultiPolygon built from its Paths of world-space points.
		/// </summary>
		private void SavePavements(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
			foreach (var id in Pavements)
			{
				var item = GetObjectInfo(id);
				if (item is SceneryManagerPavementItem)
				{
					var typedItem = item as SceneryManagerPavementItem;

					// A pavement is skipped when it has no Paths or no Coordinates.
					if (typedItem.Paths == null)
					{
						continue;
					}
					else if (typedItem.Coordinates.Count == 0)
						continue;

					Feature feature;
					var multiPolygonCoordinates = typedItem.Paths;
					loadedFeaturesDictionary.TryGetValue(item.ID, out feature);

					var polygons = new List<Polygon>();

					Vector3D transformedPositon;
					double latitude = 0, longitude = 0, altitude = 0;

					foreach (var multiPolygonCoordinate in multiPolygonCoordinates)
					{
						// Empty paths are skipped; the closing step below also reads positions[0],
						// which would fail on an empty list.
						if (multiPolygonCoordinate.Count == 0)
							continue;

						// A new ring list per path means each Polygon has exactly one ring, so
						// paths become separate polygons of the MultiPolygon and never holes of
						// one another.
						var lineStringCoordinates = new List<LineString>();
						List<Position> positions = new List<Position>();

						foreach (var polygonCoordinate in multiPolygonCoordinate)
						{
							transformedPositon = polygonCoordinate;
							Alvatec.Framework.Geodesy.WorldToLatLon(
								Alvatec.Framework.Ellipsoid.Default,
								ref transformedPositon,
								out latitude, out longitude, out altitude);

							positions.Add(new Position(latitude.ToDegrees(), longitude.ToDegrees()));
						}

						// A GeoJSON polygon ring needs at least four positions, with the last
						// equal to the first. A ring shorter than four gets its first position
						// appended, so a triangle of 3 points becomes a closed ring of 4. Rings of
						// four or more get it appended only when they are not already closed.
						if (positions.Count < 4
							|| positions[0].Latitude != positions[positions.Count - 1].Latitude
							|| positions[0].Longitude != positions[positions.Count - 1].Longitude)
							positions.Add(positions[0]);

						// After closing, only rings of at least four positions are kept: a path of
						// 2 points becomes 3 and is dropped, while a path of 3 becomes 4 and is
						// kept.
						if (positions.Count > 3)
						{
							lineStringCoordinates.Add(new LineString(positions));

							var polygon = new Polygon(lineStringCoordinates);
							polygons.Add(polygon);
						}
					}

					// If every path was dropped, the feature still goes out with an empty
					// MultiPolygon.
					feature = new Feature(new MultiPolygon(polygons));
					collection.Features.Add(feature);

					feature.Properties["ele"] = typedItem.Altitude;
					feature.Properties["name"] = typedItem.Name;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					renleLixGeojsonProperties.ObjectType = typedItem.ObjectType;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;

					var serializablePathNodes = GetSerializablePathNodes(
						typedItem.Coordinates);

					// Surface type and texture grain orientation go into a pavement-specific
					// block.
					feature.Properties["renlelix_pavement"]
						= new RenleLixPavementGeojsonProperties()
						{
							SurfaceType = typedItem.SurfaceType,
							TextureGrainOrientation = typedItem.TextureGrainOrientation
						};
				}
			}
		}

		/// <summary>
		/// Writes one Point feature for each Viewpoint item, reusing a loaded feature's Id and
		/// properties as the other point savers do; there is no type-specific block.
		/// </summary>
		private void SaveViewPoints(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
			foreach (var item in items)
			{
				if (item.ObjectType == SceneryObjectType.Viewpoint)
				{
					var vpItem = (item as SceneryManagerViewPoint);

					Feature feature;
					if (!loadedFeaturesDictionary.TryGetValue(item.ID, out feature))
					{
						feature = new Feature(
							new Point(new Position(item.latitude, item.longitude)));
					}
					else
					{
						feature = new Feature(
							new Point(new Position(item.latitude, item.longitude)),
							feature.Properties,
							feature.Id);

						loadedFeaturesDictionary[item.ID] = feature;
					}

					feature.Properties["orientation"] = vpItem.Orientation;
					feature.Properties["name"] = vpItem.Name;
					feature.Properties["ele"] = vpItem.Altitude;
					feature.Properties["orientation"] = vpItem.Orientation;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					renleLixGeojsonProperties.ObjectType = vpItem.ObjectType;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;

					collection.Features.Add(feature);

				}
			}
		}

		/// <summary>
		/// Writes one Point feature for each StartLocation item, following the same reuse of loaded
		/// features as the other point savers.
		/// </summary>
		private void SaveStartLocations(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
			foreach (var item in items)
			{
				if (item.ObjectType == SceneryObjectType.StartLocation)
				{
					var startLocationItem = (item as SceneryManagerStartLocation);

					Feature feature;
					if (!loadedFeaturesDictionary.TryGetValue(item.ID, out feature))
					{
						feature = new Feature(
							new Point(new Position(item.latitude, item.longitude)));
					}
					else
					{
						feature = new Feature(
							new Point(new Position(item.latitude, item.longitude)),
							feature.Properties,
							feature.Id);

						loadedFeaturesDictionary[item.ID] = feature;
					}

					feature.Properties["orientation"] = startLocationItem.Orientation;
					feature.Properties["name"] = startLocationItem.Name;
					feature.Properties["ele"] = startLocationItem.Altitude;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					renleLixGeojsonProperties.ObjectType = startLocationItem.ObjectType;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;
					// Equipment, operation, size, start type, stops, stand guidance and terminal
					// go into a start-location block.
					feature.Properties["renlelix_startlocation"]
						= new RenleLixStartLocationGeojsonProperties()
						{
							EquipmentTypes = startLocationItem.EquipmentTypes,
							OperationType = startLocationItem.OperationType,
							Size = startLocationItem.Size,
							StartType = startLocationItem.StartType,
							Stops = startLocationItem.Stops,
							StandGuidanceRef = startLocationItem.StandGuidanceRef,
							Terminal = startLocationItem.Terminal
						};
					collection.Features.Add(feature);

				}
			}
		}

		/// <summary>
		/// Items are grouped by ModelRefName first, so features of the same model end up next to
		/// each other in the collection.
		/// </summary>
		private void SaveModels(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
			var groupedModelItems = items.GroupBy(x => (x as SceneryManagerModelItem).ModelRefName);

			foreach (var groupedModelItem in groupedModelItems)
			{
				foreach (var item in groupedModelItem)
				{
					var sceneryManagerModelItem = item as SceneryManagerModelItem;

					string modelName = sceneryManagerModelItem.ModelRefName;
					// The model definition is looked up by reference name only to find out whether
					// it is a helper.
					var renleLixModel = ModelBankManager.GetModel(ref modelName);
					// Helper models are never written to the file.
					if (renleLixModel.Helper)
					{
						continue;
					}

					Feature feature;
					if (!loadedFeaturesDictionary.TryGetValue(item.ID, out feature))
					{
						feature = new Feature(
							new Point(new Position(item.latitude, item.longitude)));
					}
					else
					{
						feature = new Feature(
							new Point(new Position(item.latitude, item.longitude)),
							feature.Properties,
							feature.Id);

						loadedFeaturesDictionary[item.ID] = feature;
					}

					// The "bank-file" property takes ModelName, while the renlelix block records
					// ModelRefName; both are written.
					feature.Properties["bank-file"] = sceneryManagerModelItem.ModelName;
					feature.Properties["orientation"] = sceneryManagerModelItem.Orientation;
					feature.Properties["name"] = sceneryManagerModelItem.Name;
					feature.Properties["ele"] = sceneryManagerModelItem.Altitude;
					feature.Properties["scale"] = sceneryManagerModelItem.Scale;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					// Animation states and the model reference name travel in the shared renlelix
					// block rather than a model-specific one.
					renleLixGeojsonProperties.AnimationStates = sceneryManagerModelItem.Animations;
					renleLixGeojsonProperties.ObjectType = sceneryManagerModelItem.ObjectType;
					renleLixGeojsonProperties.ModelRefName = sceneryManagerModelItem.ModelRefName;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;

					collection.Features.Add(feature);
				}
			}
		}

		/// <summary>
		/// Treats every item in the group as a procedural building and writes its footprint as a
		/// LineString; buildings with fewer than two nodes are left out.
		/// </summary>
		private void SaveBuildings(IGrouping<SceneryObjectType, SceneryManagerItemBase> items, FeatureCollection collection)
		{
			foreach (var item in items)
			{
				Feature feature;

				var building = item as SceneryManagerProceduralBuildingItem;

				loadedFeaturesDictionary.TryGetValue(item.ID, out feature);
				var positions = new List<Position>();

				if (building.Coordinates.Count >= 2)
				{
					foreach (PathNode<Coordinate> pathNode in building.Coordinates)
					{
						positions.Add(new Position(pathNode.Location.Latitude, pathNode.Location.Longitude));
					}

					feature = new Feature(new LineString(positions));
					collection.Features.Add(feature);

					// Height is written as a string, while "ele" keeps its value type.
					feature.Properties["height"] = building.Height.ToString();

					feature.Properties["ele"] = building.Altitude;
					feature.Properties["name"] = building.Name = item.Name;

					var renleLixGeojsonProperties = new RenleLixGeojsonProperties();
					renleLixGeojsonProperties.ObjectType = building.ObjectType;
					// Facade, facade assignments and roof shape are carried in the shared renlelix
					// block.
					renleLixGeojsonProperties.Facade = building.FacadeRefName;
					renleLixGeojsonProperties.FacadeAssignments = building.FacadeAssignmemts;
					renleLixGeojsonProperties.RoofOrientation = building.RoofOrientation;
					renleLixGeojsonProperties.RoofDepth = building.RoofDepth;
					feature.Properties["renlelix"] = renleLixGeojsonProperties;
				}
			}
		}

		private void SaveOthers(IGrouping<Type, SceneryManagerItemBase> items)
		{
		}
		#endregion
		/// <summary>
		/// Returns at once when CloudService.SceneryEditor is set; otherwise removes every
		/// building, pavement and taxiway line from the runtime tables and hands their IDs and
		/// building slots back to their pools.
		/// </summary>
		internal void CleanupRuntimeStructures()
		{
			if (CloudService.SceneryEditor)
				return;

			// buildingsArray is scanned slot by slot; each occupied slot's instance ID is mapped
			// to its local slot through instanceIDtoLocalBuildingIDs.
			for (var i = 0; i < buildingsArray.Length; i++)
			{
				if (buildingsArray[i] != null)
				{
					var buildingId = buildingsArray[i].ID;
					var localBuildingID = instanceIDtoLocalBuildingIDs[buildingId];
					// The mapping is set to -1 to mark the instance as having no building slot
					// before that slot is returned to buildingIndexPool.
					instanceIDtoLocalBuildingIDs[buildingId] = -1;

					buildingIndexPool.Return(localBuildingID);
					buildingsArray[localBuildingID] = null;

					// Each removed item is also cleared from allItemsArray, its unique ID
					// released, its entry removed from objects and allItemsCount reduced by one.
					allItemsArray[buildingId] = null;
					UniqueIDHelper.ReleaseUniqueID(buildingId);
					objects.Remove(buildingId);
					--allItemsCount;
				}
			}

			// The loop reads IDs from Pavements by index, so the list can only be cleared after it
			// finishes; pavementCount is then reset to match.
			for (var i = 0; i < Pavements.Count; ++i)
			{
				var id = Pavements[i];

				allItemsArray[id] = null;
				UniqueIDHelper.ReleaseUniqueID(id);
				objects.Remove(id);
				--allItemsCount;
			}

			Pavements.Clear();
			pavementCount = 0;

			// Taxiway lines are torn down the same way, then the list is cleared and lineCount
			// reset.
			for (var i = 0; i < TaxiwayLines.Count; ++i)
			{
				var id = TaxiwayLines[i];

				allItemsArray[id] = null;
				UniqueIDHelper.ReleaseUniqueID(id);
				objects.Remove(id);
				--allItemsCount;
			}

			TaxiwayLines.Clear();
			lineCount = 0;
		}
	}
}
