namespace Alvatec.InfiniteRunway {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using GeoJSON.Net.Feature;
	using Newtonsoft.Json;
	using SQLitePCL;
	using Alvatec.Framework;
	using GeoJSON.Net.Geometry;

	public partial class AirportPackageDataModel {
		private void DrawRunwayNumberPlaceholders(RunwayDefinition runway) {
			if (textRenderer == null) {
				textRenderer = new TextRenderer(
					InfiniteRunwayGame.Instance.GraphicsDevice,
					96,
					32,
					128,
					256
				);
				runwayDesignationTypeFace = textRenderer.CreateTypeFace("Content/UI/Fonts/ICAORWYID.ttf");
				runwayDesignationFont = textRenderer.CreateFont(runwayDesignationTypeFace, 150f);
				var glyph = new TextRenderer.GlyphInfo();
				textRenderer.FetchGlyph('0', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('1', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('2', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('3', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('4', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('5', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('6', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('7', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('8', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('9', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('C', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('L', runwayDesignationFont, out glyph);
				textRenderer.FetchGlyph('R', runwayDesignationFont, out glyph);
				runwayDesignationFontTexture = glyph.Texture;
			}

			foreach (var r in runway.RunwayEnds) {
				var threshold = r.Location;
				Datum.Wgs84.RhumbDestination(ref threshold, r.Heading, r.DisplacedThreshold,
					out var start);
				var identifier = r.Identifier;
				var end = 0;
				var start2 = identifier.Length - 1;
				// A trailing character outside VALID_RUNWAY_ID_CHARS is dropped once before the
				// designator is laid out. Only the last character is checked.
				if (!Runway.VALID_RUNWAY_ID_CHARS.Contains(identifier[start2])) {
					identifier = identifier.Remove(start2);
					start2 = identifier.Length - 1;
				}

				// Nothing is painted for an identifier left empty by the trim above.
				if (identifier.Length <= 0) {
					continue;
				}

				var c1 = identifier[start2];

				/*
				 * All of the coordinates below are derived from "5.1.3.8 Magnetic Direction
				 * Indicator Positions" in ICAO Annex 14 Vol 1:
				 * http://www.eaipnorway.no/Documents/AIP%20Norway/Amendment%20Service/English/Volume%201%20AD%20GEN%20ENR/01-09-2017/DocBackBone/Reference/Annex%2014/Annex%2014.pdf
				 *
				 * Runway designator number and letter heights along with separating
				 * distances can vary so the placement of each part of the designator is
				 * calculated in quite some detail. Just assume that any magic numbers have
				 * been derived from the coordinates in the spec.
				 */
				var designationOffset = 0f;
				float designationWidth = 18;
				var designationHalfWidth = 0.5f * designationWidth;
				// A trailing letter sits alone, centred on the 72.7 m mark past the displaced
				// threshold and spanning 18 m along the heading. The 24 m offset then pushes the
				// digits further down the runway, and start2 steps back to the units digit.
				if (char.IsLetter(c1)) {
					var width = 6096 / 1000f;
					Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f - designationHalfWidth, out var p);
					Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f + designationHalfWidth, out var p2);
					AddRunwayNumber(p, p2, c1, width);
					designationOffset += 24f;
					start2--;
				}

				var d = 0f;
				// With two digits, start2 is the units digit. It goes 5.25 m to the right (heading
				// + 90), and d is negated so the tens digit below lands 5.25 m to the left. With a
				// single digit, start2 equals end, d stays 0 and the digit is centred.
				if (start2 != end) {
					c1 = identifier[start2];
					var width2 = 6f;
					// A '1' is drawn narrower (3.6576 m) than other digits (6 m or 6.096 m).
					if (c1 == '1') {
						width2 = 3.6576f;
					}

					d = 5.25f;
					Datum.Wgs84.RhumbDestination(ref start, r.Heading,
						72.7f + designationOffset - designationHalfWidth, out var p3);
					Datum.Wgs84.RhumbDestination(ref p3, r.Heading + 90f, d, out var p4);
					Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f + designationOffset + designationHalfWidth,
						out p3);
					Datum.Wgs84.RhumbDestination(ref p3, r.Heading + 90f, d, out var p5);
					AddRunwayNumber(p4, p5, c1, width2);
					d = -d;
				}

				// Index 0 is always the first digit. It is centred or moved left depending on d
				// from the block above.
				c1 = identifier[end];
				var width3 = 6096 / 1000f;
				if (c1 == '1') {
					width3 = 3.6576f;
				}

				Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f + designationOffset - designationHalfWidth,
					out var p6);
				Datum.Wgs84.RhumbDestination(ref p6, r.Heading + 90f, d, out var p7);
				Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f + designationOffset + designationHalfWidth,
					out p6);
				Datum.Wgs84.RhumbDestination(ref p6, r.Heading + 90f, d, out var p8);
				AddRunwayNumber(p7, p8, c1, width3);
			}
		}

		private void AddRunwayNumber(Coordinate position1, Coordinate position2, char c, float width) {
			textRenderer.FetchGlyph(c, runwayDesignationFont, out var glyph);
			var width2 = runwayDesignationFontTexture.Width;
			var height = runwayDesignationFontTexture.Height;
			var points = new Coordinate[2];
			points[0] = position1;
			points[1] = position2;
			// The origin is the glyph's right/bottom corner and the width and height are negative,
			// so the glyph is sampled mirrored on both axes, that is turned 180 degrees. It then
			// reads upright to an aircraft approaching along the heading.
			var runwayNumberTexCoord = new RectangleF(glyph.Rect.Right / (float)width2,
				glyph.Rect.Bottom / (float)height, -glyph.Rect.Width / (float)width2, -glyph.Rect.Height / (float)height);
			var list = new List<PathNode<Coordinate>> {
				new PathNode<Coordinate> {
					Location = points[0]
				},
				new PathNode<Coordinate> {
					Location = points[1]
				}
			};
			// The glyph name is built from the character, for example "runway_num_7".
			var item =
				AddRunwayNumber(list, "runway_num_" + c, runwayNumberTexCoord, width);
			airportFeatures.Add(item);
		}

		/*
		 * Section 5.2.7 of ICAO Annex 14 defines all of the coordinates required to draw this
		 * marking. The heights and widths of each marking can be varied based
		 * on the width of the runway.
		 */
		private void AddRunwayTouchdownZoneMarkings(RunwayDefinition runway) {
			// num is the usable length between the two displaced thresholds and picks how many
			// touchdown pairs are left out.
			var num = runway.Length - runway.LowEnd.DisplacedThreshold - runway.HighEnd.DisplacedThreshold;
			var num2 = 9.1f;
			var num3 = 21.9f;
			// Runways narrower than 45.7 m scale stripe size and spacing by width / 47.5. For
			// example, 30 m gives 0.632, so the 21.9 m lateral spacing becomes about 13.8 m.
			if (runway.Width < 45.7f) {
				var num4 = runway.Width / 47.5f;
				num2 *= num4;
				num3 *= num4;
			}

			// num5 is the number of touchdown pairs omitted, out of four optional groups. It is 4
			// (all omitted) below the shortest band. Length bands differ depending on whether both
			// ends share a marking type.
			var num5 = 4;
			if (runway.LowEnd.Markings == runway.HighEnd.Markings) {
				if (num >= 1521f && num < 1826f) {
					num5 = 3;
				} else if (num >= 1826f && num < 2130f) {
					num5 = 2;
				} else if (num >= 2130f && num < 2435f) {
					num5 = 1;
				} else if (num > 2435f) {
					num5 = 0;
				}
			} else if (num >= 1391f && num < 1544f) {
				num5 = 3;
			} else if (num >= 1544f && num < 1697f) {
				num5 = 2;
			} else if (num >= 1697f && num <= 1848f) {
				num5 = 1;
			} else if (num > 1848f) {
				num5 = 0;
			}

			var lineLength = 22.9f;
			var num6 = 1.8f;
			var num7 = 1.5f;
			if (runway.Width < 45.7f) {
				var num8 = runway.Width / 47.5f;
				num6 *= num8;
				num7 *= num8;
			}

			// Only precision ends get touchdown zone markings.
			foreach (var runwayEndDefinition in runway.RunwayEnds) {
				if (runwayEndDefinition.Markings != RunwayMarkingType.Precision &&
				    runwayEndDefinition.Markings != RunwayMarkingType.UkPrecision) {
					continue;
				}

				// Groups sit at 150 m, then 450 m (skipping the aiming point at 300 m), 600, 750
				// and 900 m past the displaced threshold. Each later group is added only while
				// num5 is small enough.
				var num9 = runwayEndDefinition.DisplacedThreshold + 150f;
				for (var j = 0; j < 3; j++) {
					// Stripe j of a group is offset by half the spacing, half a stripe and j
					// pitches. Unscaled, that is 10.95 + 0.9 = 11.85 m, then 15.15 and 18.45 m,
					// mirrored left and right.
					var num10 = num3 * 0.5f + num6 * 0.5f + j * (num7 + num6);
					AddRunwayStripe(runway, runwayEndDefinition, num9, num10, lineLength, num6, LineType.WhiteLine);
					AddRunwayStripe(runway, runwayEndDefinition, num9, -num10, lineLength, num6, LineType.WhiteLine);
				}

				if (num5 < 4) {
					num9 += 300f;
					for (var k = 0; k < 2; k++) {
						var num11 = num3 * 0.5f + num6 * 0.5f + k * (num7 + num6);
						AddRunwayStripe(runway, runwayEndDefinition, num9, num11, lineLength, num6, LineType.WhiteLine);
						AddRunwayStripe(runway, runwayEndDefinition, num9, -num11, lineLength, num6, LineType.WhiteLine);
					}
				}

				if (num5 < 3) {
					num9 += 150f;
					for (var l = 0; l < 2; l++) {
						var num12 = num3 * 0.5f + num6 * 0.5f + l * (num7 + num6);
						AddRunwayStripe(runway, runwayEndDefinition, num9, num12, lineLength, num6, LineType.WhiteLine);
						AddRunwayStripe(runway, runwayEndDefinition, num9, -num12, lineLength, num6, LineType.WhiteLine);
					}
				}

				if (num5 < 2) {
					num9 += 150f;
					var num13 = num3 * 0.5f + num6 * 0.5f;
					AddRunwayStripe(runway, runwayEndDefinition, num9, num13, lineLength, num6, LineType.WhiteLine);
					AddRunwayStripe(runway, runwayEndDefinition, num9, -num13, lineLength, num6, LineType.WhiteLine);
				}

				// num5 of 1 or more stops before the last group at 900 m.
				if (num5 >= 1) {
					continue;
				}

				num9 += 150f;
				var num14 = num3 * 0.5f + num6 * 0.5f;
				AddRunwayStripe(runway, runwayEndDefinition, num9, num14, lineLength, num6, LineType.WhiteLine);
				AddRunwayStripe(runway, runwayEndDefinition, num9, -num14, lineLength, num6, LineType.WhiteLine);
			}
		}

		private void AddRunwayAimingPointMarkings(RunwayDefinition runway) {
			// The aiming point stripe is 45.7 m long when the usable length exceeds 1280 m,
			// otherwise 30.5 m.
			var lineLength = runway.Length - runway.LowEnd.DisplacedThreshold - runway.HighEnd.DisplacedThreshold > 1280f
				? 45.7f
				: 30.5f;
			var lineWidth = 9.1f;
			var lateralSpacing = 21.9f;
			if (runway.Width < 45.7f) {
				var scale = runway.Width / 47.5f;
				lineWidth *= scale;
				lateralSpacing *= scale;
			}

			foreach (var runwayEndDefinition in runway.RunwayEnds) {
				// An end is skipped only when it is non-precision and the runway is shorter than
				// 1280 m. Precision ends always get the aiming point.
				if (runwayEndDefinition.Markings != RunwayMarkingType.Precision &&
				    runwayEndDefinition.Markings != RunwayMarkingType.UkPrecision &&
				    runway.Length < 1280f) {
					continue;
				}

				var distance = runwayEndDefinition.DisplacedThreshold + 300f;
				var offset = lateralSpacing * 0.5f + lineWidth * 0.5f;
				AddRunwayStripe(runway, runwayEndDefinition, distance, offset, lineLength, lineWidth, LineType.WhiteLine);
				AddRunwayStripe(runway, runwayEndDefinition, distance, -offset, lineLength, lineWidth, LineType.WhiteLine);
			}
		}

		private void AddRunwayCenterLineMarkings(RunwayDefinition runway) {
			var lineLength = 36.5f;
			var stride = 60.8f;
			// Each end paints stripes toward the middle from its own threshold. For a usable
			// length of 2000 m: (1000 − 117.7) / 60.8 ≈ 14.5, so the loop runs 15 times per end.
			var count = ((runway.Length - runway.LowEnd.DisplacedThreshold - runway.HighEnd.DisplacedThreshold) * 0.5f -
			             117.7f) / stride;
			var distance = runway.LowEnd.DisplacedThreshold + 117.7f;
			var lineWidth = 0.3f;
			// Stripe width is taken from the low end's marking type only and applies to both
			// halves.
			switch (runway.LowEnd.Markings) {
				case RunwayMarkingType.Visual:
					lineWidth = 0.3f;
					break;
				case RunwayMarkingType.NonPrecision:
				case RunwayMarkingType.UkNonPrecision:
					lineWidth = 0.45f;
					break;
				case RunwayMarkingType.Precision:
				case RunwayMarkingType.UkPrecision:
					lineWidth = 0.9f;
					break;
			}

			for (var i = 0; i < count; i++) {
				AddRunwayStripe(runway, runway.LowEnd, distance, 0f, lineLength, lineWidth, LineType.WhiteLine);
				distance += stride;
			}

			// 6 + 45.7 + 66 equals 117.7, the same start offset as the low end.
			distance = runway.HighEnd.DisplacedThreshold + 6f + 45.7f + 66f;
			for (var j = 0; j < count; j++) {
				AddRunwayStripe(runway, runway.HighEnd, distance, 0f, lineLength, lineWidth, LineType.WhiteLine);
				distance += stride;
			}
		}

		private void AddRunwayStripe(RunwayDefinition runway, RunwayEndDefinition start, float x, float y,
			float length, float width, LineType lineType, float bearingOffset = 0f) {
			var location = start.Location;
			// The other end is chosen by comparing identifiers, so the two ends must have
			// different identifiers.
			var otherEnd = start.Identifier == runway.HighEnd.Identifier ? runway.LowEnd : runway.HighEnd;
			// x is measured along the bearing from this end toward the other end. y is measured at
			// bearing + 90°, so positive y lies to the right when looking down the runway.
			var bearing = MathHelperD.ToRadians(Geodesy.Bearing(start.Location.LatitudeRad,
				start.Location.LongitudeRad, otherEnd.Location.LatitudeRad, otherEnd.Location.LongitudeRad));
			var offset = MathHelperD.ToRadians((double)bearingOffset);
			Geodesy.LatLonToNormal(MathHelperD.ToRadians(location.Latitude), MathHelperD.ToRadians(location.Longitude),
				out var normal);
			Geodesy.Destination(Ellipsoid.Default, normal, x, bearing, out var stripeStart);
			normal = stripeStart;
			Geodesy.Destination(Ellipsoid.Default, normal, y, bearing + Math.PI * 0.5, out stripeStart);
			// The stripe is drawn from the offset point for length metres at bearing +
			// bearingOffset. With 90 it runs across the runway instead of along it.
			Geodesy.Destination(Ellipsoid.Default, stripeStart, length, bearing + offset, out var stripeEnd);
			Geodesy.NormalToLatLon(ref stripeStart, out var startLat, out var startLon);
			Geodesy.NormalToLatLon(ref stripeEnd, out var endLat, out var endLon);
			var list = new List<PathNode<Coordinate>> {
				new PathNode<Coordinate> {
					Location = new Coordinate(MathHelperD.ToDegrees(startLon), MathHelperD.ToDegrees(startLat))
				},
				new PathNode<Coordinate> {
					Location = new Coordinate(MathHelperD.ToDegrees(endLon), MathHelperD.ToDegrees(endLat))
				}
			};
			// Markings are stored as painted taxiway lines of the given width.
			var item = AddTaxiwayLine(list, "edge", lineType, TaxiwayLightType.None, Usage.Unknown,
				GraphEdgeDirection.None, Category.A, width, true);
			airportFeatures.Add(item);
		}

		/*
		 * Section 5.2.5 of Annex 14 defines all of the coordinates required to draw this
		 * type of marking. The stripes start 6 meters beyond the threshold.
		 */
		private void AddRunwayThresholdMarkings(RunwayDefinition runway) {
			var num = 3f;
			// A displaced threshold gets a 3 m bar across the full width. It starts at −width/2
			// and runs width metres at +90°.
			if (runway.LowEnd.DisplacedThreshold != 0f) {
				AddRunwayStripe(runway, runway.LowEnd, runway.LowEnd.DisplacedThreshold, -runway.Width * 0.5f,
					runway.Width, num, LineType.WhiteLine, 90f);
			}

			if (runway.HighEnd.DisplacedThreshold != 0f) {
				AddRunwayStripe(runway, runway.HighEnd, runway.HighEnd.DisplacedThreshold, -runway.Width * 0.5f,
					runway.Width, num, LineType.WhiteLine, 90f);
			}

			// The stripe count grows with width. Below 18 m it is 0 and no threshold stripes are
			// drawn. 45 m gives 12, that is 6 per side.
			var num2 = 0;
			if ((double)runway.Width >= 18.0) {
				num2 = 4;
			}

			if ((double)runway.Width >= 23.0) {
				num2 = 6;
			}

			if ((double)runway.Width >= 30.0) {
				num2 = 8;
			}

			if ((double)runway.Width >= 45.0) {
				num2 = 12;
			}

			if ((double)runway.Width >= 60.0) {
				num2 = 16;
			}

			var num3 = 1.75f;
			var lineLength = 45.7f;
			foreach (var runwayEndDefinition in runway.RunwayEnds) {
				if (runwayEndDefinition.Markings == RunwayMarkingType.Visual ||
				    runwayEndDefinition.Markings == RunwayMarkingType.None) {
					continue;
				}

				var num4 = runwayEndDefinition.DisplacedThreshold + 6f;
				// The first stripe centre is 1.5 × 1.75 = 2.625 m from the centre line and the
				// pitch is 3.5 m. This leaves a 3.5 m clear gap in the middle.
				var num5 = num3 * 1.5f;
				for (var i = 0; i < num2 / 2; i++) {
					AddRunwayStripe(runway, runwayEndDefinition, num4, num5, lineLength, num3, LineType.WhiteLine);
					AddRunwayStripe(runway, runwayEndDefinition, num4, -num5, lineLength, num3, LineType.WhiteLine);
					num5 += num3 * 2f;
				}
			}
		}

		internal void CreateAirportFeatures() {
			// Features are cleared first, so repeated calls rebuild rather than duplicate the
			// markings.
			airportFeatures.Clear();
			for (var i = 0; i < Runways.Count; i++) {
				if (GetObjectInfo(Runways[i]) is SceneryManagerRunway sceneryManagerRunway) {
					CreateRunwayMarkings(sceneryManagerRunway.Runway);
				}
			}

			// Painted lines are only registered with the building manager after all runway
			// markings exist.
			for (var j = airportFeatures.Count - 1; j >= 0; j--) {
				var sceneryManagerTaxiwayLine = GetObjectInfo(airportFeatures[j]) as SceneryManagerTaxiwayLine;
				if (sceneryManagerTaxiwayLine != null) {
					sceneryManagerTaxiwayLine.ModelID = buildingManager.AddPaintedLine(sceneryManagerTaxiwayLine, 0);
				}
			}
		}

		private void DestroyAirportFeatures() {
			for (var i = 0; i < airportFeatures.Count; i++) {
				DeleteObject(airportFeatures[i]);
			}

			airportFeatures.Clear();
		}

		/// <summary>
		/// Added objects are indexed by ID in allItemsArray, so capacity is ensured for ID + 1
		/// before the slot is written.
		/// </summary>
		public int AddLandingGuidanceLight(double latitude, double longitude, LightingObjectType lightingObjectType,
			float glideSlope, float orientation, string runwayIdentifier) {
			var uniqueID = UniqueIDHelper.GetUniqueID();
			var sceneryManagerLandingGuidanceLight = new SceneryManagerLandingGuidanceLight {
				ID = uniqueID,
				latitude = latitude,
				longitude = longitude,
				ObjectType = SceneryObjectType.LandingGuidanceLight,
				Name = runwayIdentifier + " Landing Guidance",
				Radius = 4f,
				Altitude = AirportElevation,
				RunwayIdentifier = runwayIdentifier,
				LightingObjectType = lightingObjectType,
				Glideslope = glideSlope,
				Orientation = orientation
			};
			EnsureAllItemsCapacity(sceneryManagerLandingGuidanceLight.ID + 1);
			allItemsArray[sceneryManagerLandingGuidanceLight.ID] = sceneryManagerLandingGuidanceLight;
			allItemsCount++;
			objects.Add(uniqueID);
			LandingGuidanceLights.Add(uniqueID);
			return uniqueID;
		}

		public int AddBeacon(double latitude, double longitude, BeconType type, string name) {
			var uniqueID = UniqueIDHelper.GetUniqueID();
			var sceneryManagerBeacon = new SceneryManagerBeacon {
				ID = uniqueID,
				latitude = latitude,
				longitude = longitude,
				ObjectType = SceneryObjectType.Beacon,
				Name = name,
				Radius = 4f,
				Altitude = AirportElevation,
				BeaconType = type
			};
			EnsureAllItemsCapacity(sceneryManagerBeacon.ID + 1);
			allItemsArray[sceneryManagerBeacon.ID] = sceneryManagerBeacon;
			allItemsCount++;
			objects.Add(uniqueID);
			Beacons.Add(uniqueID);
			return uniqueID;
		}

		internal int AddStartLocation(double latitude, double longitude, string name, string terminal,
			RampOperationType operationType, float orientation, RampSize size, RampStartType startType,
			byte equipmentTypes, GateStop[] stops) {
			var uniqueID = UniqueIDHelper.GetUniqueID();
			if (stops == null) {
				stops = new GateStop[0];
			}

			var sceneryManagerStartLocation = new SceneryManagerStartLocation {
				ID = uniqueID,
				latitude = latitude,
				longitude = longitude,
				ObjectType = SceneryObjectType.StartLocation,
				Name = name,
				Terminal = terminal,
				EquipmentTypes = equipmentTypes,
				OperationType = operationType,
				Orientation = orientation,
				Size = size,
				Radius = 4f,
				StartType = startType,
				Altitude = AirportElevation,
				Stops = stops
			};
			EnsureAllItemsCapacity(sceneryManagerStartLocation.ID + 1);
			allItemsArray[sceneryManagerStartLocation.ID] = sceneryManagerStartLocation;
			allItemsCount++;
			objects.Add(uniqueID);
			StartLocations.Add(uniqueID);
			return uniqueID;
		}

		internal int AddViewPoint(double latitude, double longitude, string name, float altitude) {
			var uniqueID = UniqueIDHelper.GetUniqueID();
			var sceneryManagerViewPoint = new SceneryManagerViewPoint {
				ID = uniqueID,
				latitude = latitude,
				longitude = longitude,
				ObjectType = SceneryObjectType.Viewpoint,
				Name = name,
				Radius = 4f,
				Altitude = altitude
			};
			EnsureAllItemsCapacity(sceneryManagerViewPoint.ID + 1);
			allItemsArray[sceneryManagerViewPoint.ID] = sceneryManagerViewPoint;
			allItemsCount++;
			objects.Add(uniqueID);
			return uniqueID;
		}

		public void UpdateTransform(int instanceID) {
			var num = instanceIDtoPackedModelIDs[instanceID];
			// −1 in instanceIDtoPackedModelIDs means the instance has no packed model. The editor
			// is still marked dirty.
			if (num != -1) {
				var sceneryManagerModelItem = packedModelsArray[num];
				Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(sceneryManagerModelItem.latitude),
					MathHelperD.ToRadians(sceneryManagerModelItem.longitude), sceneryManagerModelItem.Altitude,
					MathHelperD.ToRadians(-sceneryManagerModelItem.Orientation), 0.0, 0.0, out var value);
				// Scale is applied before the tangent frame, so it acts in model space and does
				// not scale the world placement.
				var matrixD = MatrixD.CreateScale(sceneryManagerModelItem.Scale, sceneryManagerModelItem.Scale,
					sceneryManagerModelItem.Scale);
				MatrixD.Multiply(ref matrixD, ref value, out value);
				var matrixD2 = value;
				ref var reference = ref packedModelTransforms[num];
				reference.M11 = matrixD2.M11;
				reference.M12 = matrixD2.M12;
				reference.M13 = matrixD2.M13;
				reference.M14 = matrixD2.M14;
				reference.M21 = matrixD2.M21;
				reference.M22 = matrixD2.M22;
				reference.M23 = matrixD2.M23;
				reference.M24 = matrixD2.M24;
				reference.M31 = matrixD2.M31;
				reference.M32 = matrixD2.M32;
				reference.M33 = matrixD2.M33;
				reference.M34 = matrixD2.M34;
				reference.M41 = matrixD2.M41;
				reference.M42 = matrixD2.M42;
				reference.M43 = matrixD2.M43;
				reference.M44 = matrixD2.M44;
			}

			// This runs whether or not a transform was written.
			AirportEditorControl.SetDirty();
		}

		internal void RestoreObject(object[] objects) {
		}

		private void UpdateBoundingBox(float altitude) {
			// The box spans from ground level at the minimum corner to 100 m above the given
			// altitude at the maximum corner.
			Geodesy.LatLonToWorld(Ellipsoid.Default, MaxBounds.LatitudeRad, MaxBounds.LongitudeRad, altitude + 100f,
				out var max, out _);
			Geodesy.LatLonToWorld(Ellipsoid.Default, MinBounds.LatitudeRad, MinBounds.LongitudeRad, 0.0, out var min,
				out _);
			BoundingBoxD = new BoundingBoxD(min, max);
		}

		/*
		 * Helper methods
		 */

		public static bool GetString(IDictionary<string, object> properties, string key, out string value) {
			if (properties.TryGetValue(key, out var value2)) {
				value = (string)value2;
				return true;
			}

			value = string.Empty;
			return false;
		}

		public static bool GetFloat(IDictionary<string, object> properties, string key, out float value) {
			// value is −1 whenever the key is missing or its value does not parse.
			value = -1;
			if (properties.TryGetValue(key, out var value2)) {
				// JSON numbers arrive as long or double. Any other value is cast to string before
				// parsing.
				if (value2 is long num) {
					value = num;
				} else if (value2 is double value3) {
					value = (float)value3;
				} else {
					if (float.TryParse((string)value2, NumberStyles.Float | NumberStyles.AllowThousands,
						    CultureInfo.InvariantCulture, out value)) {
						return true;
					}

					return false;
				}

				return true;
			}

			return false;
		}

		public static bool GetInt(IDictionary<string, object> properties, string key, out int value) {
			value = -1;
			if (properties.TryGetValue(key, out var value2)) {
				if (value2 is long) {
					value = (int)(long)value2;
				} else if (value2 is double) {
					// A double is truncated toward zero, so 2.9 gives 2.
					value = (int)(double)value2;
				} else {
					if (int.TryParse((string)value2, out value)) {
						return true;
					}

					return false;
				}

				return true;
			}

			return false;
		}

		public static bool ContainsSupportedProperty(IDictionary<string, object> properties, string key) {
			// The table is built on first use and shared by all instances. Values match
			// case-insensitively.
			if (supportedProperties == null) {
				supportedProperties = new Dictionary<string, string[]> {
					{
						"aeroway",
						new[] {
							"terminal",
							"control tower",
							"hangar",
							"control_center",
							"tower"
						}
					}
				};
			}

			if (GetString(properties, key, out var value) && supportedProperties.TryGetValue(key, out var array)) {
				for (var i = 0; i < array.Length; i++) {
					if (string.Compare(value, array[i], ignoreCase: true) == 0) {
						return true;
					}
				}
			}

			return false;
		}

		public static bool ContainsProperty(IDictionary<string, object> properties, string key, string value) {
			if (GetString(properties, key, out var value2) &&
			    string.Compare(value2, value, ignoreCase: true) == 0) {
				return true;
			}

			return false;
		}

		public void SaveJson(string name, FeatureCollection featuresToMerge = null,
			AirportFileSource source = AirportFileSource.Database) {
			// Items are grouped by ObjectType. Any type without a save branch throws, so a new
			// object type needs a branch here.
			var data = new FeatureCollection();
			var groups =
				from x in allItemsArray
				where x != null
				group x by x.ObjectType;
			SaveAirportProperties(data);

			foreach (var items in groups) {
				var key = items.Key;
				if (key == SceneryObjectType.BuildingColumn) {
					SaveBuildings(items, data);
				} else if (key == SceneryObjectType.Viewpoint) {
					SaveViewPoints(items, data);
				} else if (key == SceneryObjectType.Model) {
					SaveModels(items, data);
				} else if (key == SceneryObjectType.StartLocation) {
					SaveStartLocations(items, data);
				} else if (key == SceneryObjectType.Pavement) {
					SavePavements(items, data);
				} else if (key == SceneryObjectType.AirportBoundary) {
					SaveBoundary(items, data);
				} else if (key == SceneryObjectType.Runway) {
					SaveRunways(items, data);
				} else if (key == SceneryObjectType.TaxiLine) {
					SaveTaxilines(items, data);
				} else if (key == SceneryObjectType.Beacon) {
					SaveBeacon(items, data);
				} else if (key == SceneryObjectType.LandingGuidanceLight) {
					SaveLandingGuidanceLight(items, data);
				} else {
					throw new Exception("Type not saved!");
				}
			}

			// Merged features and features that were loaded but not understood are added after the
			// editor's own objects.
			if (featuresToMerge != null) {
				foreach (var feature in featuresToMerge.Features) {
					data.Features.Add(feature);
				}
			}

			foreach (var feature in unknownFeaturesList) {
				data.Features.Add(feature);
			}
			var text = JsonConvert.SerializeObject(data);
			// The Database source writes the UTF-8 text to the cache under name and returns
			// without writing a file or manifest.
			if (source == AirportFileSource.Database) {
				using (var stream = new MemoryStream()) {
					var bytes = System.Text.Encoding.UTF8.GetBytes(text);
					stream.Write(bytes, 0, bytes.Length);
					stream.Seek(0L, SeekOrigin.Begin);
					cache.Write(name, stream, string.Empty, DateTimeOffset.UtcNow);
					return;
				}
			}

			var directoryName = System.IO.Path.GetDirectoryName(name);
			if (!Directory.Exists(directoryName)) {
				Directory.CreateDirectory(directoryName);
			}

			File.WriteAllText(name, text);
			if (Manifest != null) {
				// The manifest is saved next to the data file with ".geojson" replaced by ".json",
				// and its Date is set to local time.
				var outPath = name.Replace(".geojson", ".json");
				Manifest.Date = DateTime.Now;
				var directoryName2 = System.IO.Path.GetDirectoryName(outPath);
				if (!FileSystem.DirectoryExists(directoryName2)) {
					try {
						FileSystem.CreateDirectory(directoryName2);
					} catch (Exception) {
						// ignored
					}
				}

				Serializer.SerializeJsonToFile_NewtonSoft(outPath, Manifest);
			}
		}

		private void SaveBeacon(IGrouping<SceneryObjectType, SceneryManagerItemBase> items,
			FeatureCollection collection) {
			foreach (var sceneryManagerItemBase in items) {
				if (sceneryManagerItemBase.ObjectType != SceneryObjectType.Beacon) {
					continue;
				}

				var sceneryManagerBeacon = sceneryManagerItemBase as SceneryManagerBeacon;
				// A beacon loaded from a file keeps its original properties and Id. This means
				// properties the editor does not edit are written back, and the dictionary entry
				// is replaced with the rebuilt feature.
				if (!loadedFeaturesDictionary.TryGetValue(sceneryManagerItemBase.ID, out var feature)) {
					feature = new Feature(new Point(new Position(sceneryManagerItemBase.latitude,
						sceneryManagerItemBase.longitude)));
				} else {
					feature = new Feature(
						new Point(new Position(sceneryManagerItemBase.latitude, sceneryManagerItemBase.longitude)),
						feature.Properties, feature.Id);
					loadedFeaturesDictionary[sceneryManagerItemBase.ID] = feature;
				}

				feature.Properties["name"] = sceneryManagerBeacon.Name;
				feature.Properties["ele"] = sceneryManagerBeacon.Altitude;
				var renleLixGeojsonProperties = new RenleLixGeojsonProperties {
					ObjectType = sceneryManagerBeacon.ObjectType
				};
				feature.Properties["renlelix"] = renleLixGeojsonProperties;
				var renleLixBeaconGeojsonProperties = new RenleLixBeaconGeojsonProperties {
					BeaconType = sceneryManagerBeacon.BeaconType
				};
				feature.Properties["renlelix_beacon"] = renleLixBeaconGeojsonProperties;
				collection.Features.Add(feature);
			}
		}
	}
}
