/*
 * Turns each runway's end positions into painted markings: designator glyphs, threshold bars and
 * stripes, touchdown zone and aiming point stripes, and centre line dashes. Every marking is a
 * two-node line placed geodesically from a runway end, and its feature ID goes into
 * airportFeatures, which CreateAirportFeatures clears, refills through CreateRunwayMarkings and
 * then hands to buildingManager to build painted line models. The same partial class registers
 * beacons, landing guidance lights, start locations and view points in allItemsArray, indexed by
 * their unique ID. It reads typed values out of GeoJSON property dictionaries and writes every
 * stored item back out as a GeoJSON FeatureCollection, either to the cache or to a file with a
 * manifest.
 */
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
			// The text renderer, font and glyph texture are created once and kept in fields, so
			// later calls reuse them.
			if (textRenderer == null) {
				textRenderer = new TextRenderer(
					InfiniteRunwayGame.Instance.GraphicsDevice,
					96,
					32,
					128,
					256
				);
				// Fetching every digit and the C, L and R letters up front loads all designator
				// glyphs before any texture coordinates are worked out.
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
				// The texture of the last glyph fetched ('R') is kept. AddRunwayNumber divides
				// every glyph rectangle by this texture's width and height.
				runwayDesignationFontTexture = glyph.Texture;
			}

			foreach (var r in runway.RunwayEnds) {
				var threshold = r.Location;
				// start is the threshold moved along the end's heading by its displaced threshold
				// distance. Every designator position below is measured from it.
				Datum.Wgs84.RhumbDestination(ref threshold, r.Heading, r.DisplacedThreshold,
					out var start);
				var identifier = r.Identifier;
				var firstDigitIndex = 0;
				// Only the last character is checked, and at most one character is removed.
				var charIndex = identifier.Length - 1;
				if (!Runway.VALID_RUNWAY_ID_CHARS.Contains(identifier[charIndex])) {
					identifier = identifier.Remove(charIndex);
					charIndex = identifier.Length - 1;
				}

				// An identifier left empty by that removal gets no designator for this end.
				if (identifier.Length <= 0) {
					continue;
				}

				var designatorChar = identifier[charIndex];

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
				// The designator block spans 18 m along the heading, so each part reaches 9 m
				// either side of its centre mark.
				float designationWidth = 18;
				var designationHalfWidth = 0.5f * designationWidth;
				// A trailing letter sits alone, centred on the 72.7 m mark past the displaced
				// threshold and spanning 18 m along the heading. The 24 m offset then pushes the
				// digits further down the runway, and charIndex steps back to the units digit.
				if (char.IsLetter(designatorChar)) {
					// 6096 / 1000 gives a glyph width of 6.096 m.
					var letterWidth = 6096 / 1000f;
					// With no displaced threshold, the letter runs from 63.7 m to 81.7 m past the
					// threshold.
					Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f - designationHalfWidth, out var letterStart);
					Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f + designationHalfWidth, out var letterEnd);
					AddRunwayNumber(letterStart, letterEnd, designatorChar, letterWidth);
					// After this step the digits are centred on 96.7 m, running from 87.7 m to
					// 105.7 m.
					designationOffset += 24f;
					charIndex--;
				}

				var lateralOffset = 0f;
				// With two digits, charIndex is the units digit. It goes 5.25 m to the right (heading
				// + 90), and lateralOffset is negated so the tens digit below lands 5.25 m to the left. With a
				// single digit, charIndex equals firstDigitIndex, lateralOffset stays 0 and the digit is centred.
				if (charIndex != firstDigitIndex) {
					designatorChar = identifier[charIndex];
					// The units digit is 6 m wide, or 3.6576 m when it is a narrow '1'.
					var unitsDigitWidth = 6f;
					if (designatorChar == '1') {
						unitsDigitWidth = 3.6576f;
					}

					lateralOffset = 5.25f;
					// Each end of the digit is first found on the centre line, then moved
					// sideways. Example, "27" with no letter: the '7' runs from 63.7 m to 81.7 m,
					// 5.25 m right of the centre line.
					Datum.Wgs84.RhumbDestination(ref start, r.Heading,
						72.7f + designationOffset - designationHalfWidth, out var unitsCenterLinePoint);
					Datum.Wgs84.RhumbDestination(ref unitsCenterLinePoint, r.Heading + 90f, lateralOffset, out var unitsStart);
					Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f + designationOffset + designationHalfWidth,
						out unitsCenterLinePoint);
					Datum.Wgs84.RhumbDestination(ref unitsCenterLinePoint, r.Heading + 90f, lateralOffset, out var unitsEnd);
					AddRunwayNumber(unitsStart, unitsEnd, designatorChar, unitsDigitWidth);
					lateralOffset = -lateralOffset;
				}

				// Index 0 is always the first digit. It is centred or moved left depending on lateralOffset
				// from the block above.
				designatorChar = identifier[firstDigitIndex];
				// The leading digit is 6.096 m wide, unlike the 6 m units digit, and narrows to
				// 3.6576 m for '1'.
				var firstDigitWidth = 6096 / 1000f;
				if (designatorChar == '1') {
					firstDigitWidth = 3.6576f;
				}

				// Worked example "09L": 'L' is centred at 63.7–81.7 m, '9' at 87.7–105.7 m and
				// 5.25 m right, '0' at the same distances and 5.25 m left.
				Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f + designationOffset - designationHalfWidth,
					out var firstDigitCenterLinePoint);
				Datum.Wgs84.RhumbDestination(ref firstDigitCenterLinePoint, r.Heading + 90f, lateralOffset, out var firstDigitStart);
				Datum.Wgs84.RhumbDestination(ref start, r.Heading, 72.7f + designationOffset + designationHalfWidth,
					out firstDigitCenterLinePoint);
				Datum.Wgs84.RhumbDestination(ref firstDigitCenterLinePoint, r.Heading + 90f, lateralOffset, out var firstDigitEnd);
				AddRunwayNumber(firstDigitStart, firstDigitEnd, designatorChar, firstDigitWidth);
			}
		}

		/// <summary>
		/// Adds one designator glyph as a two-node path from position1 to position2, with a texture
		/// rectangle cut from the shared glyph texture.
		/// </summary>
		private void AddRunwayNumber(Coordinate position1, Coordinate position2, char c, float width) {
			textRenderer.FetchGlyph(c, runwayDesignationFont, out var glyph);
			var textureWidth = runwayDesignationFontTexture.Width;
			var textureHeight = runwayDesignationFontTexture.Height;
			var points = new Coordinate[2];
			points[0] = position1;
			points[1] = position2;
			// The rectangle starts at the glyph's right and bottom edges and has negative width
			// and height, so the glyph is mapped reversed on both axes. Example: Right 64 and
			// Width 32 in a 256-wide texture give X 0.25 and Width -0.125.
			var runwayNumberTexCoord = new RectangleF(glyph.Rect.Right / (float)textureWidth,
				glyph.Rect.Bottom / (float)textureHeight, -glyph.Rect.Width / (float)textureWidth, -glyph.Rect.Height / (float)textureHeight);
			var nodes = new List<PathNode<Coordinate>> {
				new PathNode<Coordinate> {
					Location = points[0]
				},
				new PathNode<Coordinate> {
					Location = points[1]
				}
			};
			// The overload returns the new feature's ID. Recording it in airportFeatures lets
			// DestroyAirportFeatures delete it later.
			var featureId =
				AddRunwayNumber(nodes, "runway_num_" + c, runwayNumberTexCoord, width);
			airportFeatures.Add(featureId);
		}

		/*
		 * Section 5.2.7 of ICAO Annex 14 defines all of the coordinates required to draw this
		 * marking. The heights and widths of each marking can be varied based
		 * on the width of the runway.
		 */
		private void AddRunwayTouchdownZoneMarkings(RunwayDefinition runway) {
			// usableLength is the usable length between the two displaced thresholds and picks how many
			// touchdown pairs are left out.
			var usableLength = runway.Length - runway.LowEnd.DisplacedThreshold - runway.HighEnd.DisplacedThreshold;
			var num2 = 9.1f;
			// Runways narrower than 45.7 m scale the lateral spacing by width / 47.5. For example,
			// 30 m wide gives a scale of about 0.632 and a spacing of about 13.8 m.
			var lateralSpacing = 21.9f;
			if (runway.Width < 45.7f) {
				var scale = runway.Width / 47.5f;
				num2 *= scale;
				lateralSpacing *= scale;
			}

			// omittedPairs is the number of touchdown pairs omitted, out of four optional groups. It is 4
			// (all omitted) below the shortest band. Length bands differ depending on whether both
			// ends share a marking type.
			var omittedPairs = 4;
			// Example with matching end markings: a usable length of 2000 m falls in the 1826–2130
			// band and gives omittedPairs 2. Mismatched ends use lower bands, so the same 2000 m
			// gives 0.
			if (runway.LowEnd.Markings == runway.HighEnd.Markings) {
				if (usableLength >= 1521f && usableLength < 1826f) {
					omittedPairs = 3;
				} else if (usableLength >= 1826f && usableLength < 2130f) {
					omittedPairs = 2;
				} else if (usableLength >= 2130f && usableLength < 2435f) {
					omittedPairs = 1;
				} else if (usableLength > 2435f) {
					omittedPairs = 0;
				}
			} else if (usableLength >= 1391f && usableLength < 1544f) {
				omittedPairs = 3;
			} else if (usableLength >= 1544f && usableLength < 1697f) {
				omittedPairs = 2;
			} else if (usableLength >= 1697f && usableLength <= 1848f) {
				omittedPairs = 1;
			} else if (usableLength > 1848f) {
				omittedPairs = 0;
			}

			// The stripe length stays 22.9 m. Only the stripe width and the gap between stripes
			// shrink with narrow runways.
			var lineLength = 22.9f;
			var lineWidth = 1.8f;
			var lineGap = 1.5f;
			if (runway.Width < 45.7f) {
				var scale = runway.Width / 47.5f;
				lineWidth *= scale;
				lineGap *= scale;
			}

			// Touchdown zone stripes go only on ends marked Precision or UkPrecision. Other ends
			// get none, whatever omittedPairs is.
			foreach (var runwayEndDefinition in runway.RunwayEnds) {
				if (runwayEndDefinition.Markings != RunwayMarkingType.Precision &&
				    runwayEndDefinition.Markings != RunwayMarkingType.UkPrecision) {
					continue;
				}

				// Groups sit at 150 m, then 450 m (skipping the aiming point at 300 m), 600, 750
				// and 900 m past the displaced threshold. Each later group is added only while
				// omittedPairs is small enough.
				var distance = runwayEndDefinition.DisplacedThreshold + 150f;
				// The 150 m group is always drawn with three stripes per side. Unscaled offsets
				// from the centre line are 11.85, 15.15 and 18.45 m, mirrored to the left.
				for (var j = 0; j < 3; j++) {
					var stripeOffset = lateralSpacing * 0.5f + lineWidth * 0.5f + j * (lineGap + lineWidth);
					AddRunwayStripe(runway, runwayEndDefinition, distance, stripeOffset, lineLength, lineWidth, LineType.WhiteLine);
					AddRunwayStripe(runway, runwayEndDefinition, distance, -stripeOffset, lineLength, lineWidth, LineType.WhiteLine);
				}

				// The second group, at 450 m, has two stripes per side.
				if (omittedPairs < 4) {
					distance += 300f;
					for (var k = 0; k < 2; k++) {
						var stripeOffset = lateralSpacing * 0.5f + lineWidth * 0.5f + k * (lineGap + lineWidth);
						AddRunwayStripe(runway, runwayEndDefinition, distance, stripeOffset, lineLength, lineWidth, LineType.WhiteLine);
						AddRunwayStripe(runway, runwayEndDefinition, distance, -stripeOffset, lineLength, lineWidth, LineType.WhiteLine);
					}
				}

				// The third group, at 600 m, also has two stripes per side.
				if (omittedPairs < 3) {
					distance += 150f;
					for (var l = 0; l < 2; l++) {
						var stripeOffset = lateralSpacing * 0.5f + lineWidth * 0.5f + l * (lineGap + lineWidth);
						AddRunwayStripe(runway, runwayEndDefinition, distance, stripeOffset, lineLength, lineWidth, LineType.WhiteLine);
						AddRunwayStripe(runway, runwayEndDefinition, distance, -stripeOffset, lineLength, lineWidth, LineType.WhiteLine);
					}
				}

				// The 750 m group has a single stripe on each side.
				if (omittedPairs < 2) {
					distance += 150f;
					var stripeOffset = lateralSpacing * 0.5f + lineWidth * 0.5f;
					AddRunwayStripe(runway, runwayEndDefinition, distance, stripeOffset, lineLength, lineWidth, LineType.WhiteLine);
					AddRunwayStripe(runway, runwayEndDefinition, distance, -stripeOffset, lineLength, lineWidth, LineType.WhiteLine);
				}

				// omittedPairs of 1 or more stops before the last group at 900 m.
				if (omittedPairs >= 1) {
					continue;
				}

				// Reached only when omittedPairs is 0. It adds the single-stripe group at 900 m.
				distance += 150f;
				var lastGroupOffset = lateralSpacing * 0.5f + lineWidth * 0.5f;
				AddRunwayStripe(runway, runwayEndDefinition, distance, lastGroupOffset, lineLength, lineWidth, LineType.WhiteLine);
				AddRunwayStripe(runway, runwayEndDefinition, distance, -lastGroupOffset, lineLength, lineWidth, LineType.WhiteLine);
			}
		}

		private void AddRunwayAimingPointMarkings(RunwayDefinition runway) {
			// A usable length over 1280 m between the displaced thresholds gives 45.7 m aiming
			// point stripes. Otherwise they are 30.5 m.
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
				// An end is skipped only when it is not a precision end and the full runway
				// length, not the usable length, is under 1280 m.
				if (runwayEndDefinition.Markings != RunwayMarkingType.Precision &&
				    runwayEndDefinition.Markings != RunwayMarkingType.UkPrecision &&
				    runway.Length < 1280f) {
					continue;
				}

				var distance = runwayEndDefinition.DisplacedThreshold + 300f;
				// Unscaled, each 9.1 m wide stripe is centred 10.95 + 4.55 = 15.5 m from the
				// centre line, 300 m past the displaced threshold.
				var offset = lateralSpacing * 0.5f + lineWidth * 0.5f;
				AddRunwayStripe(runway, runwayEndDefinition, distance, offset, lineLength, lineWidth, LineType.WhiteLine);
				AddRunwayStripe(runway, runwayEndDefinition, distance, -offset, lineLength, lineWidth, LineType.WhiteLine);
			}
		}

		private void AddRunwayCenterLineMarkings(RunwayDefinition runway) {
			var lineLength = 36.5f;
			var stride = 60.8f;
			// Each end dashes half the usable length, less the first 117.7 m, at a 60.8 m pitch.
			// Example: a usable length of 3000 m gives (1500 − 117.7) / 60.8 ≈ 22.7.
			var count = ((runway.Length - runway.LowEnd.DisplacedThreshold - runway.HighEnd.DisplacedThreshold) * 0.5f -
			             117.7f) / stride;
			// The loops below run while i < count, so a fractional count rounds up: 22.7 gives 23
			// dashes from each end. A count of zero or less gives none.
			var distance = runway.LowEnd.DisplacedThreshold + 117.7f;
			var lineWidth = 0.3f;
			// The dash width comes from the low end's marking type alone and is used for both
			// halves. Any type not listed keeps 0.3 m.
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

			// 6 + 45.7 + 66 adds up to the same 117.7 m start used for the low end.
			distance = runway.HighEnd.DisplacedThreshold + 6f + 45.7f + 66f;
			for (var j = 0; j < count; j++) {
				AddRunwayStripe(runway, runway.HighEnd, distance, 0f, lineLength, lineWidth, LineType.WhiteLine);
				distance += stride;
			}
		}

		/// <summary>
		/// Places one straight stripe: x metres along the runway from the given end, y metres to
		/// its right (negative y goes left), then length metres along the runway bearing turned by
		/// bearingOffset degrees.
		/// </summary>
		private void AddRunwayStripe(RunwayDefinition runway, RunwayEndDefinition start, float x, float y,
			float length, float width, LineType lineType, float bearingOffset = 0f) {
			var location = start.Location;
			// The other end is picked by comparing identifiers: an end that matches HighEnd points
			// toward LowEnd, and anything else points toward HighEnd.
			var otherEnd = start.Identifier == runway.HighEnd.Identifier ? runway.LowEnd : runway.HighEnd;
			var bearing = MathHelperD.ToRadians(Geodesy.Bearing(start.Location.LatitudeRad,
				start.Location.LongitudeRad, otherEnd.Location.LatitudeRad, otherEnd.Location.LongitudeRad));
			var offset = MathHelperD.ToRadians((double)bearingOffset);
			Geodesy.LatLonToNormal(MathHelperD.ToRadians(location.Latitude), MathHelperD.ToRadians(location.Longitude),
				out var normal);
			// The along-runway step is taken first. The next line makes its result the starting
			// point for the sideways step.
			Geodesy.Destination(Ellipsoid.Default, normal, x, bearing, out var stripeStart);
			normal = stripeStart;
			Geodesy.Destination(Ellipsoid.Default, normal, y, bearing + Math.PI * 0.5, out stripeStart);
			// The stripe's far end is measured from the point after the sideways step, so every
			// stripe is a segment starting at (x, y).
			Geodesy.Destination(Ellipsoid.Default, stripeStart, length, bearing + offset, out var stripeEnd);
			Geodesy.NormalToLatLon(ref stripeStart, out var startLat, out var startLon);
			Geodesy.NormalToLatLon(ref stripeEnd, out var endLat, out var endLon);
			var nodes = new List<PathNode<Coordinate>> {
				new PathNode<Coordinate> {
					Location = new Coordinate(MathHelperD.ToDegrees(startLon), MathHelperD.ToDegrees(startLat))
				},
				new PathNode<Coordinate> {
					Location = new Coordinate(MathHelperD.ToDegrees(endLon), MathHelperD.ToDegrees(endLat))
				}
			};
			// Each stripe is stored as a taxiway-style line feature named "edge" with the given
			// width. Its ID joins airportFeatures so it can be built and deleted with the other
			// markings.
			var featureId = AddTaxiwayLine(nodes, "edge", lineType, TaxiwayLightType.None, Usage.Unknown,
				GraphEdgeDirection.None, Category.A, width, true);
			airportFeatures.Add(featureId);
		}

		/*
		 * Section 5.2.5 of Annex 14 defines all of the coordinates required to draw this
		 * type of marking. The stripes start 6 meters beyond the threshold.
		 */
		private void AddRunwayThresholdMarkings(RunwayDefinition runway) {
			// The 3 m transverse bar is drawn only when an end's displaced threshold is non-zero.
			// bearingOffset 90 turns it across the runway, from the left edge (−width/2) through
			// the full width.
			var barWidth = 3f;
			if (runway.LowEnd.DisplacedThreshold != 0f) {
				AddRunwayStripe(runway, runway.LowEnd, runway.LowEnd.DisplacedThreshold, -runway.Width * 0.5f,
					runway.Width, barWidth, LineType.WhiteLine, 90f);
			}

			if (runway.HighEnd.DisplacedThreshold != 0f) {
				AddRunwayStripe(runway, runway.HighEnd, runway.HighEnd.DisplacedThreshold, -runway.Width * 0.5f,
					runway.Width, barWidth, LineType.WhiteLine, 90f);
			}

			// Each width step overwrites the count, so the widest step reached wins. Example: 40 m
			// wide gives 8 stripes, and anything under 18 m gives none.
			var stripeCount = 0;
			if ((double)runway.Width >= 18.0) {
				stripeCount = 4;
			}

			if ((double)runway.Width >= 23.0) {
				stripeCount = 6;
			}

			if ((double)runway.Width >= 30.0) {
				stripeCount = 8;
			}

			if ((double)runway.Width >= 45.0) {
				stripeCount = 12;
			}

			if ((double)runway.Width >= 60.0) {
				stripeCount = 16;
			}

			var lineWidth = 1.75f;
			var lineLength = 45.7f;
			// Visual and None ends get no threshold stripes. Every other marking type does.
			foreach (var runwayEndDefinition in runway.RunwayEnds) {
				if (runwayEndDefinition.Markings == RunwayMarkingType.Visual ||
				    runwayEndDefinition.Markings == RunwayMarkingType.None) {
					continue;
				}

				var distance = runwayEndDefinition.DisplacedThreshold + 6f;
				// Stripe centres start 2.625 m from the centre line and step 3.5 m outward. With 8
				// stripes they sit at 2.625, 6.125, 9.625 and 13.125 m on each side.
				var offset = lineWidth * 1.5f;
				for (var i = 0; i < stripeCount / 2; i++) {
					AddRunwayStripe(runway, runwayEndDefinition, distance, offset, lineLength, lineWidth, LineType.WhiteLine);
					AddRunwayStripe(runway, runwayEndDefinition, distance, -offset, lineLength, lineWidth, LineType.WhiteLine);
					offset += lineWidth * 2f;
				}
			}
		}

		/// <summary>
		/// Rebuilds all generated runway markings. It must run after the runways exist, and the
		/// painted line models are made only once every marking feature has been added.
		/// </summary>
		internal void CreateAirportFeatures() {
			airportFeatures.Clear();
			for (var i = 0; i < Runways.Count; i++) {
				if (GetObjectInfo(Runways[i]) is SceneryManagerRunway sceneryManagerRunway) {
					CreateRunwayMarkings(sceneryManagerRunway.Runway);
				}
			}

			// Only SceneryManagerTaxiwayLine entries get a painted line model, and its ID is
			// stored back on the item.
			for (var j = airportFeatures.Count - 1; j >= 0; j--) {
				var sceneryManagerTaxiwayLine = GetObjectInfo(airportFeatures[j]) as SceneryManagerTaxiwayLine;
				if (sceneryManagerTaxiwayLine != null) {
					sceneryManagerTaxiwayLine.ModelID = buildingManager.AddPaintedLine(sceneryManagerTaxiwayLine, 0);
				}
			}
		}

		/// <summary>
		/// Deletes every recorded marking object before emptying the list, so none remain in the
		/// scene.
		/// </summary>
		private void DestroyAirportFeatures() {
			for (var i = 0; i < airportFeatures.Count; i++) {
				DeleteObject(airportFeatures[i]);
			}

			airportFeatures.Clear();
		}

		/// <summary>
		/// Gets a new unique ID, places the light at the airport elevation and stores it in
		/// allItemsArray at that ID. It also adds the ID to objects and LandingGuidanceLights.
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
			// Capacity ID + 1 makes the index ID valid before the write below.
			EnsureAllItemsCapacity(sceneryManagerLandingGuidanceLight.ID + 1);
			allItemsArray[sceneryManagerLandingGuidanceLight.ID] = sceneryManagerLandingGuidanceLight;
			allItemsCount++;
			objects.Add(uniqueID);
			LandingGuidanceLights.Add(uniqueID);
			return uniqueID;
		}

		/// <summary>
		/// Registers a beacon the same way, at the airport elevation, and also lists it in Beacons.
		/// </summary>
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
			// A null stops array is replaced by an empty one, so Stops is never null on the stored
			// item.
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

		/// <summary>
		/// Unlike the other Add methods, this one uses the given altitude and adds the ID to no
		/// type-specific list.
		/// </summary>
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

		/// <summary>
		/// Rebuilds the world matrix of a packed model instance from its latitude, longitude,
		/// altitude, orientation and uniform scale. Either way the editor is marked dirty.
		/// </summary>
		public void UpdateTransform(int instanceID) {
			// An index of −1 means the instance has no packed model. No transform is written then,
			// but the editor is still marked dirty.
			var packedModelIndex = instanceIDtoPackedModelIDs[instanceID];
			if (packedModelIndex != -1) {
				var sceneryManagerModelItem = packedModelsArray[packedModelIndex];
				Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(sceneryManagerModelItem.latitude),
					MathHelperD.ToRadians(sceneryManagerModelItem.longitude), sceneryManagerModelItem.Altitude,
					MathHelperD.ToRadians(-sceneryManagerModelItem.Orientation), 0.0, 0.0, out var transform);
				var scaleMatrix = MatrixD.CreateScale(sceneryManagerModelItem.Scale, sceneryManagerModelItem.Scale,
					sceneryManagerModelItem.Scale);
				// The scale matrix is the left operand, so it is applied before the tangent-frame
				// rotation and translation.
				MatrixD.Multiply(ref scaleMatrix, ref transform, out transform);
				var worldTransform = transform;
				// Taking a ref to the array element writes the sixteen values into the stored
				// transform in place.
				ref var packedTransform = ref packedModelTransforms[packedModelIndex];
				packedTransform.M11 = worldTransform.M11;
				packedTransform.M12 = worldTransform.M12;
				packedTransform.M13 = worldTransform.M13;
				packedTransform.M14 = worldTransform.M14;
				packedTransform.M21 = worldTransform.M21;
				packedTransform.M22 = worldTransform.M22;
				packedTransform.M23 = worldTransform.M23;
				packedTransform.M24 = worldTransform.M24;
				packedTransform.M31 = worldTransform.M31;
				packedTransform.M32 = worldTransform.M32;
				packedTransform.M33 = worldTransform.M33;
				packedTransform.M34 = worldTransform.M34;
				packedTransform.M41 = worldTransform.M41;
				packedTransform.M42 = worldTransform.M42;
				packedTransform.M43 = worldTransform.M43;
				packedTransform.M44 = worldTransform.M44;
			}

			AirportEditorControl.SetDirty();
		}

		internal void RestoreObject(object[] objects) {
		}

		/// <summary>
		/// The maximum corner is raised 100 m above the given altitude, and the minimum corner sits
		/// at altitude 0.
		/// </summary>
		private void UpdateBoundingBox(float altitude) {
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
			// A missing key returns false with an empty string. A stored value is cast straight to
			// string.
			if (properties.TryGetValue(key, out var rawValue)) {
				value = (string)rawValue;
				return true;
			}

			value = string.Empty;
			return false;
		}

		/// <summary>
		/// Stored long and double values are converted directly. Any other value is treated as a
		/// string and parsed with the invariant culture, allowing thousands separators, so
		/// "1,250.5" reads as 1250.5.
		/// </summary>
		public static bool GetFloat(IDictionary<string, object> properties, string key, out float value) {
			value = -1;
			if (properties.TryGetValue(key, out var rawValue)) {
				if (rawValue is long longValue) {
					value = longValue;
				} else if (rawValue is double doubleValue) {
					value = (float)doubleValue;
				} else {
					// A failed parse returns false with value 0. The −1 default is left only when
					// the key is missing.
					if (float.TryParse((string)rawValue, NumberStyles.Float | NumberStyles.AllowThousands,
						    CultureInfo.InvariantCulture, out value)) {
						return true;
					}

					return false;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Works like GetFloat, but a double is truncated, so 3.9 becomes 3. Strings are parsed
		/// with the current culture.
		/// </summary>
		public static bool GetInt(IDictionary<string, object> properties, string key, out int value) {
			value = -1;
			if (properties.TryGetValue(key, out var rawValue)) {
				if (rawValue is long) {
					value = (int)(long)rawValue;
				} else if (rawValue is double) {
					value = (int)(double)rawValue;
				} else {
					if (int.TryParse((string)rawValue, out value)) {
						return true;
					}

					return false;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// The lookup table is built lazily on first use. Example: key "aeroway" with the value
		/// "Hangar" matches case-insensitively and returns true, while any key other than "aeroway"
		/// returns false.
		/// </summary>
		public static bool ContainsSupportedProperty(IDictionary<string, object> properties, string key) {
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

			if (GetString(properties, key, out var value) && supportedProperties.TryGetValue(key, out var supportedValues)) {
				for (var i = 0; i < supportedValues.Length; i++) {
					if (string.Compare(value, supportedValues[i], ignoreCase: true) == 0) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// True only when the key exists and its string value equals value, ignoring case.
		/// </summary>
		public static bool ContainsProperty(IDictionary<string, object> properties, string key, string value) {
			if (GetString(properties, key, out var propertyValue) &&
			    string.Compare(propertyValue, value, ignoreCase: true) == 0) {
				return true;
			}

			return false;
		}

		public void SaveJson(string name, FeatureCollection featuresToMerge = null,
			AirportFileSource source = AirportFileSource.Database) {
			// Items are grouped by ObjectType, and each group is written by its own Save method.
			// Airport properties are written before any group.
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
					// Any object type without a branch here throws, so each new SceneryObjectType
					// needs a Save method here.
					throw new Exception("Type not saved!");
				}
			}

			// Extra features passed in are appended after the saved items, followed by the stored
			// unknown features, so they are written out again.
			if (featuresToMerge != null) {
				foreach (var feature in featuresToMerge.Features) {
					data.Features.Add(feature);
				}
			}

			foreach (var feature in unknownFeaturesList) {
				data.Features.Add(feature);
			}
			var json = JsonConvert.SerializeObject(data);
			// For the database source the JSON goes to the cache as UTF-8, and the method returns
			// without writing a file or a manifest.
			if (source == AirportFileSource.Database) {
				using (var stream = new MemoryStream()) {
					var bytes = System.Text.Encoding.UTF8.GetBytes(json);
					stream.Write(bytes, 0, bytes.Length);
					// The stream is rewound to the start so cache.Write reads the bytes just
					// written.
					stream.Seek(0L, SeekOrigin.Begin);
					cache.Write(name, stream, string.Empty, DateTimeOffset.UtcNow);
					return;
				}
			}

			var directoryName = System.IO.Path.GetDirectoryName(name);
			if (!Directory.Exists(directoryName)) {
				Directory.CreateDirectory(directoryName);
			}

			File.WriteAllText(name, json);
			if (Manifest != null) {
				// The manifest goes beside the data file, with ".geojson" replaced by ".json", and
				// its Date is set to the save time. A failure to create its directory is ignored.
				var outPath = name.Replace(".geojson", ".json");
				Manifest.Date = DateTime.Now;
				var manifestDirectoryName = System.IO.Path.GetDirectoryName(outPath);
				if (!FileSystem.DirectoryExists(manifestDirectoryName)) {
					try {
						FileSystem.CreateDirectory(manifestDirectoryName);
					} catch (Exception) {
						// ignored
					}
				}

				Serializer.SerializeJsonToFile_NewtonSoft(outPath, Manifest);
			}
		}

		/// <summary>
		/// Writes one point feature per beacon. Its geometry is built from the item's latitude and
		/// longitude, and its properties hold the name, elevation, object type and beacon type.
		/// </summary>
		private void SaveBeacon(IGrouping<SceneryObjectType, SceneryManagerItemBase> items,
			FeatureCollection collection) {
			foreach (var sceneryManagerItemBase in items) {
				if (sceneryManagerItemBase.ObjectType != SceneryObjectType.Beacon) {
					continue;
				}

				var sceneryManagerBeacon = sceneryManagerItemBase as SceneryManagerBeacon;
				// A feature loaded earlier under the same ID is rebuilt with the current position
				// but keeps its properties and ID. The rebuilt feature replaces the old one in
				// loadedFeaturesDictionary.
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
