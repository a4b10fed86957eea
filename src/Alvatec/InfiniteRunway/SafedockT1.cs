/*
 * Draws a docking guidance display for one instrument instance from the user aircraft's nose-wheel
 * position relative to a stop point whose latitude, longitude and orientation come from
 * per-instance registered states. Create registers those states and seeds the scrolling arrow
 * positions. Each frame, Update reads them, projects the nose wheel and a second reference point
 * 100 m behind the stop along the orientation, and measures the distance to the stop and the
 * cross-track offset. Depending on that distance it shows scrolling arrows, a distance readout
 * with a lateral position marker, or a STOP/OK message. The STOP-to-OK timer lives in the
 * per-instance state and is reset whenever the aircraft leaves the stop zone.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public static class SafedockT1
	{
		/// <summary>
		/// Per-instance state indexed by the integer value of the InstrumentHandle, so handles must
		/// be below 2048.
		/// </summary>
		static State[] states = new State[2048];
		struct State
		{
			public string Name;
			internal StateHandle LatitudeState;
			internal StateHandle LongitudeState;
			internal StateHandle OrientationState;
			internal StateHandle GateNameState;
			public float timeDocked;
			public float[] positions;
		};

		/// <summary>
		/// Update writes these three fields only while the nose wheel is within 10 m of the stop
		/// point and otherwise leaves the previous values.
		/// </summary>
		public static Alvatec.Framework.Vector3D noseWheelNormalPos;
		public static Alvatec.Framework.Vector3D refEndNormalPos;
		public static Alvatec.Framework.Vector3D refStartNormalPos;

		public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height)
		{
			rc.DrawRectangle(0f, 0f, width, height, new Microsoft.Xna.Framework.Color(0x10, 0x10, 0x10), Microsoft.Xna.Framework.Color.Transparent, 1.0f, 0.0f, 0.0f, 0.0f, 0.0f);

			int fontDejaVuSansCondensedBold9 = rc.GetFont("DejaVuSansCondensed-Bold", 9);
			int fontDejaVuSansCondensedBold11 = rc.GetFont("DejaVuSansCondensed-Bold", 11);
			int fontDejaVuSansCondensedBold7 = rc.GetFont("DejaVuSansCondensed-Bold", 8);
			int fontDejaVuSansCondensedBold6 = rc.GetFont("DejaVuSansCondensed-Bold", 8);
			int fontDejaVuSansCondensedBold8 = rc.GetFont("DejaVuSansCondensed-Bold", 8);

			Color textDark = new Color(0xDB, 0x6D, 0x00);

			ref State state = ref states[(int)handle];

			double latitude;
			StateManager.GetValue(state.LatitudeState, out latitude);

			double longitude;
			StateManager.GetValue(state.LongitudeState, out longitude);

			double orientation;
			StateManager.GetValue(state.OrientationState, out orientation);

			string gateName;
			StateManager.GetValue(state.GateNameState, out gateName);

			// Stays at MaxValue when there is no user aircraft, which sends control into the arrow
			// branch below.
			double nosewheeldistance = double.MaxValue;
			double leftRightOffsetM = double.MaxValue;
			double groundSpeedKts = 0;

			if (UserAircraft.Instance == null)
			{
				rc.DrawString(gateName, 0, 0, width, height, fontDejaVuSansCondensedBold9, textDark, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			}
			else
			{
				Coordinate acPosition = UserAircraft.Instance.State.Location;
				// Projects the aircraft location along heading + 180° by the Z of the first
				// wheel's attachment point (read as a BEPUWheel) to get the nose-wheel position.
				float noseWheelZ = ((UserAircraft.Instance.AircraftPhysics.Wheels[0]) as Physics.BEPU.BEPUWheel).AttachmentPoint.Z;
				Geodesy.Destination(acPosition.LatitudeRad, acPosition.LongitudeRad, noseWheelZ, MathHelper.ToRadians(180.0f + UserAircraft.Instance.State.HeadingTrue), out double noseWheelLat, out double noseWheelLon);
				double refEndS = 100.0;
				// Second reference point 100 m from the stop point along orientation + 180°, so
				// start and end define the centreline for the cross-track offset.
				Geodesy.Destination(MathHelperD.ToRadians(latitude), MathHelperD.ToRadians(longitude), refEndS, MathHelperD.ToRadians(180.0 + orientation), out double endLatRad, out double endLonRad);

				Vector3D noseWheelNormalPos = default(Vector3D);
				Geodesy.LatLonToNormal(noseWheelLat, noseWheelLon, out noseWheelNormalPos);

				Vector3D refEndNormalPos = default(Vector3D);
				Geodesy.LatLonToNormal(endLatRad, endLonRad, out refEndNormalPos);

				Vector3D refStartNormalPos = default(Vector3D);
				Geodesy.LatLonToNormal(MathHelperD.ToRadians(latitude), MathHelperD.ToRadians(longitude), out refStartNormalPos);

				nosewheeldistance = Geodesy.Distance(Ellipsoid.Default, noseWheelNormalPos, refStartNormalPos);
				double lengthM = Geodesy.Distance(Ellipsoid.Default, noseWheelNormalPos, refEndNormalPos);
				// Signed offset of the nose wheel from the start-to-end line; its sign picks the
				// side of the red arrow drawn below.
				leftRightOffsetM = Geodesy.CrossTrackDistance(Ellipsoid.Default, ref refStartNormalPos, ref refEndNormalPos, ref noseWheelNormalPos);

				// A nose wheel more than 100 m from the end but under 100 m from the start has
				// passed the stop point, so it counts as zero; e.g. 2 m past gives 2 m to start
				// and about 102 m to end, so the distance becomes 0.
				if (lengthM > refEndS && nosewheeldistance < refEndS)
				{
					nosewheeldistance = 0;
				}

				if (nosewheeldistance < 10)
				{
					SafedockT1.noseWheelNormalPos = noseWheelNormalPos;
					SafedockT1.refStartNormalPos = refStartNormalPos;
					SafedockT1.refEndNormalPos = refEndNormalPos;
				}

				groundSpeedKts = UserAircraft.Instance.State.GroundSpeedKts;
			}

			int textureSectionHeight = height / 4;
			Rectangle topRect = new Rectangle(0, 5, width, textureSectionHeight / 2);

			// Three display modes: beyond 30 m scrolling arrows, under 0.2 m STOP then OK,
			// otherwise the distance readout and position marker.
			double arrowDistance = 30.0;
			if (nosewheeldistance > arrowDistance)
			{
				if (UserAircraft.Instance != null)
				{
					rc.DrawString(UserAircraft.Instance.AircraftDataModel.ShortName, 0, 0, width, height / 4, fontDejaVuSansCondensedBold9, textDark, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
				}

				Rectangle arrowsBounds = new Rectangle(0, topRect.Bottom + 5, width, height - topRect.Height);
				DrawArrows(ref state, rc, gameTime.ElapsedGameTime.TotalSeconds, arrowsBounds);

				state.timeDocked = 0f;

				return;
			}
			else if (nosewheeldistance < 0.2)
			{
				// Time spent within 0.2 m accumulates here; after more than 5 s the display
				// switches from STOP to OK, and any frame outside the zone resets it.
				state.timeDocked += (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (state.timeDocked > 5f)
				{
					rc.DrawString("OK", 0, 0, width, height / 4, fontDejaVuSansCondensedBold9, textDark, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
					return;
				}
				
				rc.DrawString("STOP", 0, 0, width, height / 4, fontDejaVuSansCondensedBold11, Microsoft.Xna.Framework.Color.Red, TextFormatFlags.HCenter | TextFormatFlags.VCenter);

				float thickness = 2;
				rc.DrawRectangle(thickness, thickness, width - (thickness * 2), (height / 4) - (thickness * 2), Microsoft.Xna.Framework.Color.Transparent, Microsoft.Xna.Framework.Color.Red, thickness, 6, 6, 6, 6);
				return;
			}
			else
			{
				state.timeDocked = 0f;
			}


			Rectangle centerRect = new Rectangle(0, topRect.Bottom, width, textureSectionHeight / 2);

			string displayText = string.Empty;
			// Above 4 kt ground speed the top line warns SLOW; otherwise it shows the aircraft
			// short name.
			if (groundSpeedKts > 4)
			{
				displayText = "SLOW";
			}
			else
			{
				displayText = UserAircraft.Instance.AircraftDataModel.ShortName;
			}

			rc.DrawString(displayText, topRect.X, topRect.Y, topRect.Width, topRect.Height, fontDejaVuSansCondensedBold7, textDark, TextFormatFlags.HCenter | TextFormatFlags.VCenter);

			if (nosewheeldistance > 3)
			{
				string formattedDistance = string.Empty;
				// Meters to feet rounded to a whole number, e.g. 2.5 m gives about 8.2 ft and so
				// "8ft".
				formattedDistance = string.Format("{0}ft", Math.Round(FlightSimUtils.ConvertMetersToFeet((float)nosewheeldistance)));

				rc.DrawString(formattedDistance, centerRect.X, centerRect.Y, centerRect.Width, centerRect.Height, fontDejaVuSansCondensedBold6, textDark, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			}
			else
			{
				string formattedDistance = string.Empty;
				formattedDistance = string.Format("{0}ft", Math.Round(FlightSimUtils.ConvertMetersToFeet((float)nosewheeldistance)));

				rc.DrawString(formattedDistance, centerRect.X, centerRect.Y, centerRect.Width, centerRect.Height, fontDejaVuSansCondensedBold6, textDark, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			}

			if (nosewheeldistance < arrowDistance)
			{
				double maxDistance = 1.5;
				Rectangle bottomRect = new Rectangle(0, centerRect.Bottom + 6, width, (height - (centerRect.Bottom + 5)));


				// Distance scales over a 35 m range and offset over 1.5 m; e.g. 15 m in a 100 px
				// tall area gives yPos 43, and a 0.75 m offset on a 200 px width moves the marker
				// 100 px left of centre. yPos is clamped to the area height where used, xPos is
				// not.
				double yPos = Math.Round(nosewheeldistance / 35 * bottomRect.Height);
				double xPos = Math.Round(leftRightOffsetM / maxDistance * bottomRect.Width);

				const float lineOffsetY = 10.0f;
				const float lineOffsetX = 0.0f;

				int xLength = width / 2;
				int xOffset = (width - xLength) / 2;

				rc.DrawLine(new Vector2(lineOffsetX + xOffset, height / 4 + lineOffsetY), new Vector2(lineOffsetX + width - xOffset, height / 4 + lineOffsetY), textDark, 4);

				double marginBetweenTicks = 0;
				// The centre bar grows down from the top of the bottom area to yPos, so it is
				// longer the farther the aircraft is.
				rc.DrawLine(new Vector2(lineOffsetX + bottomRect.Width / 2, bottomRect.Y), new Vector2(lineOffsetX + bottomRect.Width / 2, bottomRect.Top + (float)Math.Min(bottomRect.Height, yPos) - (float)marginBetweenTicks), textDark, 8);

				float lineX = bottomRect.Center.X - (float)xPos;
				float lineY = bottomRect.Top + (float)Math.Min(bottomRect.Height, yPos) - (float)marginBetweenTicks + 3;
				float size = 8;

				// Chevron with a short stem below it, at the bar's end, shifted sideways by the
				// cross-track offset.
				rc.BeginPath();
				rc.MoveTo(lineX - size, lineY + size);
				rc.LineTo(lineX, lineY);
				rc.LineTo(lineX + size, lineY + size);
				rc.Stroke(textDark, 2);

				rc.BeginPath();
				rc.MoveTo(lineX, lineY + 1);
				rc.LineTo(lineX, lineY + (size * 1.5f));
				rc.Stroke(textDark, 4);


				// ±0.02 m dead band: outside it a red chevron appears on the left for positive
				// offsets or the right for negative ones.
				if (leftRightOffsetM > 0.02)
				{
					Vector2 arrowPos1 = new Vector2(xLength / 4 + lineOffsetX, height / 4 + 20);

					rc.BeginPath();
					rc.MoveTo(arrowPos1.X - 4, arrowPos1.Y - 4);
					rc.LineTo(arrowPos1.X - 1, arrowPos1.Y);
					rc.LineTo(arrowPos1.X - 4, arrowPos1.Y + 4);
					rc.Stroke(Microsoft.Xna.Framework.Color.Red, 2);
					rc.ClosePath(false);
				}
				else if (leftRightOffsetM < -0.02)
				{
					Vector2 arrowPos2 = new Vector2(width - xLength / 4 - lineOffsetX, height / 4 + 20);

					rc.BeginPath();
					rc.MoveTo(arrowPos2.X + 4, arrowPos2.Y - 4);
					rc.LineTo(arrowPos2.X + 1, arrowPos2.Y);
					rc.LineTo(arrowPos2.X + 4, arrowPos2.Y + 4);
					rc.Stroke(Microsoft.Xna.Framework.Color.Red, 2);
					rc.ClosePath(false);
				}
			}
		}

		/// <summary>
		/// Moves each arrow group up at 10 px per second inside a clip; a group more than 10 px
		/// above the top restarts at the bottom. A group seeded at 0 wraps on its first frame,
		/// since the bounds start at least 10 px down.
		/// </summary>
		static void DrawArrows(ref State state, Alvatec.Framework.RenderingContext rc, double dt, Microsoft.Xna.Framework.Rectangle arrowsBounds)
		{
			rc.PushClip(arrowsBounds);

			for (int i = 0; i < state.positions.Length; i++)
			{
				DrawArrow(rc, new Vector2(arrowsBounds.Center.X, (float)Math.Round(state.positions[i])));
				state.positions[i] -= (float)dt * 10;
				if (state.positions[i] < arrowsBounds.Y - 10)
				{
					state.positions[i] = arrowsBounds.Bottom;
				}
			}

			rc.Pop();
		}

		/// <summary>
		/// Three upward chevrons, 7 px to each side, stacked 5 px apart below the position; each
		/// translation is popped before the next.
		/// </summary>
		private static void DrawArrow(Alvatec.Framework.RenderingContext rc, Vector2 position)
		{
			int offset = 0;

			for (int i = 0; i < 3; i++)
			{
				rc.PushTranslation((float)(position.X), (float)(position.Y + offset));
				int size = 7;

				rc.BeginPath();
				rc.MoveTo(-size, size);
				rc.LineTo(0, 0);
				rc.LineTo(size, size);
				rc.Stroke(new Microsoft.Xna.Framework.Color(0xDB, 0x6D, 0x00), 2);

				rc.Pop();
				offset += 5;
			}
		}

		public static void Destroy(InstrumentHandle handle)
		{
		}

		/// <summary>
		/// Must run before Update for the handle: it seeds the arrow positions and registers the
		/// stop-point states under the instance name, defaulting to 0 and an empty gate name.
		/// </summary>
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{
			states[(int)handle].Name = name;
			states[(int)handle].positions = new float[] { 0.0f, 50.0f };
			states[(int)handle].LatitudeState = StateManager.Register(name + "/latitude", 0.0);
			states[(int)handle].LongitudeState = StateManager.Register(name + "/longitude", 0.0);
			states[(int)handle].OrientationState = StateManager.Register(name + "/orientation", 0.0);
			states[(int)handle].GateNameState = StateManager.Register(name + "/gate_name", string.Empty);
		}
	}
}
