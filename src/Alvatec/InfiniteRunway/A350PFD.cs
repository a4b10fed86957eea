/*
 * Drives a glass-cockpit display with a flight display, a map, flap and gear panels and a vertical
 * profile. Create registers the state entries for one instance and resolves its power inputs.
 * Update reads those entries each frame, works out power and boot time, and resolves the shared
 * simulator handles and fonts when they are not yet set. Render draws four 768-pixel sections from
 * that data. Each instance lives in a slot of the static states table picked by its
 * InstrumentHandle, while the StateHandle fields, fonts, mask texture, scratch StringBuilder and
 * flight-plan cache are static and shared by all instances. Update must run before the first
 * Render because fonts are only loaded there, and Destroy returns the shared handles to Invalid so
 * the next Update resolves them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Every instance is a slot in states, reached by casting its InstrumentHandle to int. The
	/// StateHandle, font, texture and flight-plan fields below are static, so all instances read
	/// and write the same ones.
	/// </summary>
	public static class A350PFD
	{
		/// <summary>
		/// Registers the instance's on, booted, ADIRU, map range and map mode entries with name as
		/// the prefix, then resolves one voltage and one amp-draw handle per input name. Map range
		/// starts at 10 and map mode at NAV. Any earlier flight-plan cache is dropped for every
		/// instance, and LastFPLUpdateTime is set to -1 so the first compass pass with ADIRU valid
		/// sees a different stamp and parses the route again, unless the stamp read from the state
		/// is also -1.
		/// </summary>
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{
			states[(int)handle].Name = name;

			states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
			states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
			states[(int)handle].ADIRUState = StateManager.Register(name + "/adiru_state", false);

			// Both arrays get one slot per input. An empty inputs array gives zero-length arrays,
			// and CheckPowerStatus then sees a voltage of 0 and keeps the display off.
			states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
			states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

			for (int i = 0; i < inputs.Length; i++)
			{
				var s = inputs[i];

				// Inputs are looked up with GetHandle rather than registered here, so their
				// entries are expected to exist already. Only the voltage handles are read in this
				// class.
				states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(s + "/voltage");
				states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(s + "/amp_draw");
			}

			// The mask texture is loaded once and kept in a static field for every later instance.
			// Destroy leaves it in place.
			if (attitudeMask == null)
			{
				attitudeMask = InfiniteRunwayGame.Instance.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("UI/A320_Mask");
			}

			// Clearing the shared cache hides the route on both the map and the vertical profile
			// until RenderCompass parses it again.
			fplLatitudes = null;
			fplLongitudes = null;
			fplNames = null;
			states[(int)handle].LastFPLUpdateTime = -1;
			// Range 10 is the starting map range, and the profile's distance axis and the compass
			// rings both scale to it.
			states[(int)handle].MapRangeState = StateManager.Register(name + "/map_range", 10);
			states[(int)handle].MapModeState = StateManager.Register(name + "/map_mode", (int)MapMode.NAV);
		}

		/// <summary>
		/// Takes the highest voltage among the inputs, not their sum, as the supply. Above 23 the
		/// unit is on: on the off-to-on edge BootTime goes back to 0, and AmpDraw is set to 2. At
		/// 23 or below, IsOn and IsBooted both become false and the method returns early. For
		/// example, inputs of 0 and 28 give a voltage of 28, so one live bus is enough to power the
		/// display.
		/// </summary>
		private static void CheckPowerStatus(ref State state)
		{
			bool voltageOnTemp = false;

			// Starting the running maximum at 0 means negative readings count as no voltage.
			float voltage = 0;

			for (int i = 0; i < state.InputVoltageHandle.Length; i++)
			{
				float v;
				// GetValue fills v on each pass, and Math.Max keeps the largest value seen so far.
				StateManager.GetValue(state.InputVoltageHandle[i], out v);
				voltage = Math.Max(v, voltage);
			}

			state.Voltage = voltage;

			// The comparison is strict, so exactly 23 still counts as unpowered.
			if (state.Voltage > 23)
			{
				voltageOnTemp = true;
			}

			if (!voltageOnTemp)
			{
				state.IsOn = false;
				state.IsBooted = false;
				return;
			}
			else
			{
				// Only the edge from off to on resets BootTime. While the unit stays on, the timer
				// keeps the value that Update adds to each frame.
				if (!state.IsOn)
				{
					state.BootTime = 0;
					state.IsOn = true;
				}
				state.AmpDraw = 2;
			}

			// Once booted, BootTime is pinned at float.MaxValue, which is past every boot
			// threshold in Render. IsBooted comes from the booted entry read in Update, and this
			// method never sets it to true itself.
			if (state.IsBooted)
			{
				state.BootTime = float.MaxValue;
				return;
			}
		}

		/// <summary>
		/// Handles to simulator-wide state entries, shared by every instance. They start as
		/// Invalid, Update resolves them all in one batch, and Destroy sets them back to Invalid.
		/// Each reader below checks for Invalid before reading and keeps a zero default otherwise.
		/// </summary>
		static StateHandle speedOfSoundState = StateHandle.Invalid;
		static StateHandle seaLevelAirDensityState = StateHandle.Invalid;
		static StateHandle airDensityState = StateHandle.Invalid;
		static StateHandle localTimeState = StateHandle.Invalid;

		static StateHandle bankState = StateHandle.Invalid;
		static StateHandle pitchState = StateHandle.Invalid;
		static StateHandle airspeedState = StateHandle.Invalid;
		static StateHandle machSpeedState = StateHandle.Invalid;
		static StateHandle courseState = StateHandle.Invalid;
		static StateHandle groundspeedState = StateHandle.Invalid;
		static StateHandle altitudeState = StateHandle.Invalid;
		static StateHandle altitudeAGLState = StateHandle.Invalid;
		static StateHandle verticalSpeedState = StateHandle.Invalid;
		static StateHandle turnRateState = StateHandle.Invalid;
		static StateHandle headingState = StateHandle.Invalid;
		static StateHandle trueAirspeedState = StateHandle.Invalid;
		static StateHandle oatState = StateHandle.Invalid;
		static StateHandle latitudeState = StateHandle.Invalid;
		static StateHandle longitudeState = StateHandle.Invalid;
		static StateHandle airspeedChangeRateState = StateHandle.Invalid;

		static StateHandle landingGearState = StateHandle.Invalid;
		static StateHandle landingGearLeverState = StateHandle.Invalid;

		static StateHandle isOnGroundState = StateHandle.Invalid;
		static StateHandle mmoState = StateHandle.Invalid;
		static StateHandle vmoState = StateHandle.Invalid;
		static StateHandle vsState = StateHandle.Invalid;
		static StateHandle vs0State = StateHandle.Invalid;
		static StateHandle vnoState = StateHandle.Invalid;
		static StateHandle vneState = StateHandle.Invalid;
		static StateHandle bestglideState = StateHandle.Invalid;
		static StateHandle vfeState = StateHandle.Invalid;
		static StateHandle vxState = StateHandle.Invalid;
		static StateHandle vyState = StateHandle.Invalid;
		static StateHandle flightplanUpdateTimeState = StateHandle.Invalid;
		static StateHandle flightPlanRouteState = StateHandle.Invalid;
		static StateHandle flightPlanCoordinates = StateHandle.Invalid;
		static StateHandle flightPlanNextWptNameState = StateHandle.Invalid;
		static StateHandle flightPlanNextWptIndexState = StateHandle.Invalid;

		static StateHandle fuelLeftState = StateHandle.Invalid;
		static StateHandle fuelRightState = StateHandle.Invalid;
		static StateHandle fuelCapacityLeftState = StateHandle.Invalid;
		static StateHandle fuelCapacityRightState = StateHandle.Invalid;
		static StateHandle fuelLevelLeftState = StateHandle.Invalid;
		static StateHandle fuelLevelRightState = StateHandle.Invalid;

		static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
		static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
		static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
		static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
		static StateHandle autopilotOnState = StateHandle.Invalid;
		static StateHandle autopilotSpeedTargetState = StateHandle.Invalid;
		static StateHandle autopilotSpeedModeState = StateHandle.Invalid;
		static StateHandle autopilotSpeedOnState = StateHandle.Invalid;
		static StateHandle autopilotNavOnState = StateHandle.Invalid;

		static StateHandle gpsDistanceToNextState = StateHandle.Invalid;
		static StateHandle gpsDesiredTrackState = StateHandle.Invalid;
		static StateHandle gpsCrossTrackDistanceState = StateHandle.Invalid;
		static StateHandle gpsBearingState = StateHandle.Invalid;
		static StateHandle gpsLatitudeState = StateHandle.Invalid;
		static StateHandle gpsLongitudeState = StateHandle.Invalid;
		static StateHandle gpsAltitudeState = StateHandle.Invalid;
		static StateHandle gpsETEToNextState = StateHandle.Invalid;

		static StateHandle nav1NameState = StateHandle.Invalid;
		static StateHandle nav1BearingState = StateHandle.Invalid;
		static StateHandle nav1GlideslopeAngleState = StateHandle.Invalid;
		static StateHandle nav1LocalizerAngleState = StateHandle.Invalid;
		static StateHandle nav1CourseState = StateHandle.Invalid;
		static StateHandle nav1LatitudeState = StateHandle.Invalid;
		static StateHandle nav1LongitudeState = StateHandle.Invalid;
		static StateHandle nav1AltitudeState = StateHandle.Invalid;
		static StateHandle nav1DistanceState = StateHandle.Invalid;
		static StateHandle nav1FrequencyState = StateHandle.Invalid;

		static StateHandle windVelocityState = StateHandle.Invalid;
		static StateHandle windDirectionState = StateHandle.Invalid;

		/// <summary>
		/// Fixed table of per-instance state indexed by (int)InstrumentHandle, so a handle of 2048
		/// or more is out of range. State is a struct, so every method takes it by ref; writes then
		/// land in the table rather than in a copy.
		/// </summary>
		static State[] states = new State[2048];

		/// <summary>
		/// Per-instance values: the power and boot flags mirrored to state entries, the map range
		/// and mode read each frame, the last flight-plan update stamp seen, and the ADIRU flag
		/// that Render sets from the boot time.
		/// </summary>
		struct State
		{
			public string Name;
			public bool IsOn;
			public double BootTime;
			public bool IsBooted;
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			/// <summary>
			/// Compared with the flight plan's update stamp in RenderCompass. A difference triggers
			/// a reparse of the shared waypoint cache.
			/// </summary>
			public long LastFPLUpdateTime;
			public NavSource NavSource;
			/// <summary>
			/// Map range read from the map_range entry each frame. It scales the compass rings, the
			/// route and the profile's distance axis.
			/// </summary>
			public int Range;
			/// <summary>
			/// Raw int from the map_mode entry, cast to MapMode in RenderCompass. ARC and PLAN
			/// select the large rose, and every other value selects the small centered rose.
			/// </summary>
			public int MapMode;
			StateHandle mapRangeState;
			StateHandle mapModeState;
			public StateHandle MapRangeState { readonly get => mapRangeState; internal set => mapRangeState = value; }
			public StateHandle MapModeState { readonly get => mapModeState; internal set => mapModeState = value; }
			StateHandle[] inputVoltageHandle;
			StateHandle[] inputAmpDrawHandle;
			public StateHandle[] InputVoltageHandle { readonly get => inputVoltageHandle; internal set => inputVoltageHandle = value; }
			public StateHandle[] InputAmpDrawHandle { readonly get => inputAmpDrawHandle; internal set => inputAmpDrawHandle = value; }
			float ampDraw;
			float voltage;
			public float AmpDraw { readonly get => ampDraw; internal set => ampDraw = value; }
			public float Voltage { readonly get => voltage; internal set => voltage = value; }
			StateHandle adiruState;
			/// <summary>
			/// Update reads this from ADIRUState, then Render overwrites it from BootTime, and
			/// every instrument drawn afterwards uses it to choose between live data and red
			/// failure flags. Render does not write it back to the state entry.
			/// </summary>
			public bool ADIRU;
			public StateHandle ADIRUState { readonly get => adiruState; internal set => adiruState = value; }
		}

		/// <summary>
		/// Flight-plan waypoints in degrees with their names, filled together by RenderCompass so
		/// the three arrays share length and index. DrawVerticalDisplaySection reads them too. They
		/// are static, so all instances share one route.
		/// </summary>
		private static double[] fplLatitudes, fplLongitudes;
		private static string[] fplNames;

		/// <summary>
		/// Pulls the instance's flags and map settings from the state manager, recomputes power and
		/// writes IsOn back. It also resolves shared handles and fonts when they are missing. While
		/// the unit is on, the boot timer advances by the frame's elapsed seconds; while it is off,
		/// the boot flags are cleared and published.
		/// </summary>
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			ref var state = ref states[(int)handle];

			// IsOn must be read before CheckPowerStatus because that method compares against it to
			// detect the off-to-on edge. An outside write of false to the on entry while voltage
			// is present therefore restarts the boot sequence from 0.
			StateManager.GetValue(state.IsOnState, out state.IsOn);
			StateManager.GetValue(state.IsBootedState, out state.IsBooted);
			StateManager.GetValue(state.MapRangeState, out state.Range);
			StateManager.GetValue(state.MapModeState, out state.MapMode);
			StateManager.GetValue(state.ADIRUState, out state.ADIRU);
			CheckPowerStatus(ref state);

			// The on entry reflects the voltage check rather than any outside request, because it
			// is written back after CheckPowerStatus.
			StateManager.SetValue(state.IsOnState, state.IsOn);

			// Two handles stand in for the whole batch. After Destroy both are Invalid, so every
			// lookup below runs again. If GetHandle keeps returning Invalid for either path, the
			// batch repeats on every frame.
			if (bankState == StateHandle.Invalid || flightPlanNextWptNameState == StateHandle.Invalid)
			{
				bankState = StateManager.GetHandle("aircraft/0/bank");
				pitchState = StateManager.GetHandle("aircraft/0/pitch");
				airspeedState = StateManager.GetHandle("aircraft/0/indicated_airspeed");
				machSpeedState = StateManager.GetHandle("aircraft/0/mach_speed");
				courseState = StateManager.GetHandle("aircraft/0/course");
				groundspeedState = StateManager.GetHandle("aircraft/0/groundspeed");
				trueAirspeedState = StateManager.GetHandle("aircraft/0/true_airspeed");
				altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
				altitudeAGLState = StateManager.GetHandle("aircraft/0/altitude_agl");
				verticalSpeedState = StateManager.GetHandle("aircraft/0/vertical_speed");
				turnRateState = StateManager.GetHandle("aircraft/0/turn_rate");
				headingState = StateManager.GetHandle("aircraft/0/heading_magnetic");
				oatState = StateManager.GetHandle("aircraft/0/oat");
				latitudeState = StateManager.GetHandle("aircraft/0/latitude");
				longitudeState = StateManager.GetHandle("aircraft/0/longitude");
				airspeedChangeRateState = StateManager.GetHandle("aircraft/0/airspeed_change_rate");
				isOnGroundState = StateManager.GetHandle("aircraft/0/is_on_ground");
				mmoState = StateManager.GetHandle("aircraft/0/configuration/mmo");
				vmoState = StateManager.GetHandle("aircraft/0/configuration/vmo");
				vsState = StateManager.GetHandle("aircraft/0/configuration/vs");
				vs0State = StateManager.GetHandle("aircraft/0/configuration/vs0");
				vnoState = StateManager.GetHandle("aircraft/0/configuration/vno");
				vneState = StateManager.GetHandle("aircraft/0/configuration/vne");
				bestglideState = StateManager.GetHandle("aircraft/0/configuration/bestglide");
				vfeState = StateManager.GetHandle("aircraft/0/configuration/vmo");
				vxState = StateManager.GetHandle("aircraft/0/configuration/vmo");
				vyState = StateManager.GetHandle("aircraft/0/configuration/vmo");

				// The atmosphere handles feed the conversion from a Mach target to an indicated
				// speed in RenderAirspeedIndicator.
				localTimeState = StateManager.GetHandle("simulator/time_local");
				speedOfSoundState = StateManager.GetHandle("atmosphere/speed_of_sound");
				seaLevelAirDensityState = StateManager.GetHandle("atmosphere/sea_level_air_density");
				airDensityState = StateManager.GetHandle("atmosphere/air_density");
				// The flight-plan handles feed the route cache, the next-waypoint readouts and the
				// index that picks the highlighted waypoint.
				flightplanUpdateTimeState = StateManager.GetHandle("aircraft/0/flightplan/last_update_time");
				flightPlanRouteState = StateManager.GetHandle("aircraft/0/flightplan/route");
				flightPlanCoordinates = StateManager.GetHandle("aircraft/0/flightplan/coordinates");
				flightPlanNextWptNameState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_name");
				flightPlanNextWptIndexState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_index");
				fuelLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_remaining");
				fuelRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_remaining");
				fuelCapacityLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_capacity");
				fuelCapacityRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_capacity");
				fuelLevelLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_level");
				fuelLevelRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_level");
				autopilotAltitudeTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/target");
				autopilotHeadingTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/target");
				autopilotSpeedTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/target");
				autopilotSpeedModeState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/mode");
				autopilotAltitudeOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/on");
				autopilotHeadingOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/on");
				autopilotSpeedOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/on");
				autopilotNavOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/nav/on");
				autopilotOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/on");
				gpsDesiredTrackState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/desired_track");
				gpsCrossTrackDistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/xtrack_distance");
				gpsBearingState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/bearing");
				gpsLatitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/latitude");
				gpsLongitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/longitude");
				gpsAltitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/location/altitude");
				gpsDistanceToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/distance_to_next");
				gpsETEToNextState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/ete_to_next");

				// The nav1 handles feed the deviation scales, the nav1 text box, the course
				// pointer and the nav-source branch of the compass.
				nav1NameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/name");
				nav1CourseState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/course");
				nav1BearingState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/bearing");
				nav1GlideslopeAngleState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/vertical_deflection");
				nav1LocalizerAngleState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/horizontal_deflection");
				nav1LatitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/latitude");
				nav1LongitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/longitude");
				nav1AltitudeState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/location/altitude");
				nav1DistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/distance");
				nav1FrequencyState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/frequency");
				windVelocityState = StateManager.GetHandle("environment/wind_velocity");
				windDirectionState = StateManager.GetHandle("environment/wind_direction_true");
				landingGearState = StateManager.GetHandle("aircraft/0/systems/landing_gear/state");
				landingGearLeverState = StateManager.GetHandle("aircraft/0/systems/landing_gear/lever_state");
			}

			// A font6 of 0 marks the fonts as not yet loaded. They are static, so only the first
			// instance's rendering context loads them, and every Render call relies on them having
			// been loaded here.
			if (font6 == 0)
			{
				font6 = rc.GetFont("B612-Regular", 6);
				font7 = rc.GetFont("B612-Regular", 7);
				font8 = rc.GetFont("B612-Regular", 8);
				font10 = rc.GetFont("B612-Regular", 10);
				font11 = rc.GetFont("B612-Regular", 11);
				font12 = rc.GetFont("B612-Regular", 12);
				font13 = rc.GetFont("B612-Regular", 13);
				font14 = rc.GetFont("B612-Regular", 14);
				font16 = rc.GetFont("B612-Regular", 16);
				font18 = rc.GetFont("B612-Regular", 18);
				font22 = rc.GetFont("B612-Regular", 22);

				fontRenleLix12 = rc.GetFont("RenleLix", 12);

				fontDejaVuSansCondensedBold10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
			}

			// When off, the boot state is reset and published and the timer does not advance.
			// Render then shows only the cleared background.
			if (!states[(int)handle].IsOn)
			{
				state.IsBooted = false;
				state.BootTime = 0;
				StateManager.SetValue(state.IsBootedState, state.IsBooted);
				return;
			}

			// BootTime is counted in seconds. Render tests it at 2, 15 and 25 seconds, and the
			// vertical profile at 20. Once booted it is float.MaxValue, and adding a frame's
			// seconds keeps it far beyond every threshold.
			state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
		}

		/// <summary>
		/// Font ids returned by RenderingContext.GetFont, shared by all instances. The value 0 in
		/// font6 means they are still unloaded.
		/// </summary>
		private static int font6;
		private static int font7;
		private static int font8;
		private static int font10;
		private static int font11;
		private static int font12;
		private static int font13;
		private static int font14;
		private static int font16;
		private static int font18;
		private static int font22;
		private static int fontDejaVuSansCondensedBold10;
		private static int fontRenleLix12;
		/// <summary>
		/// Image drawn over the attitude sky and ground. It is loaded once in Create.
		/// </summary>
		private static Microsoft.Xna.Framework.Graphics.Texture2D attitudeMask;

		/// <summary>
		/// Draws the background, and for a powered unit either the boot splash or the four
		/// sections. Section offsets are fixed at 768 pixels whatever the width and height:
		/// attitude at (0,0), map at (768,0), flaps and gear at (0,768) and the vertical profile at
		/// (768,768). Divider lines are drawn last so they lie over the sections.
		/// </summary>
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			ref var state = ref states[(int)handle];

			var backgroundColor = Color.Black;
			var borderColor = Color.White;

			var fullScreenBounds = new Microsoft.Xna.Framework.Rectangle(0, 0, width, height);
			rc.DrawRectangle(fullScreenBounds, backgroundColor, Color.Transparent);

			// An unpowered unit keeps only the background drawn above.
			if (!states[(int)handle].IsOn)
				return;

			var bootTime = state.BootTime;

			// Boot sequence: a plain dark-gray fill for the first 2 seconds, then the centered
			// splash text until 15 seconds. From 15 to 25 seconds the sections draw with ADIRU
			// false, so they show red flags; after that live data appears. For example, a BootTime
			// of 10 returns after the splash, and 20 draws flagged instruments.
			if (bootTime < 15)
			{
				rc.FillRectangle(0, 0, width, height, new Color(16, 16, 16));

				if (bootTime > 2)
					rc.DrawString("Airbus A350 XWB\n\nPlease wait...", 0, 0, width, height, font16, Color.White, TextFormatFlags.HCenter | TextFormatFlags.VCenter);

				return;
			}
			else if (bootTime < 25)
			{
				// ADIRU is recomputed from BootTime on every frame, which replaces the value
				// Update read from the state entry.
				state.ADIRU = false;
			}
			else state.ADIRU = true;

			var sectionBounds = new Microsoft.Xna.Framework.Rectangle(0, 0, 768, 768);
			var sideLineColor = new Color(64, 64, 64);

			// Each section is wrapped in its own translation and matching Pop, so the drawing
			// methods use coordinates local to their quadrant.
			rc.PushTranslation(768, 0);
			var backgroundRectangle = new Microsoft.Xna.Framework.Rectangle(0, 0, 768, 768);

			DrawHSISection(ref state, rc, backgroundRectangle);

			rc.Pop();

			rc.PushTranslation(0, 0);
			DrawAttitudeSection(ref state, rc, gameTime, sectionBounds);
			rc.Pop();

			rc.PushTranslation(0, 768);
			DrawBottomAttitudeSection(rc, gameTime, sectionBounds);
			rc.Pop();

			rc.PushTranslation(768, 768);
			// height - 768 is the room left below the horizontal divider.
			DrawVerticalDisplaySection(ref state, rc, gameTime, new Microsoft.Xna.Framework.Rectangle(768, 768, 768, height - 768));
			rc.Pop();

			// Horizontal divider at y = 768, drawn as two segments with a 10-pixel gap at each
			// end. The thick vertical divider at width/2 follows.
			rc.BeginPath();
			rc.MoveTo(fullScreenBounds.X + 10f, 768);
			rc.LineTo(fullScreenBounds.Width / 2 - 10, 768);

			rc.MoveTo(768 + 10, 768);
			rc.LineTo(fullScreenBounds.Right - 10, 768);

			rc.Stroke(sideLineColor, 3);

			rc.ClosePath(false);

			rc.BeginPath();
			rc.MoveTo(width / 2, 0);
			rc.LineTo(width / 2, height);

			rc.Stroke(sideLineColor, 10);

			rc.ClosePath(false);
		}

		/// <summary>
		/// Vertical profile. A left altitude scale runs from 0 to 1.25 times the largest of 5000,
		/// the aircraft altitude and the selected altitude, and a top distance axis runs from 0 to
		/// the map range. Until BootTime reaches 20 only the grid is drawn, in red, with no
		/// altitude labels. After that come the selected-altitude bug, a climb estimate when
		/// altitude hold is on, waypoint diamonds along the route at the selected altitude, and the
		/// aircraft marker.
		/// </summary>
		private static void DrawVerticalDisplaySection(ref State state, RenderingContext rc, GameTime gameTime, Microsoft.Xna.Framework.Rectangle rectangle)
		{
			// The profile has its own 20-second threshold, separate from the ADIRU flag set in
			// Render.
			bool selectionModeActive = state.BootTime < 20;

			var altitudeSectionBounds = new Microsoft.Xna.Framework.Rectangle(0, 40, 100, 200);
			var rangeSectionBounds = new Microsoft.Xna.Framework.Rectangle(150, 40, 565, 200);

			float selectedAltitude = 0;

			if (autopilotAltitudeTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotAltitudeTargetState, out selectedAltitude);
			}

			// The autopilot target is stored in meters and converted to feet for the scale.
			selectedAltitude = FlightSimUtils.ConvertMetersToFeet(selectedAltitude);

			float aircraftAltitude = 0;

			if (altitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(altitudeState, out aircraftAltitude);
			}

			// Worked case: aircraft at 8000 and selected 12000 give a maximum of 12000, so
			// halfRange is 15000 and the interval 5000, with ticks at 0, 5000 and 10000. When both
			// are below 5000 the scale top is 6250 and the interval 2500.
			float halfRange = Math.Max(5000, Math.Max(aircraftAltitude, selectedAltitude)) * 1.25f;
			float centerValue = 0;

			float altitudeInterval = 10000;
			if (halfRange < 10000)
			{
				altitudeInterval = 2500;
			}
			else if (halfRange < 20000)
			{
				altitudeInterval = 5000;
			}
			else
				altitudeInterval = 10000;

			var interactionColor = Color.White;

			if (selectionModeActive)
			{
				interactionColor = Color.Red;
			}

			rc.BeginPath();
			rc.AddLine(altitudeSectionBounds.Right, altitudeSectionBounds.Y, altitudeSectionBounds.Right, altitudeSectionBounds.Bottom);

			double ay = 0;
			float textControlY;
			// Ticks start at 0, but labels start one interval up, so 0 gets a tick and no number.
			while (ay < halfRange)
			{
				var ayControl = InstrumentUtils.ToControl(centerValue, halfRange, ref altitudeSectionBounds, ay);
				rc.AddLine(altitudeSectionBounds.Right, ayControl, altitudeSectionBounds.Right + 12, ayControl);
				ay += altitudeInterval;
			}

			rc.Stroke(interactionColor, 1);
			rc.ClosePath(false);

			if (!selectionModeActive)
			{
				ay = altitudeInterval;
				while (ay < halfRange)
				{
					textControlY = InstrumentUtils.ToControl(centerValue, halfRange, ref altitudeSectionBounds, ay);
					rc.DrawString(ay.ToString(), altitudeSectionBounds.X, textControlY - 9, altitudeSectionBounds.Width - 5, 18, font16, interactionColor, TextFormatFlags.VCenter | TextFormatFlags.Right);
					ay += altitudeInterval;
				}
			}

			// The map range also sets the length of the distance axis. The axis reuses
			// altitudeInterval as a quarter of the range.
			float max = state.Range;

			rc.DrawRectangle(rangeSectionBounds, Color.Transparent, interactionColor);

			// Worked case: a range of 10 gives an interval of 2.5, grid lines at 2.5, 5 and 7.5,
			// and labels 0, 2.5, 5, 7.5 and 10, because the label loop includes the end value.
			altitudeInterval = max / 4;

			rc.BeginPath();
			{
				double ax = altitudeInterval;
				while (ax < max)
				{
					var axControl = InstrumentUtils.ToControlX(0, max, ref rangeSectionBounds, ax);
					rc.AddLine(axControl, rangeSectionBounds.Y, axControl, rangeSectionBounds.Bottom);
					ax += altitudeInterval;
				}
			}
			rc.Stroke(interactionColor, 1);
			rc.ClosePath(false);

			double bx = 0;
			float textControlX;
			while (bx <= max)
			{
				textControlX = InstrumentUtils.ToControlX(0, max, ref rangeSectionBounds, bx);
				rc.DrawString(bx.ToString(), textControlX - 20, rangeSectionBounds.Y - 20, 40, 18, font16, InstrumentUtils.GarminBlue, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
				bx += altitudeInterval;
			}

			// Everything below waits for BootTime to reach 20.
			if (selectionModeActive)
				return;

			// Bracket-shaped bug centered on the scale edge at the selected altitude. Its top and
			// bottom are straight and its sides pinch inward by a third of size at the middle.
			var trianglePositionY = InstrumentUtils.ToControl(centerValue, halfRange, ref altitudeSectionBounds, selectedAltitude);
			var trianglePositionX = altitudeSectionBounds.Right;
			int size = 7;
			int triangleHeight = 17;

			rc.PushTranslation(trianglePositionX, trianglePositionY);
			rc.BeginPath();
			rc.AddLine(-size, -triangleHeight, size, -triangleHeight);
			rc.AddLine(size, -triangleHeight, size, -triangleHeight * 0.35f);
			rc.AddLine(size, -triangleHeight * 0.35f, size - size / 3, 0);
			rc.AddLine(size - size / 3, 0, size, triangleHeight * 0.35f);
			rc.AddLine(size, triangleHeight * 0.35f, size, triangleHeight);
			rc.AddLine(size, triangleHeight, -size, triangleHeight);
			rc.AddLine(-size, triangleHeight, -size, triangleHeight * 0.35f);
			rc.AddLine(-size, triangleHeight * 0.35f, -size + size / 3, 0);
			rc.AddLine(-size + size / 3, 0, -size, -triangleHeight * 0.35f);
			rc.AddLine(-size, -triangleHeight * 0.35f, -size, -triangleHeight);

			rc.Stroke(InstrumentUtils.GarminBlue, 1);
			rc.ClosePath(false);
			rc.Pop();


			double latitudeDeg = 0;
			double longitudeDeg = 0;

			if (latitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(latitudeState, out latitudeDeg);
			}

			if (longitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(longitudeState, out longitudeDeg);
			}

			// Geodesy calls in this method take radians, while the state entries and the waypoint
			// cache hold degrees.
			var latitude = MathHelperD.ToRadians(latitudeDeg);
			var longitude = MathHelperD.ToRadians(longitudeDeg);

			// The climb estimate reads the core aircraft objects directly instead of state
			// entries. It is drawn only when the aircraft, its systems, its state and its
			// autopilot all exist and altitude hold is enabled.
			if (InfiniteRunwayCore.Instance.CurrentAircraft != null
				&& InfiniteRunwayCore.Instance.CurrentAircraft.Systems != null
				&& InfiniteRunwayCore.Instance.CurrentAircraft.State != null
				&& InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot != null
				&& InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot.EnableAltitude)
			{
				var climbRate = InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot.TargetClimbRate;
				// Time to reach the selected altitude is the altitude gap divided by the absolute
				// target climb rate. Ground speed times that time, scaled by the fixed factor, is
				// passed to the meters-to-nautical-miles conversion.
				var estimatedTime = Math.Abs(selectedAltitude - InfiniteRunwayCore.Instance.CurrentAircraft.State.AltitudeMSL) / Math.Abs(climbRate);
				var estimatedDistance = FlightSimUtils.ConvertMetersToNauticalMiles((float)(InfiniteRunwayCore.Instance.CurrentAircraft.State.GroundSpeedKts * estimatedTime * 30.87320574162679));
				var estimatedClimbLimitControlY = InstrumentUtils.ToControl(centerValue, halfRange, ref altitudeSectionBounds, aircraftAltitude);
				var estimatedClimbLimitControlTargetY = InstrumentUtils.ToControl(centerValue, halfRange, ref altitudeSectionBounds, selectedAltitude);

				float estimatedClimbTargetX = rangeSectionBounds.Right;

				// With a loaded route, the level part of the path ends at the last waypoint's
				// distance and the estimate is capped there. Without a route the level part runs
				// to the right edge of the axis.
				if (fplLatitudes != null && fplLatitudes.Length > 0)
				{
					double endRouteLatitude = MathHelperD.ToRadians(fplLatitudes[fplLatitudes.Length - 1]);
					double endRouteLongitude = MathHelperD.ToRadians(fplLongitudes[fplLongitudes.Length - 1]);

					var distanceToEnd = FlightSimUtils.ConvertMetersToNauticalMiles((float)Geodesy.Distance(Ellipsoid.Default, latitude, longitude, endRouteLatitude, endRouteLongitude));
					estimatedDistance = Math.Min(estimatedDistance, distanceToEnd);
					estimatedClimbTargetX = InstrumentUtils.ToControlX(0, max, ref rangeSectionBounds, distanceToEnd);
				}

				var estimatedX = InstrumentUtils.ToControlX(0, max, ref rangeSectionBounds, estimatedDistance);

				rc.BeginPath();
				// Two-segment green path: a slope from the aircraft altitude at the left edge to
				// the selected altitude at the estimated distance, then a level line.
				rc.AddLine(rangeSectionBounds.X, estimatedClimbLimitControlY, estimatedX, estimatedClimbLimitControlTargetY);
				rc.AddLine(estimatedX, estimatedClimbLimitControlTargetY, estimatedClimbTargetX, estimatedClimbLimitControlTargetY);
				rc.Stroke(InstrumentUtils.GarminGreen, 1);
				rc.ClosePath(false);
			}


			// Places a diamond and name for each remaining waypoint along the distance axis, all
			// at the height of the selected altitude.
			if (fplLatitudes != null)
			{
				var indexPositionY = InstrumentUtils.ToControl(centerValue, halfRange, ref altitudeSectionBounds, aircraftAltitude);
				var indexPositionTargetY = InstrumentUtils.ToControl(centerValue, halfRange, ref altitudeSectionBounds, selectedAltitude);

				StateManager.GetValue(flightPlanNextWptIndexState, out int startingIndex);
				// The next-waypoint index from the flight plan sets where the loop starts.
				// Negative values are clamped to 0.
				startingIndex = Math.Max(0, startingIndex);

				var currentColor = Color.White;

				var currentDistance = 0f;

				var diamondSize = 5;

				// Distances add up leg by leg in meters and are compared with the range converted
				// to meters, and the loop stops at the first waypoint past the range. For example,
				// with a range of 10 NM and legs of 4 and 7 NM, a diamond is drawn at 4, and the
				// total of 11 ends the loop.
				for (int i = startingIndex; i < fplLatitudes.Length; i++)
				{
					double latiNext = MathHelperD.ToRadians(fplLatitudes[i]);
					double longiNext = MathHelperD.ToRadians(fplLongitudes[i]);
					double lati = 0;
					double longi = 0;

					// The first leg is measured from the aircraft's own position. Later legs run
					// from the previous waypoint.
					if (i == startingIndex)
					{
						lati = latitude;
						longi = longitude;
					}
					else
					{
						lati = MathHelperD.ToRadians(fplLatitudes[i - 1]);
						longi = MathHelperD.ToRadians(fplLongitudes[i - 1]);
					}

					var distance = (float)Geodesy.Distance(Ellipsoid.Default, lati, longi, latiNext, longiNext);

					currentDistance += distance;

					if (currentDistance > FlightSimUtils.ConvertNauticalMilesToMeters(max))
					{
						break;
					}

					var diamondPositionX = InstrumentUtils.ToControlX(0, max, ref rangeSectionBounds, FlightSimUtils.ConvertMetersToNauticalMiles(currentDistance));
					var diamondPositionY = indexPositionTargetY;

					rc.BeginPath();
					rc.MoveTo(diamondPositionX, diamondPositionY - diamondSize);
					rc.LineTo(diamondPositionX + diamondSize, diamondPositionY);
					rc.LineTo(diamondPositionX, diamondPositionY + diamondSize);
					rc.LineTo(diamondPositionX - diamondSize, diamondPositionY);
					rc.LineTo(diamondPositionX, diamondPositionY - diamondSize);

					rc.Stroke(InstrumentUtils.GarminGreen, 2);
					rc.ClosePath(false);


					// Labels that would run past the bottom of the altitude box are lifted 30
					// pixels.
					if (diamondPositionY + 20 > altitudeSectionBounds.Bottom)
					{
						diamondPositionY -= 30;
					}

					// The first drawn name is white and the rest are green, because the color
					// changes after each label.
					rc.DrawString(fplNames[i], diamondPositionX + 10, diamondPositionY + 10, font10, currentColor);

					currentColor = InstrumentUtils.GarminGreen;
				}
			}

			// Draw the climb indicator

			var aircraftPositionY = InstrumentUtils.ToControl(centerValue, halfRange, ref altitudeSectionBounds, aircraftAltitude);

			rc.BeginPath();
			rc.AddLine(altitudeSectionBounds.Right - 6, aircraftPositionY, altitudeSectionBounds.Right + 6, aircraftPositionY);
			rc.Stroke(Color.Yellow, 3);
			rc.ClosePath(false);

			// The yellow aircraft symbol sits at the left end of the distance axis, at the
			// aircraft's altitude. PushRotation(0) leaves the direction unchanged, and the two
			// Pops undo the rotation and the translation in reverse order.
			rc.PushTranslation(rangeSectionBounds.X, aircraftPositionY);
			rc.PushRotation(0);

			int sizeUpper = 36;

			rc.BeginPath();
			rc.AddLine(-(sizeUpper / 2), 0, sizeUpper / 2, 0);
			rc.AddTriangle(-(sizeUpper / 2) - 5, -2, -(sizeUpper / 2) - 5, -7, -(sizeUpper / 2), -2);
			rc.Stroke(Color.Yellow, 5);
			rc.Fill(Color.Yellow);
			rc.ClosePath(false);

			rc.Pop();
			rc.Pop();
		}

		/// <summary>
		/// Flap, slat and gear panel. The current aircraft's FlapsIndex picks both a row in the
		/// local table and an entry in its flaps configuration, so it must be below 6 and below the
		/// configuration's length. The flap marker follows the real surface angle, while the slat
		/// marker jumps straight to the table's detent. The gear symbol depends on the integer gear
		/// state.
		/// </summary>
		private static void DrawBottomAttitudeSection(RenderingContext rc, GameTime gameTime, Microsoft.Xna.Framework.Rectangle attitudeBounds)
		{
			// Maps each lever index to detent steps: slats move from 0 to 2 on a two-step track,
			// and flaps from 0 to 4 on a four-step track.
			var flapsInfo = new FlapsInfo[] {
				new FlapsInfo(){ Index = 0, slatsIndex = 0, flapsIndex = 0 },
				new FlapsInfo(){ Index = 1, slatsIndex = 1, flapsIndex = 0 },
				new FlapsInfo(){ Index = 2, slatsIndex = 1, flapsIndex = 1 },
				new FlapsInfo(){ Index = 3, slatsIndex = 2, flapsIndex = 2 },
				new FlapsInfo(){ Index = 4, slatsIndex = 2, flapsIndex = 3 },
				new FlapsInfo(){ Index = 5, slatsIndex = 2, flapsIndex = 4 },
			};

			// Turns the right flap surface angle into a fraction along the flap track, matching
			// the breakpoints: 0 and 16 give 0, 20 gives 0.5 and 37.5 gives 1.
			var interpolator = new TableInterpolator(new double[] { 0, 16, 20, 26, 37.5 }, new double[] { 0, 0.25, 0.5, 0.75, 1 });

			var flightPathBounds = new Microsoft.Xna.Framework.Rectangle(71, 162, 81, 20);

			// Fixed wing-section outline. The flap track starts at its right end and the slat
			// track at its left end.
			rc.BeginPath();
			rc.AddLine(70, 182, 152, 182);
			rc.AddLine(152, 182, 152, 170);
			rc.AddLine(152, 170, 134, 165);
			rc.AddLine(134, 165, 111, 162);
			rc.AddLine(111, 162, 87, 164);
			rc.AddLine(87, 164, 70, 169);
			rc.AddLine(70, 169, 70, 182);

			rc.Stroke(Color.White, 1.75f);
			rc.ClosePath(false);

			rc.DrawString("S", 14, 139, font18, Color.White);
			rc.DrawString("F", 209, 139, font18, Color.White);

			var flapsSlatsInfo = flapsInfo[InfiniteRunwayCore.Instance.CurrentAircraft.FlapsIndex];

			var currentFlapsConfig = InfiniteRunwayCore.Instance.CurrentAircraft.Configuration.FlapsConfiguration[InfiniteRunwayCore.Instance.CurrentAircraft.FlapsIndex];
			var lastFlapsConfiguration = InfiniteRunwayCore.Instance.CurrentAircraft.Configuration.FlapsConfiguration[InfiniteRunwayCore.Instance.CurrentAircraft.Configuration.FlapsConfiguration.Length - 1];
			var rightFlap = InfiniteRunwayCore.Instance.CurrentAircraft.ControlSurfaceManager.GetControlSurface(eSections.RightFlap);

			var flapsAngle = currentFlapsConfig.FlapsAngle;
			var slatsAngle = currentFlapsConfig.SlatsAngle;
			// Exact float comparison, so any gap between the surface angle and the configured
			// angle keeps the panel in its transit look.
			var showTransition = rightFlap.AileronAngle != currentFlapsConfig.FlapsAngle;
			var rightFlapConvertedValue = (float)interpolator.GetValue(rightFlap.AileronAngle);

			{
				// At lever index 0 no configuration name is shown. While the surface is moving the
				// name is blue with a box around it; once settled it is green.
				if (InfiniteRunwayCore.Instance.CurrentAircraft.FlapsIndex != 0)
				{
					var highlightColor = showTransition ? InstrumentUtils.GarminBlue : InstrumentUtils.GarminGreen;

					if (showTransition)
						rc.DrawRectangle(71, 186, 80, 30, Color.Transparent, highlightColor);
					rc.DrawString(currentFlapsConfig.Name, 71, 186, 80, 30, font16, highlightColor, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
				}

				var greenColor = rightFlapConvertedValue == 0f ? Color.White : InstrumentUtils.GarminGreen;

				var p1 = new Microsoft.Xna.Framework.Vector2(152, 171);
				var p2 = new Microsoft.Xna.Framework.Vector2(310, 235);

				Microsoft.Xna.Framework.Vector2 middlePoint = Microsoft.Xna.Framework.Vector2.Zero;

				rc.BeginPath();
				// Four white detent triangles at the quarter points from p1 to p2. Because i is a
				// float, i / 4 gives 0.25, 0.5, 0.75 and 1.
				for (float i = 1; i <= 4; i++)
				{
					middlePoint = Microsoft.Xna.Framework.Vector2.Lerp(p1, p2, i / 4);
					rc.AddTriangle(middlePoint.X, middlePoint.Y, middlePoint.X + 11, middlePoint.Y + 11, middlePoint.X, middlePoint.Y + 11);
				}
				rc.Fill(Color.White);
				rc.ClosePath(false);

				var flapsRefPoint = Microsoft.Xna.Framework.Vector2.Zero;

				// The target flap detent is filled blue only for flapsIndex 2 and above. Indices 0
				// and 1 get no blue mark.
				if (flapsSlatsInfo.flapsIndex > 1)
				{
					rc.BeginPath();
					middlePoint = Microsoft.Xna.Framework.Vector2.Lerp(p1, p2, flapsSlatsInfo.flapsIndex / 4f);
					rc.AddTriangle(middlePoint.X, middlePoint.Y, middlePoint.X + 11, middlePoint.Y + 11, middlePoint.X, middlePoint.Y + 11);
					rc.Fill(InstrumentUtils.GarminBlue);
					rc.ClosePath(false);
				}

				rc.BeginPath();
				// The moving marker follows the interpolated surface fraction, so it slides
				// between detents while the flaps move. The line from p1 shows how far they are
				// extended.
				flapsRefPoint = Microsoft.Xna.Framework.Vector2.Lerp(p1, p2, rightFlapConvertedValue);
				rc.AddTriangle(flapsRefPoint.X, flapsRefPoint.Y, flapsRefPoint.X + 11, flapsRefPoint.Y + 11, flapsRefPoint.X, flapsRefPoint.Y + 11);
				rc.AddLine(p1.X, p1.Y, flapsRefPoint.X, flapsRefPoint.Y - 0.5f);
				rc.Stroke(flapsSlatsInfo.Index != 0 || rightFlapConvertedValue != 0 ? InstrumentUtils.GarminGreen : Color.White, 2);
				rc.ClosePath(false);

				// The slat track runs from just left of the wing box toward the lower left, with
				// circle detents at the half and full points.
				p1 = new Microsoft.Xna.Framework.Vector2(flightPathBounds.X - 5, flightPathBounds.Center.Y + 4);
				p2 = new Microsoft.Xna.Framework.Vector2(21, 185);

				rc.BeginPath();
				for (float i = 1; i <= 2; i++)
				{
					middlePoint = Microsoft.Xna.Framework.Vector2.Lerp(p1, p2, i / 2);
					rc.AddCircle(middlePoint.X, middlePoint.Y, 4);
				}
				rc.Stroke(Color.White, 1.75f);
				rc.ClosePath(false);

				// With a non-zero lever index the target slat detent is circled in blue. At index
				// 0 a white retracted marker is drawn at the start of the track instead.
				if (InfiniteRunwayCore.Instance.CurrentAircraft.FlapsIndex != 0)
				{
					rc.BeginPath();
					middlePoint = Microsoft.Xna.Framework.Vector2.Lerp(p1, p2, flapsSlatsInfo.slatsIndex / 2f);
					rc.AddCircle(middlePoint.X, middlePoint.Y, 4);
					rc.Stroke(InstrumentUtils.GarminBlue, 1.75f);
					rc.ClosePath(false);
				}
				else
				{
					rc.BeginPath();
					flapsRefPoint = Microsoft.Xna.Framework.Vector2.Lerp(p1, p2, 0);
					rc.AddArc(flapsRefPoint.X, flapsRefPoint.Y, 4, 1.7f, 4.7f);
					rc.AddLine(70, 182, flapsRefPoint.X - 1, flapsRefPoint.Y + 4);
					rc.AddLine(flapsRefPoint.X + 4, flapsRefPoint.Y + 4, flapsRefPoint.X + 4, flapsRefPoint.Y - 7);
					rc.AddLine(flapsRefPoint.X - 1, flapsRefPoint.Y - 4, flapsRefPoint.X + 4, flapsRefPoint.Y - 7);
					rc.Stroke(Color.White, 2);
					rc.ClosePath(false);
				}

				// The slat marker comes from the table's detent, not from a surface reading, and
				// it is green whenever it is away from 0.
				var slatsConvertedValue = flapsSlatsInfo.slatsIndex / 2f;
				greenColor = slatsConvertedValue == 0f ? Color.White : InstrumentUtils.GarminGreen;

				rc.BeginPath();
				flapsRefPoint = Microsoft.Xna.Framework.Vector2.Lerp(p1, p2, slatsConvertedValue);
				rc.AddArc(flapsRefPoint.X, flapsRefPoint.Y, 4, 1.7f, 4.7f);
				rc.AddLine(70, 182, flapsRefPoint.X - 1, flapsRefPoint.Y + 4);
				rc.AddLine(flapsRefPoint.X + 4, flapsRefPoint.Y + 4, flapsRefPoint.X + 4, flapsRefPoint.Y - 7);
				rc.AddLine(flapsRefPoint.X - 1, flapsRefPoint.Y - 4, flapsRefPoint.X + 4, flapsRefPoint.Y - 7);
				rc.Stroke(greenColor, 2);
				rc.ClosePath(false);
			}

			{
				// The gear state integer comes from the state entry, and it stays 0 when the
				// handle is Invalid. Only the values 1, 4 and 5 draw anything here, so other
				// values leave the gear area empty.
				int landingGearConvertedValue = 0;

				if (landingGearState != StateHandle.Invalid)
				{
					StateManager.GetValue(landingGearState, out landingGearConvertedValue);
				}

				var gearState = landingGearConvertedValue;

				rc.PushTranslation(80, 220);
				int side = 60;
				int height = 30;

				if (gearState == 1)
				{
					rc.BeginPath();
					rc.AddTriangle(0, 0, side, 0, side / 2, height);
					rc.AddLine(side / 4, 0, side / 4, 17);
					rc.AddLine(side - side / 4, 0, side - side / 4, 17);
					rc.AddLine(side / 2, 0, side / 2, height);
					rc.Stroke(InstrumentUtils.GarminGreen, 2.5f);
					rc.ClosePath(false);
				}

				if (gearState == 4)
				{
					rc.BeginPath();
					rc.AddLine(0, 0, side, 0);
					rc.AddLine(4, 6, side - 4, 6);
					rc.Stroke(InstrumentUtils.GarminGreen, 2.5f);
					rc.ClosePath(false);

					rc.BeginPath();
					rc.AddTriangle(side / 2 - 7, height - 7, side / 2 + 7, height - 7, side / 2, height);
					rc.Fill(InstrumentUtils.GarminBlue);
					rc.ClosePath(false);
				}

				if (gearState == 5)
				{
					rc.BeginPath();
					rc.AddLine(side / 2 - 7, height - 7, side / 2 + 7, height - 7);
					rc.AddLine(side / 2 - 2, height, side / 2 + 2, height);
					rc.Stroke(InstrumentUtils.GarminGreen, 2.5f);
					rc.ClosePath(false);

					rc.BeginPath();
					rc.AddLine(0, 0, side, 0);
					rc.AddLine(4, 5, side - 4, 5);
					rc.Stroke(InstrumentUtils.GarminBlue, 5);
					rc.ClosePath(false);
				}

				rc.Pop();
			}
		}

		/// <summary>
		/// One row of the lever table: Index is the lever position, and slatsIndex and flapsIndex
		/// are the detent steps on each track.
		/// </summary>
		struct FlapsInfo
		{
			public int slatsIndex { get; set; }
			public int flapsIndex { get; set; }
			public int Index { get; internal set; }
		}

		/// <summary>
		/// Draws the left flight display in a fixed order: attitude, speed tape, heading tape,
		/// altitude tape, vertical speed, mode strip and deviation scales, so later items cover
		/// earlier ones. The deviation scales are placed relative to the attitude box. A nav1 text
		/// box at the lower left is drawn last.
		/// </summary>
		private static void DrawAttitudeSection(ref State state, RenderingContext rc, GameTime gameTime, Microsoft.Xna.Framework.Rectangle bounds)
		{
			var attitudeBounds = new Microsoft.Xna.Framework.Rectangle(200, 191, 328, 403);
			DrawAttitudeIndicator(ref state, rc, gameTime, ref attitudeBounds);

			var airspeedBounds = new Microsoft.Xna.Framework.Rectangle(55, 190, 85, 411);
			RenderAirspeedIndicator(ref state, rc, gameTime, ref airspeedBounds);

			RenderHeadingIndicator(ref state, rc, gameTime, ref bounds);

			RenderAltimeter(ref state, rc, ref bounds);

			RenderVerticalSpeed(ref state, rc, ref bounds);

			DrawTopPanel(ref state, rc, ref bounds);

			RenderGlidePath(ref state, rc, ref attitudeBounds);

			// bounds is a by-value Rectangle, so reusing it for the nav1 box does not affect the
			// caller.
			bounds = new Microsoft.Xna.Framework.Rectangle(58, 664, 123, 73);

			string identifier = string.Empty;
			double dme = 0;
			int freq = 0;

			// Only the distance handle is checked before the name and frequency are read. The
			// distance is converted from meters to nautical miles.
			if (nav1DistanceState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1DistanceState, out dme);
				dme = FlightSimUtils.ConvertMetersToNauticalMiles((float)dme);

				StateManager.GetValue(nav1NameState, out identifier);
				StateManager.GetValue(nav1FrequencyState, out freq);
			}

			// The box appears only when the nav1 name is non-empty. It has three lines:
			// identifier, frequency and distance with NM. The frequency is divided by 100 and
			// shown with two decimals, so 11030 prints as 110.30.
			if (!string.IsNullOrEmpty(identifier))
			{
				// stringBuilder is one static scratch buffer shared by every method. Each use
				// clears it first, so its contents never carry over from one use to the next.
				stringBuilder.Clear();
				stringBuilder.Append(identifier);
				stringBuilder.AppendLine();
				stringBuilder.AppendFixedPoint(freq / 100.0, 2);
				stringBuilder.Append(" \n");
				stringBuilder.AppendFixedPoint(dme, 1);
				stringBuilder.Append(" NM");

				rc.DrawString(stringBuilder, bounds.X, bounds.Y, bounds.Width, bounds.Height, font14, Color.Magenta, TextFormatFlags.WordWrap | TextFormatFlags.Left);
			}
		}

		/// <summary>
		/// Mode strip across the top: four gray separators and five columns. Text appears in the
		/// speed, altitude and lateral columns only; in the lateral column NAV wins over HDG when
		/// both are on.
		/// </summary>
		private static void DrawTopPanel(ref State state, RenderingContext rc, ref Microsoft.Xna.Framework.Rectangle fullScreenBounds)
		{
			rc.BeginPath();
			rc.AddRectangle(146, 38, 3, 87);
			rc.AddRectangle(293, 38, 3, 87);
			rc.AddRectangle(434, 38, 3, 87);
			rc.AddRectangle(575, 38, 3, 87);
			rc.Fill(Color.LightGray);
			rc.ClosePath(false);

			Microsoft.Xna.Framework.Rectangle atSpeed = new Microsoft.Xna.Framework.Rectangle(23, 38, 122, 87);
			Microsoft.Xna.Framework.Rectangle atAltitude = new Microsoft.Xna.Framework.Rectangle(146, 38, 149, 87);
			Microsoft.Xna.Framework.Rectangle atHeading = new Microsoft.Xna.Framework.Rectangle(294, 38, 140, 87);
			Microsoft.Xna.Framework.Rectangle atNav = new Microsoft.Xna.Framework.Rectangle(435, 38, 143, 87);
			Microsoft.Xna.Framework.Rectangle atMode = new Microsoft.Xna.Framework.Rectangle(578, 38, 110, 87);

			bool headingOn = false;
			if (autopilotHeadingOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotHeadingOnState, out headingOn);
			}

			bool altitudeOn = false;
			if (autopilotAltitudeOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotAltitudeOnState, out altitudeOn);
			}

			bool speedOn = false;
			if (autopilotSpeedOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotSpeedOnState, out speedOn);
			}

			bool navOn = false;
			if (autopilotNavOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotNavOnState, out navOn);
			}

			bool apOn = false;
			if (autopilotOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotOnState, out apOn);
			}

			// NAV : heading
			if (navOn)
			{
				rc.DrawString("NAV", atHeading.X, atHeading.Y, atHeading.Width, atHeading.Height, font16, Color.LightGreen, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			}
			else if (headingOn)
			{
				rc.DrawString("HDG", atHeading.X, atHeading.Y, atHeading.Width, atHeading.Height, font16, Color.LightGreen, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			}

			// ALT : Altitude
			if (altitudeOn)
			{
				rc.DrawString("ALT", atAltitude.X, atAltitude.Y, atAltitude.Width, atAltitude.Height, font16, Color.LightGreen, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			}

			// Speed
			if (speedOn)
			{
				rc.DrawString("SPEED", atSpeed.X, atSpeed.Y, atSpeed.Width, atSpeed.Height, font16, Color.LightGreen, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			}
		}

		/// <summary>
		/// Glideslope and localizer scales, drawn only when the nav1 name is non-empty. Both
		/// deflections are read in radians and shown in degrees. The glideslope scale spans ±0.8
		/// degrees with dots at ±0.35 and ±0.7, and the localizer scale spans ±1.6 degrees with
		/// dots at ±0.8 and ±1.6.
		/// </summary>
		private static void RenderGlidePath(ref State state, RenderingContext rc, ref Microsoft.Xna.Framework.Rectangle fullScreenBounds)
		{

			float minAngle = -2.5f;
			float maxAngle = 2.5f;

			float nav1GlideslopeAngle = 0;
			float nav1LocalizerAngle = 0;

			if (nav1LocalizerAngleState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1LocalizerAngleState, out nav1LocalizerAngle);
				StateManager.GetValue(nav1GlideslopeAngleState, out nav1GlideslopeAngle);
				nav1LocalizerAngle = MathHelper.ToDegrees(nav1LocalizerAngle);
				nav1GlideslopeAngle = MathHelper.ToDegrees(nav1GlideslopeAngle);
			}

			string name = string.Empty;

			if (nav1NameState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1NameState, out name);
			}

			var showLocalization = false;

			if (!string.IsNullOrEmpty(name))
				showLocalization = true;

			if (showLocalization)
			{
				// The vertical scale sits just right of the attitude box, with a yellow center
				// line.
				var bounds = new Microsoft.Xna.Framework.Rectangle(530, 239, 22, 288);
				rc.BeginPath();
				rc.MoveTo(bounds.X, bounds.Center.Y);
				rc.LineTo(bounds.Right, bounds.Center.Y);
				rc.Stroke(Color.Yellow, 3);
				rc.ClosePath(false);

				minAngle = -.8f;
				maxAngle = .8f;

				var y = InstrumentUtils.ToControl(minAngle, maxAngle, ref bounds, .7);
				rc.DrawCircle(bounds.Center.X, y, 4, Color.LightGray, 1.5f);

				y = InstrumentUtils.ToControl(minAngle, maxAngle, ref bounds, .35);
				rc.DrawCircle(bounds.Center.X, y, 4, Color.LightGray, 1.5f);

				y = InstrumentUtils.ToControl(minAngle, maxAngle, ref bounds, -.35);
				rc.DrawCircle(bounds.Center.X, y, 4, Color.LightGray, 1.5f);

				y = InstrumentUtils.ToControl(minAngle, maxAngle, ref bounds, -.7);
				rc.DrawCircle(bounds.Center.X, y, 4, Color.LightGray, 1.5f);

				// The glideslope value is negated before placement, then clamped so the diamond
				// pins at the scale end. For example, 1.0 degree becomes -1.0 and clamps to -0.8.
				y = InstrumentUtils.ToControl(minAngle, maxAngle, ref bounds, Math.Min(maxAngle, Math.Max(minAngle, -nav1GlideslopeAngle)));

				var size = 7;
				var height = 10;

				// Each half of the diamond is drawn only while the raw angle lies inside the
				// scale. At a pinned end one half drops out: with 1.0 degree the first half is
				// skipped and only the half pointing toward larger y remains.
				if (nav1GlideslopeAngle < maxAngle)
				{
					rc.BeginPath();
					rc.MoveTo(bounds.Center.X - size, y);
					rc.LineTo(bounds.Center.X, y - height);
					rc.LineTo(bounds.Center.X + size, y);
					rc.Stroke(Color.Magenta, 2);
					rc.ClosePath(false);
				}

				if (nav1GlideslopeAngle > minAngle)
				{
					rc.BeginPath();
					rc.MoveTo(bounds.Center.X - size, y);
					rc.LineTo(bounds.Center.X, y + height);
					rc.LineTo(bounds.Center.X + size, y);
					rc.Stroke(Color.Magenta, 2);
					rc.ClosePath(false);
				}


				minAngle = -1.6f;
				maxAngle = 1.6f;

				// The horizontal scale is 300 pixels wide, 10 pixels below the attitude box, with
				// its center 2 pixels right of the box's center.
				bounds = new Microsoft.Xna.Framework.Rectangle(fullScreenBounds.Center.X - 148, fullScreenBounds.Bottom + 10, 300, 22);
				rc.BeginPath();
				rc.MoveTo(bounds.Center.X, bounds.Y);
				rc.LineTo(bounds.Center.X, bounds.Bottom);
				rc.Stroke(Color.Yellow, 3);
				rc.ClosePath(false);

				var x = InstrumentUtils.ToControlX(minAngle, maxAngle, ref bounds, .8);
				rc.DrawCircle(x, bounds.Center.Y, 4, Color.LightGray, 1.5f);

				x = InstrumentUtils.ToControlX(minAngle, maxAngle, ref bounds, 1.6);
				rc.DrawCircle(x, bounds.Center.Y, 4, Color.LightGray, 1.5f);

				x = InstrumentUtils.ToControlX(minAngle, maxAngle, ref bounds, -.8);
				rc.DrawCircle(x, bounds.Center.Y, 4, Color.LightGray, 1.5f);

				x = InstrumentUtils.ToControlX(minAngle, maxAngle, ref bounds, -1.6);
				rc.DrawCircle(x, bounds.Center.Y, 4, Color.LightGray, 1.5f);

				height = 10;
				size = 7;

				x = InstrumentUtils.ToControlX(minAngle, maxAngle, ref bounds, Math.Min(maxAngle, Math.Max(minAngle, nav1LocalizerAngle)));

				// The same half-diamond rule applies here with the localizer limits of ±1.6.
				if (nav1LocalizerAngle < 1.6)
				{
					rc.BeginPath();
					rc.MoveTo(x, bounds.Center.Y - size);
					rc.LineTo(x - height, bounds.Center.Y);
					rc.LineTo(x, bounds.Center.Y + size);
					rc.Stroke(Color.Magenta, 2);
					rc.ClosePath(false);
				}

				if (nav1LocalizerAngle > -1.6)
				{
					rc.BeginPath();
					rc.MoveTo(x, bounds.Center.Y - size);
					rc.LineTo(x + height, bounds.Center.Y);
					rc.LineTo(x, bounds.Center.Y + size);
					rc.Stroke(Color.Magenta, 2);
					rc.ClosePath(false);
				}
			}
		}

		/// <summary>
		/// Without ADIRU only a red flag is drawn. Otherwise the sky, ground, horizon and pitch
		/// ladder are drawn inside a clip with pitch and bank applied, then the mask, the fixed
		/// bank scale, the bank pointer that turns with bank, and the fixed aircraft symbol.
		/// </summary>
		private static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Microsoft.Xna.Framework.Rectangle bounds)
		{
			if (!state.ADIRU)
			{
				rc.DrawString("ATT", ref bounds, font22, Color.Red, VerticalAlignment.Middle, HorizontalAlignment.Center);
				return;
			}

			float bank = 0;
			if (bankState != StateHandle.Invalid)
			{
				StateManager.GetValue(bankState, out bank);
			}


			float pitch = 0;
			if (pitchState != StateHandle.Invalid)
			{
				StateManager.GetValue(pitchState, out pitch);
			}

			float offset = 0;

			rc.PushClip(bounds);
			var pitchDeg = MathHelper.ToDegrees(pitch);

			Microsoft.Xna.Framework.Vector2 position = new Microsoft.Xna.Framework.Vector2(bounds.Center.X, bounds.Center.Y - 6);

			// Pitch scale: half the box height covers 35 degrees. With the 403-pixel box that is
			// about 5.76 pixels per degree, so 10 degrees nose up gives an offset near -57.6 and
			// moves the horizon down by that much.
			offset += (-pitchDeg) * (bounds.Height / 2.0f) / 35f;
			// The translate, rotate, translate sequence rotates about the display center rather
			// than about the shifted horizon. The pitch shift is then applied along the rotated
			// axis, so a banked horizon keeps its pitch offset.
			rc.PushTranslation(position.X, position.Y - offset);
			rc.PushTranslation(0, offset);
			rc.PushRotation(-bank);
			rc.PushTranslation(0, -offset);
			// Sky above and ground below the horizon, each 1500 pixels deep so no edge shows at
			// any bank.
			rc.FillRectangle(-750, -1500, 1500, 1500, new Color(69, 96, 172));
			rc.FillRectangle(-750, 0, 1500, 1500, new Color(156, 86, 39));
			rc.DrawLine(new Microsoft.Xna.Framework.Vector2(-1024, 0), new Microsoft.Xna.Framework.Vector2(1024, 0), Color.White, 2);

			float gap = (bounds.Height / 2.0f) / 30f * 2.5f;
			float g = 120;

			rc.BeginPath();


			// Ladder lines every 2.5 degrees, skipping 0 where the horizon line is, and only
			// within 25 degrees of the current pitch. Steps of 2.5 are exact in binary floating
			// point, so the modulo tests compare exactly. Widths are 70 at multiples of 10, 35 at
			// multiples of 5 and 18 otherwise.
			for (float i = -90; i <= 90; i += 2.5f)
			{
				if (i == 0)
				{
					g += gap;
					continue;
				}

				if (Math.Abs(i - pitchDeg) > 25)
				{
					g += gap;
					continue;
				}

				var width = 18;
				if (i % 10 == 0)
				{
					width = 70;
				}
				else if (i % 5 == 0)
				{
					width = 35;
				}
				else if (i % 2.5 == 0) width = 18;

				g = -(i * (bounds.Height / 2.0f / 35f));

				rc.MoveTo(0 - width / 2, g);
				rc.LineTo(width / 2, g);

				g += gap;
				continue;
			}

			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			float angle;

			// A second pass over the same rungs adds numbers on both sides of each multiple of 10,
			// shown as absolute values, so 10 degrees up and down both read 10.
			for (angle = -90; angle <= 90; angle += 2.5f)
			{
				if (angle == 0)
					continue;

				var height = 18;

				if (Math.Abs(angle - pitchDeg) > 25)
					continue;

				bool renderText = false;
				if (angle % 10 == 0)
				{
					height = 70;
					renderText = true;
				}
				else if (angle % 5 == 0)
				{
					height = 35;
				}
				else if (angle % 2.5 == 0) height = 18;

				g = -(angle * (bounds.Height / 2.0f / 35f));

				if (renderText)
				{
					stringBuilder.Clear();
					stringBuilder.AppendDecimal((int)Math.Abs(angle), 0);
					rc.DrawString(stringBuilder, -120, (int)g - 10, 120 - height / 2 - 14, 20, font16, Color.White, TextFormatFlags.VCenter | TextFormatFlags.Right);
					rc.DrawString(stringBuilder, height / 2 + 14, g - 10, 120, 20, font16, Color.White, TextFormatFlags.VCenter | TextFormatFlags.Left);
				}
			}

			// These Pops undo the three translations and the rotation. The clip stays in place
			// until the mask has been drawn.
			rc.Pop();
			rc.Pop();
			rc.Pop();
			rc.Pop();


			rc.DrawImage(attitudeMask, bounds);
			rc.Pop();

			var height2 = 17;
			var size = 202;

			rc.PushTranslation(position.X, position.Y + 6);
			rc.PushTranslation(0, 0);
			// Fixed bank scale: an arc from 240 to 300 degrees with radius 202 and a yellow index
			// triangle at the top.
			rc.DrawCircle(0, 0, size, Color.White, 2, 240, 300);

			rc.BeginPath();
			rc.AddTriangle(0, -size, -19, -size - height2 , 19, -size - height2);
			rc.Stroke(Color.Yellow, 2);

			var circleStart = MathHelperD.ToRadians(240);
			var circleEnd = MathHelperD.ToRadians(300);

			float circleOriginX = 0;
			float circleOriginY = 0;

			float[] angles = new float[] {
				-30, -20, -10, 10, 20, 30
			};

			rc.BeginPath();
			for (int i = 0; i < angles.Length; i++)
			{
				// Adding 270 measures the angles from straight up, since y grows downward on
				// screen. The outermost ±30 marks are 20 pixels long and the rest 10.
				var angleValue = angles[i] + 270;
				int extraSize = 10;

				if (i == 0 || i == 5)
				{
					extraSize = 20;
				}

				float angle2 = MathHelper.ToRadians(angleValue);
				var sin = Math.Cos(angle2);
				var cos = Math.Sin(angle2);

				var sinX = (float)(circleOriginX + sin * size);
				var cosY = (float)(circleOriginY + cos * size);
				var sinX2 = (float)(circleOriginX + sin * (size + extraSize));
				var cosY2 = (float)(circleOriginY + cos * (size + extraSize));

				rc.MoveTo(sinX, cosY);
				rc.LineTo(sinX2, cosY2);
			}

			rc.Stroke(Color.White, 2);

			rc.Pop();
			rc.Pop();
			height2 = 28;

			// The bank pointer turns with -bank about a center 32 pixels below the arc's center,
			// so it tracks the roll against the fixed scale.
			rc.PushTranslation(position.X, position.Y + 38);
			rc.PushRotation(-bank);
			rc.PushTranslation(0, 0 );

			rc.BeginPath();
			rc.AddTriangle(-29, -size, 0, -size - height2, 29, -size);
			rc.MoveTo(-16, -size - 12);
			rc.LineTo(16, -size - 12);
			rc.Stroke(Color.Yellow, 2);
			rc.ClosePath(false);

			rc.Pop();
			rc.Pop();
			rc.Pop();

			var sincView1 = position.X;
			var cosView1 = position.Y;

			// Fixed aircraft symbol: a center square and two L-shaped wings mirrored about the
			// center, drawn last so they stay above the horizon.
			rc.DrawRectangle(sincView1 - 6, cosView1 - 6, 12, 12, Color.Black, Color.Yellow, 3);

			rc.BeginPath();
			rc.AddRectangle(sincView1 - 155, cosView1 - 5, 66, 10);
			rc.AddRectangle(sincView1 - 100, cosView1 - 5, 11, 28);
			rc.Stroke(Color.Yellow, 4);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			rc.BeginPath();
			rc.AddRectangle(sincView1 + 88, cosView1 - 5, 66, 10);
			rc.AddRectangle(sincView1 + 88, cosView1 - 5, 11, 28);
			rc.Stroke(Color.Yellow, 4);
			rc.Fill(Color.Black);
			rc.ClosePath(false);
		}

		/// <summary>
		/// Speed tape. It shows an 80-knot window around the indicated airspeed, which has a floor
		/// of 30 knots; ticks fall every 10 knots and labels every 20. The autopilot target is
		/// shown in knots: in IAS mode it is converted from m/s, and in Mach mode it is the target
		/// Mach times the speed of sound times the square root of air density over sea-level
		/// density. It also draws an overspeed band, target bug and readout, a Mach readout, a
		/// trend arrow and a fixed yellow marker.
		/// </summary>
		private static void RenderAirspeedIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Microsoft.Xna.Framework.Rectangle bounds)
		{
			Color lineColor = Color.LightGray;

			if (!state.ADIRU)
				lineColor = Color.Red;

			float indicatedAirspeed = 0;
			SpeedHoldMode mode = SpeedHoldMode.IAS;

			if (airspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(airspeedState, out indicatedAirspeed);
			}

			float machSpeed = 0;
			if (machSpeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(machSpeedState, out machSpeed);
				// Mach is rounded to two decimals before it is compared and shown.
				machSpeed = (float)(Math.Round(machSpeed * 100) / 100);
			}

			float selectedAirspeed = 0;
			float selectedMachSpeed = 0f;

			if (autopilotSpeedTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotSpeedTargetState, out selectedAirspeed);
				StateManager.GetValue(autopilotSpeedModeState, out int modeInt);
				mode = (SpeedHoldMode)modeInt;

				if (mode == SpeedHoldMode.IAS)
				{
					selectedAirspeed = (float)(FlightSimUtils.ConvertMetersPerSecToKnots(selectedAirspeed));
				}
				else
				{
					// In Mach mode the raw target is kept for the readout before being converted
					// into a speed position on the tape.
					selectedMachSpeed = selectedAirspeed;

					var speedOfSound = 0f;
					if (speedOfSoundState != StateHandle.Invalid)
					{
						StateManager.GetValue(speedOfSoundState, out speedOfSound);
					}

					var seaLevelDensity = 0f;
					if (seaLevelAirDensityState != StateHandle.Invalid)
					{
						StateManager.GetValue(seaLevelAirDensityState, out seaLevelDensity);
					}

					var airDensity = 0f;
					if (airDensityState != StateHandle.Invalid)
					{
						StateManager.GetValue(airDensityState, out airDensity);
					}

					// Worked case: Mach 0.8, a speed of sound of 300 and a density ratio of 0.25
					// give 0.8 × 300 / √4 = 120 m/s before the knots conversion. When both
					// densities are zero the quotient is NaN, which is set to 0.
					float f = Math.Max(0, selectedAirspeed * speedOfSound / (float)Math.Sqrt(seaLevelDensity / airDensity));

					f = float.IsNaN(f) ? 0 : f;

					selectedAirspeed = (float)(FlightSimUtils.ConvertMetersPerSecToKnots(f));
				}
			}

			rc.DrawRectangle(bounds, new Color(48, 48, 48), Color.Transparent);

			rc.BeginPath();
			rc.MoveTo(bounds.X, bounds.Y);
			rc.LineTo(bounds.Right + 18, bounds.Y);
			rc.MoveTo(bounds.Right, bounds.Y);
			rc.LineTo(bounds.Right, bounds.Bottom);
			rc.MoveTo(bounds.X, bounds.Bottom);
			rc.LineTo(bounds.Right + 18, bounds.Bottom);
			rc.Stroke(lineColor, 2);
			rc.ClosePath(false);

			// The tape outline is drawn in red first, then the red flag replaces the scale.
			if (!state.ADIRU)
			{
				rc.DrawString("SPD", ref bounds, font22, Color.Red, VerticalAlignment.Middle, HorizontalAlignment.Center);
				return;
			}

			int sampleLength = 80;

			int minSpeedKnots = 30;
			// Worked case: at 250 knots the window runs from 206 to 290, with an extra 4 knots on
			// the low side. The first tick candidate is floor(206 / 10) × 10 = 200, which is
			// skipped as outside the window, so ticks run from 210 to 290 and labels appear at
			// 220, 240, 260 and 280.
			float originalSpeedValue = (float)Math.Max(minSpeedKnots, FlightSimUtils.ConvertMetersPerSecToKnots(indicatedAirspeed));
			float verticalMinSpeed = originalSpeedValue - sampleLength * 0.5f - 4;

			float bottomMin = originalSpeedValue + sampleLength * 0.5f;
			int verticalInterval = 10;
			var y = Math.Floor(verticalMinSpeed / verticalInterval);
			y *= verticalInterval;

			// A red band runs from speed 1000 to the value read through vmoState, at the right
			// edge of the tape. It is drawn only when the mmo handle has been resolved.
			if (mmoState != StateHandle.Invalid)
			{
				float mmo = 0;
				float selectedMMO = 0;
				float vs = 0;
				float vs0 = 0;
				float vno = 0;
				float bestglide = 0;
				float vfe = 0;
				float vx = 0;
				float vy = 0;

				StateManager.GetValue(mmoState, out mmo);
				StateManager.GetValue(vmoState, out selectedMMO);
				StateManager.GetValue(vsState, out vs);
				StateManager.GetValue(vs0State, out vs0);
				StateManager.GetValue(vnoState, out vno);
				StateManager.GetValue(bestglideState, out bestglide);
				StateManager.GetValue(vfeState, out vfe);
				StateManager.GetValue(vxState, out vx);
				StateManager.GetValue(vyState, out vy);

				var rangesColors = new Color(66, 182, 73);
				var redLineColor = Color.Yellow;

				var mmoControlY = InstrumentUtils.ToControl(verticalMinSpeed, bottomMin, ref bounds, selectedMMO);
				var thousandControlY = InstrumentUtils.ToControl(verticalMinSpeed, bottomMin, ref bounds, 1000);

				rc.BeginPath();
				rc.AddRectangle(bounds.Right, thousandControlY, 10, mmoControlY - thousandControlY);
				rc.Fill(Color.Red);
			}

			rc.PushClip(bounds);
			rc.BeginPath();

			// Both loops skip values below 30 knots, so the tape never labels speeds under the
			// floor.
			double minimum_speed = Math.Max(0, y);
			for (double i = minimum_speed; i <= bottomMin; i += verticalInterval)
			{
				if (i < minSpeedKnots)
					continue;

				int width = 10;

				if (i < verticalMinSpeed || i > bottomMin)
					continue;

				var lineY = InstrumentUtils.ToControl(verticalMinSpeed, bottomMin, ref bounds, i);

				rc.MoveTo(bounds.Right - width, lineY);
				rc.LineTo(bounds.Right, lineY);
			}

			rc.Stroke(Color.LightGray, 1);
			rc.ClosePath(false);

			minimum_speed = Math.Max(0, y);
			for (double i = minimum_speed; i <= bottomMin; i += verticalInterval)
			{
				if (i < minSpeedKnots)
					continue;

				int width = 10;
				bool renderText = false;
				if (i % 20 == 0)
				{
					renderText = true;
				}

				if (i < verticalMinSpeed || i > bottomMin)
					continue;

				var lineY = InstrumentUtils.ToControl(verticalMinSpeed, bottomMin, ref bounds, i);

				if (renderText)
				{
					stringBuilder.Clear();
					stringBuilder.AppendDecimal((long)i, 3);
					var textBounds = new Microsoft.Xna.Framework.Rectangle(bounds.X, (int)lineY - 10, (int)(bounds.Width - width - 15), 20);
					rc.DrawString(stringBuilder, ref textBounds, font22, Color.LightGray, VerticalAlignment.Middle, HorizontalAlignment.Left);
				}
			}

			rc.Pop();

			int textSize = font16;

			// The target bug uses the same mapping as the scale. A target of 0, which is also the
			// value when the handle is Invalid, draws nothing.
			var currentSpeedY = InstrumentUtils.ToControl(verticalMinSpeed, bottomMin, ref bounds, selectedAirspeed);
			var boundsBottom = bounds.Bottom + 2;

			if (selectedAirspeed != 0)
			{
				rc.BeginPath();
				rc.AddTriangle(bounds.Right - 5, currentSpeedY, bounds.Right + 23, currentSpeedY - 15, bounds.Right + 23, currentSpeedY + 13);
				rc.Stroke(Color.LightBlue, 3);
				rc.ClosePath(false);
				stringBuilder.Clear();
				if (mode == SpeedHoldMode.IAS)
				{
					stringBuilder.AppendDecimal((long)selectedAirspeed, 0);
				}
				else
				{
					stringBuilder.AppendFixedPoint(selectedMachSpeed, 2);
				}

				// When the target lies outside the window, its value is printed above or below the
				// tape. A value printed below moves the Mach readout down 20 pixels so the two do
				// not overlap.
				if (selectedAirspeed > bottomMin)
					rc.DrawString(stringBuilder, bounds.X, bounds.Y - 22, bounds.Width, 20, textSize, Color.LightBlue, TextFormatFlags.WordWrap | TextFormatFlags.Right);
				else if (selectedAirspeed < verticalMinSpeed)
				{
					rc.DrawString(stringBuilder, bounds.X, boundsBottom, bounds.Width, 20, textSize, Color.LightBlue, TextFormatFlags.Top | TextFormatFlags.Right);
					boundsBottom += 20;
				}
			}

			// Mach is shown only above 0.5.
			if (machSpeed > 0.5)
			{
				stringBuilder.Clear();
				stringBuilder.AppendFixedPoint(machSpeed, 2);
				rc.DrawString(stringBuilder, bounds.X, boundsBottom, bounds.Width, 20, textSize, InstrumentUtils.GarminGreen, TextFormatFlags.Top | TextFormatFlags.Right);
			}

			// The yellow reference marker sits a fixed 195 pixels below the top of the tape and
			// never moves; the scale scrolls past it.
			var trianglePositionY = bounds.Y + 195;


			if (FlightSimUtils.ConvertMetersPerSecToKnots(indicatedAirspeed) >= minSpeedKnots)
			{
				float airspeedChangeRate = 0;

				if (airspeedChangeRateState != StateHandle.Invalid)
				{
					StateManager.GetValue(airspeedChangeRateState, out airspeedChangeRate);
				}

				var targetIndicatedSpeed = originalSpeedValue + (airspeedChangeRate * 10);
				targetIndicatedSpeed = Math.Max(0, targetIndicatedSpeed);
				var trianglePositionY2 = InstrumentUtils.ToControl(verticalMinSpeed, bottomMin, ref bounds, targetIndicatedSpeed);

				rc.BeginPath();
				rc.MoveTo(bounds.Right - 12, trianglePositionY);
				rc.LineTo(bounds.Right - 12, trianglePositionY2);

				if (Math.Abs(airspeedChangeRate * 10) > 1)
				{
					if (airspeedChangeRate > 0)
					{
						rc.AddTriangle(bounds.Right - 15, trianglePositionY2 + 6, bounds.Right - 12, trianglePositionY2, bounds.Right - 9, trianglePositionY2 + 6);
					}
					else
					{
						rc.AddTriangle(bounds.Right - 15, trianglePositionY2 - 6, bounds.Right - 12, trianglePositionY2, bounds.Right - 9, trianglePositionY2 - 6);
					}
				}

				rc.Stroke(Color.Yellow, 2);
				rc.ClosePath(false);
			}

			rc.BeginPath();
			rc.AddRectangle(bounds.X - 4, trianglePositionY - 2, 8, 5);
			rc.AddRectangle(bounds.X, trianglePositionY - 1, bounds.Width, 3);
			rc.AddRectangle(bounds.X + 60, trianglePositionY - 2, 42, 5);
			rc.AddTriangle(bounds.Right + 3, trianglePositionY, bounds.Right + 20, trianglePositionY - 9, bounds.Right + 20, trianglePositionY + 9);

			rc.Fill(Color.Yellow);
			rc.ClosePath(false);
		}

		/// <summary>
		/// Heading tape below the attitude area. It shows a 60-degree window centered on heading,
		/// ticks every 5 degrees (taller at multiples of 10) and labels every 10 degrees in tens,
		/// with a larger font at multiples of 30. It then draws the current course diamond, the
		/// selected-heading bug or an off-scale readout, and the nav1 course pointer when a nav1
		/// name is set.
		/// </summary>
		private static void RenderHeadingIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Microsoft.Xna.Framework.Rectangle allBounds)
		{
			float heading = 0;
			float headingRadians = 0;

			if (headingState != StateHandle.Invalid)
			{
				StateManager.GetValue(headingState, out headingRadians);
				heading = MathHelper.ToDegrees(headingRadians);
			}

			var width = 332;

			var bounds = new Microsoft.Xna.Framework.Rectangle(200, allBounds.Bottom - 90, width, 61);
			rc.DrawRectangle(bounds, new Color(48, 48, 48), Color.Transparent);

			var lineColor = Color.LightGray;

			int fieldOfView = 60;
			float visibleMinimum = heading - fieldOfView * 0.5f;
			float visibleMaximum = heading + fieldOfView * 0.5f;

			int subInterval = 5;
			// The first tick is the multiple of 5 at or below the window's left edge. Values
			// outside the window are skipped rather than drawn.
			var y = Math.Floor(visibleMinimum / subInterval);
			y *= subInterval;

			if (!state.ADIRU)
			{
				lineColor = Color.Red;
				rc.DrawString("HDG", ref bounds, font22, Color.Red, VerticalAlignment.Middle, HorizontalAlignment.Center);
			}
			else
			{
				rc.PushClip(bounds);

				rc.BeginPath();
				for (double i = y; i <= visibleMaximum + 30; i += subInterval)
				{
					var height = 9;

					if (i % 10 == 0)
					{
						height = 18;
					}

					if (i >= visibleMinimum && i <= visibleMaximum)
					{
						var lineX = InstrumentUtils.ToControlX(visibleMinimum, visibleMaximum, ref bounds, i);
						rc.MoveTo(lineX, bounds.Top + height);
						rc.LineTo(lineX, bounds.Top);
					}
				}

				rc.Stroke(lineColor, 3);
				rc.ClosePath(false);


				for (double i = y; i <= visibleMaximum + 30; i += subInterval)
				{
					bool renderedText = false;
					if (i % 10 == 0)
					{
						renderedText = true;
					}

					if (i >= visibleMinimum && i <= visibleMaximum)
					{
						var lineX = InstrumentUtils.ToControlX(visibleMinimum, visibleMaximum, ref bounds, i);

						if (renderedText)
						{
							// The C# remainder keeps the sign, so negative values get 360 added
							// and 0 becomes 360. Worked case: at heading 5 the window is -25 to
							// 35; the tick at -20 becomes 340 and reads 34, and the tick at 0
							// reads 36.
							var value = i % 360;

							if (value == 0)
								value = 360;
							else if (value < 0)
								value = 360 + value;

							stringBuilder.Clear();
							stringBuilder.AppendDecimal((int)(value / 10), 2);

							var textSize = i % 30 == 0 ? font22 : font18;

							var textSize2 = rc.MeasureString(textSize, stringBuilder);
							rc.DrawString(stringBuilder, (int)(lineX - textSize2.X / 2), bounds.Top + 32, (int)textSize2.X, (int)textSize2.Y, textSize, Color.LightGray, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
						}
					}
				}

				rc.Pop();
			}

			rc.BeginPath();
			rc.MoveTo(bounds.X, bounds.Bottom + 3);
			rc.LineTo(bounds.X, bounds.Top);
			rc.LineTo(bounds.Right, bounds.Top);
			rc.LineTo(bounds.Right, bounds.Bottom + 3);
			rc.Stroke(lineColor, 3);
			rc.ClosePath(false);


			if (!state.ADIRU)
				return;

			rc.BeginPath();
			rc.MoveTo(bounds.Center.X, bounds.Top - 47);
			rc.LineTo(bounds.Center.X, bounds.Top + 17);
			rc.Stroke(Color.Yellow, 3);
			rc.ClosePath(false);

			float trueCourse = 0;

			if (courseState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out trueCourse);
				// The course state is converted from radians to degrees, then from true to
				// magnetic, to match the magnetic heading.
				trueCourse = FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(trueCourse));
			}

			float autopilotHeadingTarget = 0;

			if (autopilotHeadingTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotHeadingTargetState, out autopilotHeadingTarget);
				autopilotHeadingTarget = MathHelper.ToDegrees(autopilotHeadingTarget);
			}

			float nav1CourseTarget = 0;

			if (nav1CourseState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1CourseState, out nav1CourseTarget);
				nav1CourseTarget = MathHelper.ToDegrees(nav1CourseTarget);
			}

			string name = string.Empty;

			if (nav1NameState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1NameState, out name);
			}

			bool showNav1Course = false;

			if (!string.IsNullOrEmpty(name))
				showNav1Course = true;

			var trueCoursePosition = InstrumentUtils.ToControlX(visibleMinimum, visibleMaximum, ref bounds, trueCourse);

			rc.BeginPath();
			rc.MoveTo(trueCoursePosition, bounds.Y + 1);
			rc.LineTo(trueCoursePosition + 9, bounds.Y + 11);
			rc.LineTo(trueCoursePosition, bounds.Y + 20);
			rc.LineTo(trueCoursePosition - 9, bounds.Y + 11);
			rc.LineTo(trueCoursePosition, bounds.Y + 1);
			rc.Stroke(new Color(0, 239, 0), 3);
			rc.ClosePath(false);

			// Signed offset of the selected heading from the current heading, in [-180, 180). For
			// example, target 10 and heading 350 give 20, so the bug is drawn at 370, inside that
			// frame's 320 to 380 window. Beyond ±30 the value is printed at the tape edge instead.
			var cdiLeft = AngleDiff(autopilotHeadingTarget, heading);

			if (cdiLeft < -fieldOfView / 2)
			{
				stringBuilder.Clear();

				stringBuilder.AppendDecimal((long)autopilotHeadingTarget, 3);

				var textSize = font14;

				var textSize2 = rc.MeasureString(textSize, stringBuilder);

				rc.DrawString(stringBuilder, bounds.X, bounds.Y - textSize2.Y - 2, textSize, InstrumentUtils.GarminBlue);
			}
			else if (cdiLeft > fieldOfView / 2)
			{
				stringBuilder.Clear();

				stringBuilder.AppendDecimal((long)autopilotHeadingTarget, 3);

				var textSize = font14;
				var textSize2 = rc.MeasureString(textSize, stringBuilder);

				rc.DrawString(stringBuilder, bounds.Right - textSize2.X, bounds.Y - textSize2.Y - 2, font14, InstrumentUtils.GarminBlue);
			}
			else
			{
				var selectedCourse = InstrumentUtils.ToControlX(visibleMinimum, visibleMaximum, ref bounds, heading + cdiLeft);

				rc.BeginPath();
				rc.AddTriangle(selectedCourse, bounds.Y, selectedCourse + 8, bounds.Y - 16, selectedCourse - 8, bounds.Y - 16);
				rc.Stroke(InstrumentUtils.GarminBlue, 2);
				rc.ClosePath(false);
			}


			if (showNav1Course)
			{
				// The nav1 course follows the same rule. Off-scale values appear in a boxed
				// magenta readout at the lower edge, and on-scale values as a magenta pointer.
				var cdi = AngleDiff(nav1CourseTarget, heading);

				if (cdi < -fieldOfView / 2)
				{
					stringBuilder.Clear();

					stringBuilder.AppendDecimal((long)nav1CourseTarget, 3);

					var textSize = font14;

					var textSize2 = rc.MeasureString(textSize, stringBuilder);
					var secondaryCourseBounds = new Microsoft.Xna.Framework.Rectangle((int)(bounds.X - textSize2.X / 2), (int)(bounds.Bottom - textSize2.Y - 2), (int)textSize2.X, (int)textSize2.Y);
					var secondaryCourseBounds2 = secondaryCourseBounds;
					secondaryCourseBounds2.Inflate(2, 2);
					rc.DrawRectangle(secondaryCourseBounds2, Color.Black, Color.LightGray, 2);
					rc.DrawString(stringBuilder, secondaryCourseBounds.X, secondaryCourseBounds.Y, textSize, Color.Magenta);
				}
				else if (cdi > fieldOfView / 2)
				{
					stringBuilder.Clear();

					stringBuilder.AppendDecimal((long)nav1CourseTarget, 3);

					var textSize = font14;
					var textSize2 = rc.MeasureString(textSize, stringBuilder);
					var secondaryCourseBounds = new Microsoft.Xna.Framework.Rectangle((int)(bounds.Right - textSize2.X / 2), (int)(bounds.Bottom - textSize2.Y - 2), (int)textSize2.X, (int)textSize2.Y);
					var secondaryCourseBounds2 = secondaryCourseBounds;
					secondaryCourseBounds2.Inflate(2, 2);
					rc.DrawRectangle(secondaryCourseBounds2, Color.Black, Color.LightGray, 2);
					rc.DrawString(stringBuilder, secondaryCourseBounds.X, secondaryCourseBounds.Y, textSize, Color.Magenta);
				}
				else
				{
					var nav1CoursePosition = InstrumentUtils.ToControlX(visibleMinimum, visibleMaximum, ref bounds, heading + cdi);

					rc.BeginPath();

					rc.MoveTo(nav1CoursePosition, bounds.Bottom);
					rc.LineTo(nav1CoursePosition, bounds.Center.Y);

					rc.MoveTo(nav1CoursePosition - 4, bounds.Bottom - 4);
					rc.LineTo(nav1CoursePosition + 4, bounds.Bottom - 4);
					rc.Stroke(Color.Magenta, 2);
					rc.ClosePath(false);
				}
			}
		}

		/// <summary>
		/// Returns the signed shortest turn from angle2 to angle1 in degrees, in [-180, 180).
		/// Shifting by 180, wrapping with Modulo and shifting back picks the shorter way round.
		/// </summary>
		private static float AngleDiff(float angle1, float angle2)
		{
			return (Modulo(angle1 - angle2 + 180, 360) - 180);
		}


		/// <summary>
		/// Floor-based remainder that stays in [0, n) for negative input, unlike the % operator.
		/// For example, -30 gives -30 - (-1 × 360) = 330.
		/// </summary>
		static float Modulo(float a, int n)
		{
			return a - (float)Math.Floor(a / n) * n;
		}

		/// <summary>
		/// Vertical speed scale. Feet-per-minute values map to pixel offsets from the box center
		/// through the vsInputValues and vsOutputValues tables, so the scale is compressed at high
		/// rates. The pointer and readout turn orange for large rates or for fast rates near the
		/// ground, and a number in hundreds appears beyond ±200.
		/// </summary>
		private static void RenderVerticalSpeed(ref State state, RenderingContext rc, ref Microsoft.Xna.Framework.Rectangle fullScreenBounds)
		{
			float verticalSpeed = 0;

			if (verticalSpeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(verticalSpeedState, out verticalSpeed);
				verticalSpeed = FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(verticalSpeed);
			}

			float agl = 0;
			if (altitudeAGLState != StateHandle.Invalid)
			{
				StateManager.GetValue(altitudeAGLState, out agl);
			}

			var bounds = new Microsoft.Xna.Framework.Rectangle(700, 168, 31, 460);
			int sideTrianglesSize = 65;

			rc.DrawRectangle(bounds.X, bounds.Y + sideTrianglesSize, bounds.Width, bounds.Height - sideTrianglesSize * 2, new Color(48, 48, 48), Color.Transparent);

			rc.DrawRectangle(bounds.X - 17, bounds.Y, 18, bounds.Height, new Color(48, 48, 48), Color.Transparent);

			rc.BeginPath();
			rc.AddTriangle(bounds.X, bounds.Y, bounds.Right, bounds.Y + sideTrianglesSize, bounds.X, bounds.Y + sideTrianglesSize);
			rc.AddTriangle(bounds.X, bounds.Bottom, bounds.X, bounds.Bottom - sideTrianglesSize, bounds.Right, bounds.Bottom - sideTrianglesSize);


			rc.Fill(new Color(48, 48, 48));
			rc.ClosePath(false);


			if (!state.ADIRU)
			{
				rc.DrawString("V\nS", ref bounds, font22, Color.Red, VerticalAlignment.Middle, HorizontalAlignment.Center);
				return;
			}

			// The zero mark sits at the table's output for 0, which is 10 pixels above the box
			// center.
			var output = InstrumentUtils.GetValue(vsInputValues, vsOutputValues, 0f);
			rc.BeginPath();
			rc.MoveTo(bounds.X - 17, bounds.Center.Y + output);
			rc.LineTo(bounds.X, bounds.Center.Y + output);
			rc.Stroke(Color.Yellow, 3);
			rc.ClosePath(false);

			float maxLimit = 12000;

			float minLimitBounded = -maxLimit / 2 - 600;
			float maxLimitBounded = maxLimit / 2;

			int interval = 1000;

			var y = Math.Floor(minLimitBounded / interval);

			Microsoft.Xna.Framework.Vector2 linePosition = Microsoft.Xna.Framework.Vector2.Zero;
			Microsoft.Xna.Framework.Vector2 linePosition2 = Microsoft.Xna.Framework.Vector2.Zero;

			for (int i = 0; i < vsInputValues.Length; i++)
			{
				var vsInputValue = vsInputValues[i];
				var lineSize = 7;
				bool highlighted = false;

				// Only ±1000, ±2000 and ±6000 get a thicker tick and a label in thousands, so 2000
				// reads 2.
				if (Math.Abs(vsInputValue) == 1000 || Math.Abs(vsInputValue) == 2000 || Math.Abs(vsInputValue) == 6000)
					highlighted = true;

				var output2 = InstrumentUtils.GetValue(vsInputValues, vsOutputValues, (float)vsInputValue);

				linePosition.X = bounds.Left + lineSize;
				linePosition.Y = bounds.Center.Y + output2;
				linePosition2.X = bounds.Left;
				linePosition2.Y = bounds.Center.Y + output2;

				rc.BeginPath();
				rc.MoveTo(linePosition.X, linePosition.Y);
				rc.LineTo(linePosition2.X, linePosition2.Y);

				rc.Stroke(Color.White, highlighted ? 2 : 1);
				rc.ClosePath(false);

				if (highlighted)
				{
					var textBounds = new Microsoft.Xna.Framework.Rectangle(bounds.X - 25, (int)linePosition.Y - 5, 20, 10);
					var textToDisplay = Math.Abs(vsInputValue / 1000f).ToString();
					textToDisplay = textToDisplay.Replace("0.", ".");
					rc.DrawString(textToDisplay, ref textBounds, fontDejaVuSansCondensedBold10, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Right);
				}
			}

			rc.ClosePath(false);

			rc.PushClip(bounds);

			rc.BeginPath();

			var currentBackgroundColor = Color.Transparent;
			var currentArrowColor = new Color(0, 239, 0);


			// Worked case: AGL 1800 with -2500 fpm meets the second rule, so both the readout box
			// and the pointer turn orange. Above 6000 fpm in either direction only the pointer
			// turns orange. Otherwise the pointer is green.
			if (Math.Abs(verticalSpeed) > 6000)
			{
				currentBackgroundColor = Color.Transparent;
				currentArrowColor = Color.Orange;
			}
			else if (agl < 2500 && agl > 1000 && Math.Abs(verticalSpeed) > 2000)
			{
				currentBackgroundColor = Color.Orange;
				currentArrowColor = Color.Orange;
			}
			else if (agl < 1000 && Math.Abs(verticalSpeed) > 1200)
			{
				currentBackgroundColor = Color.Orange;
				currentArrowColor = Color.Orange;
			}


			var dy = InstrumentUtils.GetValue(vsInputValues, vsOutputValues, verticalSpeed);
			var dy2 = InstrumentUtils.GetValue(vsInputValues, vsOutputValues, 0f);

			rc.MoveTo(bounds.X, bounds.Center.Y + dy);
			// The line runs from the scale edge at the current offset to a point 200 pixels right
			// at the zero offset. The clip cuts it at the box, which gives a pointer that fans out
			// from a point off to the right.
			rc.LineTo(bounds.X + 200, bounds.Center.Y + dy2);
			rc.Stroke(currentArrowColor, 5);
			rc.ClosePath(false);

			rc.Pop();

			if (verticalSpeed > 200)
			{
				// The readout is in hundreds. Math.Round rounds halves to even by default, so 1250
				// gives 12.5 and then 12. Climbs place the box above the pointer and descents
				// below it.
				string v5 = Math.Round(verticalSpeed / 100).ToString();
				var textSizeVs = rc.MeasureString(font12, v5);
				var vsTextBounds = new Microsoft.Xna.Framework.Rectangle(bounds.X, (int)(bounds.Center.Y + dy - textSizeVs.Y), (int)textSizeVs.X, (int)textSizeVs.Y);
				rc.DrawRectangle(vsTextBounds, Color.Black, currentBackgroundColor);
				rc.DrawString(v5, vsTextBounds.X, vsTextBounds.Y, font12, currentArrowColor);
			}

			if (verticalSpeed < -200)
			{
				string v5 = Math.Round(verticalSpeed / 100).ToString();
				var textSizeVs = rc.MeasureString(font12, v5);
				var vsTextBounds = new Microsoft.Xna.Framework.Rectangle(bounds.X, (int)(bounds.Center.Y + dy), (int)textSizeVs.X, (int)textSizeVs.Y);
				rc.DrawRectangle(vsTextBounds, Color.Black, currentBackgroundColor);
				rc.DrawString(v5, vsTextBounds.X, vsTextBounds.Y, font12, currentArrowColor);
			}
		}

		/// <summary>
		/// Altitude tape. It covers an 1100-foot window with ticks every 100 feet and labels at
		/// multiples of 500 shown in hundreds. A selected-altitude bug is clipped to the tape. A
		/// readout box holds drum digits: the last two digits in steps of 20, then hundreds,
		/// thousands and ten-thousands drums that turn only near their carry. The selected altitude
		/// is printed above the tape.
		/// </summary>
		private static void RenderAltimeter(ref State state, RenderingContext rc, ref Microsoft.Xna.Framework.Rectangle fullScreenBounds)
		{
			Color lineColor = Color.LightGray;

			if (!state.ADIRU)
			{
				lineColor = Color.Red;
			}

			float altitude = 0;

			if (altitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(altitudeState, out altitude);
			}

			var bounds = new Microsoft.Xna.Framework.Rectangle(563, 190, 76, 411);

			rc.DrawRectangle(bounds, new Color(48, 48, 48), Color.Transparent);

			rc.BeginPath();
			rc.MoveTo(bounds.X, bounds.Y);
			rc.LineTo(bounds.Right + 18, bounds.Y);
			rc.MoveTo(bounds.Right, bounds.Y);
			rc.LineTo(bounds.Right, bounds.Bottom);
			rc.MoveTo(bounds.X, bounds.Bottom);
			rc.LineTo(bounds.Right + 18, bounds.Bottom);
			rc.Stroke(lineColor, 2);
			rc.ClosePath(false);

			if (!state.ADIRU)
			{
				rc.DrawString("ALT", ref bounds, font22, Color.Red, VerticalAlignment.Middle, HorizontalAlignment.Center);
				return;
			}

			rc.PushClip(bounds);
			rc.PushOpacity(0.3f);
			rc.FillRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, Color.Black);
			rc.Pop();

			int sampleLength = 1100;

			var originalAltitude = altitude;
			// Worked case: at 12340 the window runs from 11790 to 12862.5, ticks run from 11800 to
			// 12800, and labels appear at 12000 and 12500, shown as 120 and 125.
			var verticalMinAltitude = originalAltitude - sampleLength * 0.5f;
			var bottomMin = originalAltitude + sampleLength * 0.475f;
			int verticalInterval = 100;
			var y = Math.Floor(verticalMinAltitude / verticalInterval);
			y *= verticalInterval;

			rc.BeginPath();

			for (double i = y; i <= bottomMin; i += verticalInterval)
			{
				int width = 10;

				if (i < verticalMinAltitude || i > bottomMin)
					continue;

				var lineY = InstrumentUtils.ToControl(verticalMinAltitude, bottomMin, ref bounds, i);

				rc.MoveTo(bounds.Right - width, lineY);
				rc.LineTo(bounds.Right, lineY);
			}

			rc.Stroke(Color.LightGray, 1);
			rc.ClosePath(false);

			for (double i = y; i <= bottomMin; i += verticalInterval)
			{
				int width = 10;
				bool renderText = false;
				if (i % 500 == 0)
				{
					renderText = true;
				}

				if (i < verticalMinAltitude || i > bottomMin)
					continue;

				var lineY = InstrumentUtils.ToControl(verticalMinAltitude, bottomMin, ref bounds, i);

				if (renderText)
				{
					var textBounds = new Microsoft.Xna.Framework.Rectangle(bounds.X, (int)lineY - 10, (int)(bounds.Width - width), 20);
					stringBuilder.Clear();
					stringBuilder.AppendDecimal((long)i / 100, 3);
					rc.DrawString(stringBuilder, ref textBounds, font22, Color.LightGray, VerticalAlignment.Middle, HorizontalAlignment.Left);
				}
			}

			rc.Pop();

			// altitude is represented like this : 544 instead of 54400

			#region Altitude value
			var altitudeBounds = bounds;

			// The bug clip area is shifted left by half the tape width, so the bug can sit on the
			// tape's left side.
			altitudeBounds.Offset(-bounds.Width / 2, 0);

			rc.PushClip(altitudeBounds);

			float positionY = 0;

			if (autopilotAltitudeTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotAltitudeTargetState, out positionY);
			}

			positionY = FlightSimUtils.ConvertMetersToFeet(positionY);

			var positionYControl = InstrumentUtils.ToControl(verticalMinAltitude, bottomMin, ref bounds, positionY);
			var p1x = bounds.X + 10;
			var p1y = positionYControl;

			InstrumentUtils.RenderBug(rc, p1x, p1y, (float)Microsoft.Xna.Framework.MathHelper.ToRadians(270), 3.25f, true);

			rc.Pop();
			#endregion

			#region second value method

			// Yellow outlines for the readout box and the taller box for the last two digits. A
			// second black fill 5 pixels further left covers the tape behind the readout.
			rc.BeginPath();
			rc.AddRectangle(bounds.X - 4, bounds.Y + 176, 116, 44);
			rc.AddRectangle(bounds.Right + 1, bounds.Y + 163, 36, 71);
			rc.Stroke(Color.Yellow, 3);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			rc.BeginPath();
			rc.AddRectangle(bounds.X - 9, bounds.Y + 176, 116, 44);
			rc.Fill(Color.Black);
			rc.ClosePath(false);
			#endregion

			var selectionBounds = new Microsoft.Xna.Framework.Rectangle(bounds.X - 4, bounds.Y + 176, 116, 44);
			var backgroundBounds = new Microsoft.Xna.Framework.Rectangle(bounds.Right + 1, bounds.Y + 163, 36, 71);

			int first2DigitTextSize = font18;

			var textSizeForTwoDigits = rc.MeasureString(first2DigitTextSize, "0");

			var previous2DigitBounds = false;

			#region 200s and up method

			#region First

			rc.PushClip(backgroundBounds);

			// Last-two-digits drum: floor(altitude / 20) sets the step, and the remainder moves it
			// smoothly. For example, 12345 gives step 617, which is 12340, with a fraction of
			// 0.25.
			float wholeSizeAltitude = (float)Math.Floor((double)(originalAltitude / 20));
			float decimalAlt = originalAltitude / 20 - wholeSizeAltitude;

			Microsoft.Xna.Framework.Rectangle numberBounds = new Microsoft.Xna.Framework.Rectangle(backgroundBounds.X - (int)(0 * textSizeForTwoDigits.X), (int)(selectionBounds.Center.Y - textSizeForTwoDigits.Y * 0.5f), backgroundBounds.Width, (int)textSizeForTwoDigits.Y);
			RenderReelAltitudeNumber(rc, wholeSizeAltitude * 20, decimalAlt, textSizeForTwoDigits, numberBounds, previous2DigitBounds);
			rc.Pop();

			#endregion


			#region Second
			rc.PushClip(selectionBounds);

			// The hundreds drum holds still until the last 20 percent of each hundred, then turns.
			// A fraction of 0.9 becomes 1 - 0.1 / 0.2 = 0.5, while 12345 has a fraction of 0.45
			// and stays at 0. The thousands drum uses the last 2 percent and the ten-thousands
			// drum the last 0.2 percent, so all three turn during the same final 20 feet as the
			// two-digit drum.
			wholeSizeAltitude = (float)Math.Floor((double)(originalAltitude / 100));
			decimalAlt = originalAltitude / 100 - wholeSizeAltitude;
			if (decimalAlt >= 0.8)
				decimalAlt = 1 - (1 - decimalAlt) / 0.2f;
			else decimalAlt = 0;

			// The flag is never reset, so it carries to the higher drums. Below 100 feet all three
			// upper drums use it, below 1000 feet the thousands and ten-thousands drums, and below
			// 10000 feet only the ten-thousands drum.
			if (originalAltitude < 100)
				previous2DigitBounds = true;

			var numberBounds3 = new Microsoft.Xna.Framework.Rectangle(backgroundBounds.X - (int)(1 * textSizeForTwoDigits.X), (int)(selectionBounds.Center.Y - textSizeForTwoDigits.Y * 0.5f), 16, (int)textSizeForTwoDigits.Y);
			RenderReelNumber(rc, wholeSizeAltitude, decimalAlt, textSizeForTwoDigits, numberBounds3, previous2DigitBounds, first2DigitTextSize);

			rc.Pop();
			#endregion

			#region 1000th
			rc.PushClip(selectionBounds);

			wholeSizeAltitude = (float)Math.Floor((double)(originalAltitude / 1000));
			decimalAlt = originalAltitude / 1000 - wholeSizeAltitude;
			if (decimalAlt >= 0.98)
				decimalAlt = 1 - (1 - decimalAlt) / 0.02f;
			else decimalAlt = 0;

			if (originalAltitude < 1000)
				previous2DigitBounds = true;

			var numberBounds2 = new Microsoft.Xna.Framework.Rectangle(backgroundBounds.X - (int)(2 * textSizeForTwoDigits.X), (int)(selectionBounds.Center.Y - textSizeForTwoDigits.Y * 0.5f), 16, (int)textSizeForTwoDigits.Y);
			RenderReelNumber(rc, wholeSizeAltitude, decimalAlt, textSizeForTwoDigits, numberBounds2, previous2DigitBounds, first2DigitTextSize);

			rc.Pop();
			#endregion
			#endregion

			#region / 10000
			rc.PushClip(selectionBounds);

			wholeSizeAltitude = (float)Math.Floor((double)(originalAltitude / 10000));
			decimalAlt = originalAltitude / 10000 - wholeSizeAltitude;
			if (decimalAlt >= 0.998)
				decimalAlt = 1 - (1 - decimalAlt) / 0.002f;
			else decimalAlt = 0;

			if (originalAltitude < 10000)
				previous2DigitBounds = true;

			var numberBounds4 = new Microsoft.Xna.Framework.Rectangle(backgroundBounds.X - (int)(3 * textSizeForTwoDigits.X), (int)(selectionBounds.Center.Y - textSizeForTwoDigits.Y * 0.5f), 16, (int)textSizeForTwoDigits.Y);
			RenderReelNumber(rc, wholeSizeAltitude, decimalAlt, textSizeForTwoDigits, numberBounds4, previous2DigitBounds, first2DigitTextSize);

			rc.Pop();
			#endregion


			#region Flight level
			float targetAltitude = 0;

			if (autopilotAltitudeTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotAltitudeTargetState, out targetAltitude);
			}

			var selectedAltitude = FlightSimUtils.ConvertMetersToFeet(targetAltitude);

			stringBuilder.Clear();

			// A rounded selected altitude above 18000 is shown as a flight level: FL followed by
			// the hundreds, so 35000 reads FL350. Otherwise the value is shown in feet.
			if (Math.Round(selectedAltitude) > 18000)
			{
				stringBuilder.Append("FL");
				stringBuilder.AppendDecimal((long)(Math.Round(selectedAltitude) / 100), 0);
			}
			else
			{
				stringBuilder.AppendDecimal((long)Math.Round(selectedAltitude), 0);
			}

			rc.DrawString(stringBuilder, bounds.X - 5, bounds.Y - 35, bounds.Width + 32, 35, font22, InstrumentUtils.GarminBlue, TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			#endregion
		}

		/// <summary>
		/// Draws a drum of digits stacked size.Y apart, with the current digit of unit centered and
		/// the next digits above it. The whole stack shifts down by floating × size.Y, so the next
		/// digit slides into the center as floating approaches 1. Digits wrap modulo 10, with
		/// negative remainders corrected. With reelStart the loop starts at 1, so the centered
		/// digit, a leading zero in that case, is not drawn.
		/// </summary>
		private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Microsoft.Xna.Framework.Vector2 size, Microsoft.Xna.Framework.Rectangle numberBounds, bool reelStart, int font)
		{
			int start = -3;
			if (reelStart)
				start = 1;

			for (int i = start; i < 3; i++)
			{
				var digit = unit + i;

				digit %= 10;
				if (digit < 0)
					digit = 10 + digit;

				rc.DrawString(digits[(int)digit],
					 numberBounds.X,
					 numberBounds.Center.Y - size.Y * 0.5f - i * size.Y + size.Y * floating,
					 numberBounds.Width,
					 size.Y,
					 font,
					 InstrumentUtils.GarminGreen,
					 TextFormatFlags.HCenter | TextFormatFlags.VCenter);
			}
		}

		/// <summary>
		/// Built on first use and reused on later frames. Its keys must cover every remainder that
		/// is not negative.
		/// </summary>
		static Dictionary<int, System.Text.StringBuilder> twentyDigits = null;
		private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Microsoft.Xna.Framework.Vector2 size, Microsoft.Xna.Framework.Rectangle numberBounds, bool reelStart)
		{
			// The label builders are made once and reused every frame. The keys must cover every
			// value lastTwoDigits can take after the remainder: 0, 20, 40, 60 and 80.
			if (twentyDigits == null)
			{
				twentyDigits = new Dictionary<int, System.Text.StringBuilder>();
				twentyDigits.Add(00, new System.Text.StringBuilder("00"));
				twentyDigits.Add(20, new System.Text.StringBuilder("20"));
				twentyDigits.Add(40, new System.Text.StringBuilder("40"));
				twentyDigits.Add(60, new System.Text.StringBuilder("60"));
				twentyDigits.Add(80, new System.Text.StringBuilder("80"));
			}

			int start = 0;
			if (reelStart)
				start = 0;

			// Starts 60 below the nearest multiple of 20, giving six labels up to start + 100.
			// Worked case: unit 12340 gives 12280, and the labels read 80, 00, 20, 40, 60, 80;
			// 12340 falls at iOffsetBy 0, the center row.
			start = (int)(Math.Round(unit / 20, MidpointRounding.AwayFromZero)) * 20 - 60;


			float iOffsetBy = -3;

			for (int i = start; i < start + 120; i += 20)
			{
				int lastTwoDigits = i;

				lastTwoDigits %= 100;

				var drawingBounds = new Microsoft.Xna.Framework.Rectangle(numberBounds.X,
					(int)(numberBounds.Center.Y - size.Y * 0.5f - iOffsetBy * size.Y + size.Y * floating),
					numberBounds.Width,
					(int)size.Y);

				// A negative altitude gives a negative remainder in C#, and that label is skipped
				// rather than looked up in the dictionary.
				if (lastTwoDigits >= 0)
				{
					rc.DrawString(twentyDigits[lastTwoDigits],
					 drawingBounds.X,
					 drawingBounds.Y,
					 drawingBounds.Width,
					 drawingBounds.Height,
					 font18,
					 InstrumentUtils.GarminGreen,
					 TextFormatFlags.HCenter | TextFormatFlags.VCenter);
				}

				iOffsetBy += 1f;
			}
		}

		/// <summary>
		/// Scratch buffer shared by every drawing method. Callers clear it before appending.
		/// </summary>
		private static System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

		#region Altimeter numbers
		/// <summary>
		/// Ready-made single-digit builders, indexed 0 to 9 by RenderReelNumber.
		/// </summary>
		private static System.Text.StringBuilder[] digits = new System.Text.StringBuilder[]
		{
			new System.Text.StringBuilder("0"),
			new System.Text.StringBuilder("1"),
			new System.Text.StringBuilder("2"),
			new System.Text.StringBuilder("3"),
			new System.Text.StringBuilder("4"),
			new System.Text.StringBuilder("5"),
			new System.Text.StringBuilder("6"),
			new System.Text.StringBuilder("7"),
			new System.Text.StringBuilder("8"),
			new System.Text.StringBuilder("9"),
};
		#endregion

		/// <summary>
		/// Map section: the compass and route first, then text at the top. It shows wind direction
		/// and speed, plus a wind arrow when true airspeed exceeds 100 knots and wind exceeds 2
		/// knots, along with ground speed and true airspeed. When a next-waypoint name exists it
		/// adds the waypoint's name, magnetic bearing, distance and time en route.
		/// </summary>
		private static void DrawHSISection(ref State state, RenderingContext rc, Microsoft.Xna.Framework.Rectangle bounds)
		{
			RenderCompass(ref state, rc, bounds.Width, bounds.Height);

			float tas = 0;
			float gs = 0;
			if (groundspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(trueAirspeedState, out tas);
				StateManager.GetValue(groundspeedState, out gs);
				tas = (float)FlightSimUtils.ConvertMetersPerSecToKnots(tas);
				gs = (float)FlightSimUtils.ConvertMetersPerSecToKnots(gs);
			}

			float heading = 0;
			float windDirection = 0;
			float windVelocity = 0;

			if (headingState != StateHandle.Invalid)
			{
				StateManager.GetValue(headingState, out heading);
			}

			if (windDirectionState != StateHandle.Invalid)
			{
				StateManager.GetValue(windDirectionState, out windDirection);
			}

			if (windDirectionState != StateHandle.Invalid)
			{
				StateManager.GetValue(windVelocityState, out windVelocity);
			}

			// Wind direction and heading both become magnetic radians, so their difference turns
			// the wind arrow correctly relative to the aircraft.
			var windDirectionDegrees = FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(windDirection));

			heading = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(heading)));
			windDirection = MathHelper.ToRadians(windDirectionDegrees);
			windVelocity = (float)FlightSimUtils.ConvertMetersPerSecToKnots(windVelocity);

			var windPosition = new Microsoft.Xna.Framework.Rectangle(35, 55, 105, 65);
			stringBuilder.Clear();

			if (tas > 100)
				stringBuilder.AppendDecimal((long)windDirectionDegrees, 3);
			else
				stringBuilder.Append("---");

			// The slash and the wind speed are placed after the measured width of the text before
			// them, so they stay aligned whatever the digit count.
			var size = rc.MeasureString(font18, stringBuilder);
			var nextPosition = size.X;
			rc.DrawString(stringBuilder, windPosition.X, windPosition.Y, font18, InstrumentUtils.GarminGreen);
			stringBuilder.Clear();
			stringBuilder.Append("/");
			size = rc.MeasureString(font18, stringBuilder);

			rc.DrawString("/", windPosition.X + nextPosition, windPosition.Y, font18, Color.White);
			nextPosition += size.X + 2;

			stringBuilder.Clear();
			if (tas > 100)
				stringBuilder.AppendDecimal((long)windVelocity, 0);
			else
				stringBuilder.Append("-");

			rc.DrawString(stringBuilder, windPosition.X + nextPosition, windPosition.Y, font18, InstrumentUtils.GarminGreen);

			if (tas > 100)
			{
				if (windVelocity > 2)
				{
					rc.PushTranslation(windPosition.X + 28, windPosition.Y + 44);
					// The arrow is rotated by the wind direction relative to the heading.
					rc.PushRotation(-(heading - windDirection));

					rc.BeginPath();
					rc.MoveTo(0, -16);
					rc.LineTo(0, 16);
					rc.Stroke(InstrumentUtils.GarminGreen, 2);
					rc.ClosePath(false);

					rc.BeginPath();

					rc.MoveTo(-6, 4);
					rc.LineTo(0, 16);
					rc.LineTo(6, 4);
					rc.Stroke(InstrumentUtils.GarminGreen, 2);
					rc.ClosePath(false);

					rc.Pop();
					rc.Pop();
				}
			}

			float indicatedAirspeed = 0;
			if (airspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(airspeedState, out indicatedAirspeed);
			}

			var speedAndWindBounds = new Microsoft.Xna.Framework.Rectangle(35, 20, 250, 31);
			stringBuilder.Clear();
			stringBuilder.Append("GS");
			rc.DrawString(stringBuilder, speedAndWindBounds.X, speedAndWindBounds.Y, 30, 30, font16, Color.LightGray, TextFormatFlags.WordWrap | TextFormatFlags.HCenter);

			stringBuilder.Clear();
			stringBuilder.AppendDecimal((long)gs, 0);
			rc.DrawString(stringBuilder, speedAndWindBounds.X + 36, speedAndWindBounds.Y, 55, 30, font18, InstrumentUtils.GarminGreen, TextFormatFlags.WordWrap | TextFormatFlags.Right);

			stringBuilder.Clear();
			stringBuilder.Append("TAS");
			rc.DrawString(stringBuilder, speedAndWindBounds.X + 103, speedAndWindBounds.Y, 41, 30, font16, Color.LightGray, TextFormatFlags.WordWrap | TextFormatFlags.HCenter);

			stringBuilder.Clear();
			if (indicatedAirspeed > 15.4333)
				stringBuilder.AppendDecimal((long)tas, 0);
			else
				stringBuilder.Append("---");

			rc.DrawString(stringBuilder, speedAndWindBounds.X + 136, speedAndWindBounds.Y, 61, 30, font18, InstrumentUtils.GarminGreen, TextFormatFlags.WordWrap | TextFormatFlags.Right);

			string identifier = string.Empty;
			float ete = 0;
			double distanceToNext = 0;
			float desiredTrack = 0;

			StateManager.GetValue(gpsDistanceToNextState, out distanceToNext);
			StateManager.GetValue(gpsBearingState, out desiredTrack);
			StateManager.GetValue(gpsETEToNextState, out ete);
			StateManager.GetValue(flightPlanNextWptNameState, out identifier);

			if (!string.IsNullOrEmpty(identifier))
			{
				desiredTrack = FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(desiredTrack));
				rc.DrawString(identifier, 490, 8, 175, 31, font18, Color.White, TextFormatFlags.VCenter | TextFormatFlags.Right);
				stringBuilder.Clear();
				stringBuilder.AppendDecimal((long)desiredTrack, 0);
				rc.DrawString(stringBuilder, 669, 8, 74, 31, font18, InstrumentUtils.GarminGreen, TextFormatFlags.VCenter | TextFormatFlags.Right);
				rc.DrawString("°", 743, 8, 23, 31, font18, InstrumentUtils.GarminBlue, TextFormatFlags.VCenter | TextFormatFlags.Left);

				stringBuilder.Clear();
				stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertMetersToNauticalMiles((float)distanceToNext), 1);
				rc.DrawString(stringBuilder, 573, 40, 149, 31, font18, InstrumentUtils.GarminGreen, TextFormatFlags.VCenter | TextFormatFlags.Right);

				rc.DrawString("NM", 721, 42, 46, 31, font16, InstrumentUtils.GarminBlue, TextFormatFlags.VCenter | TextFormatFlags.Left);

				stringBuilder.Clear();
				{
					if (!float.IsNaN(ete))
					{
						// At one hour or more the time shows as hours:minutes, otherwise as
						// minutes:seconds. For example, 3725 seconds uses hours 1 and minutes 2,
						// and 125 seconds uses minutes 2 and seconds 5. NaN shows as blanks.
						var timeToDisplay = TimeSpan.FromSeconds(ete);

						if (timeToDisplay.Hours >= 1)
						{
							stringBuilder.AppendDecimal((long)timeToDisplay.Hours, 2);
							stringBuilder.Append(":");
							stringBuilder.AppendDecimal((long)timeToDisplay.Minutes, 2);
						}
						else
						{
							stringBuilder.AppendDecimal((long)timeToDisplay.Minutes, 2);
							stringBuilder.Append(":");
							stringBuilder.AppendDecimal((long)timeToDisplay.Seconds, 2);
						}
					}
					else
						stringBuilder.Append("__:__");
				}

				rc.DrawString(stringBuilder, 570, 71, 190, 31, font18, InstrumentUtils.GarminGreen, TextFormatFlags.VCenter | TextFormatFlags.Right);
			}
		}

		/// <summary>
		/// Map and compass rose. In ARC and PLAN the rose has radius 492 and the aircraft sits near
		/// the bottom at (384, 624); other modes use radius 246 with the aircraft at the vertical
		/// center. With ADIRU valid it reparses the route when its stamp changes, then draws the
		/// route and traffic and hides anything past the rose. After that come the dashed range
		/// rings with labels, the heading-rotated compass, the heading bug, the track diamond and
		/// the aircraft symbol.
		/// </summary>
		private static void RenderCompass(ref State state, RenderingContext rc, int width, int height)
		{
			int size = 492 * 2;
			int halfSize = 492;

			var roseBounds = new Microsoft.Xna.Framework.Rectangle(-(size - width) / 2, 132, size, size);
			var fullScreenBounds = new Microsoft.Xna.Framework.Rectangle(768, 0, width, 132 + halfSize);


			var currentMapMode = (MapMode)state.MapMode;

			// Both layouts center the rose horizontally at x = 384. Only ARC and PLAN center it on
			// the aircraft vertically.
			if (currentMapMode == MapMode.ARC || currentMapMode == MapMode.PLAN)
			{
				size = 492 * 2;
				halfSize = 492;
				roseBounds = new Microsoft.Xna.Framework.Rectangle(-(size - width) / 2, 132, size, size);
			}
			else
			{
				size = 492;
				halfSize = (int)(halfSize * 0.5f);
				roseBounds = new Microsoft.Xna.Framework.Rectangle(-(size - width) / 2, 132, size, size);
				fullScreenBounds = new Microsoft.Xna.Framework.Rectangle(768, 0, width, height);
			}

			float nav1Course = 0;
			float nav1Bearing = 0;
			float nav1Localizer = 0;
			double nav1DME = 0;
			double nav1Lati = 0;
			double nav1Longi = 0;
			string nav1Name = string.Empty;
			float nav1NormalizedGlideslope = 0;
			double nav1Altitude = 0;

			float heading = 0;

			float gpsTrack = 0;
			float gpsXtrackDistance = 0;
			float gpsBearing = 0;
			double gpsDistanceToNext = 0;
			float gpsEte = 0;
			double gpsLati = 0;
			double gpsLongi = 0;
			double gpsAltitude = 0;

			string gpsDesignation = string.Empty;

			double aircraftLatitude = 0;
			double aircraftLongitude = 0;

			if (latitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(latitudeState, out aircraftLatitude);
			}

			if (longitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(longitudeState, out aircraftLongitude);
			}

			// aircraft heading
			if (headingState != StateHandle.Invalid)
			{
				StateManager.GetValue(headingState, out heading);
			}

			// gps desired track
			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out gpsTrack);
				gpsTrack = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(gpsTrack)));
			}

			// nav source dependent
			if (state.NavSource == NavSource.GPS)
			{
				if (gpsDesiredTrackState != StateHandle.Invalid)
				{
					StateManager.GetValue(gpsDistanceToNextState, out gpsDistanceToNext);
					StateManager.GetValue(gpsDesiredTrackState, out gpsTrack);
					StateManager.GetValue(gpsCrossTrackDistanceState, out gpsXtrackDistance);
					StateManager.GetValue(gpsETEToNextState, out gpsEte);
					StateManager.GetValue(flightPlanNextWptNameState, out gpsDesignation);
					StateManager.GetValue(gpsAltitudeState, out gpsAltitude);
					StateManager.GetValue(gpsLongitudeState, out gpsLongi);
					StateManager.GetValue(gpsLatitudeState, out gpsLati);

					var t = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(aircraftLatitude, aircraftLongitude, gpsLati, gpsLongi)));
				}
			}
			else
			{
				if (nav1CourseState != StateHandle.Invalid)
				{
					StateManager.GetValue(nav1DistanceState, out nav1DME);
					StateManager.GetValue(nav1CourseState, out nav1Course);
					StateManager.GetValue(nav1AltitudeState, out nav1Altitude);
					StateManager.GetValue(nav1LongitudeState, out nav1Longi);
					StateManager.GetValue(nav1LatitudeState, out nav1Lati);
					StateManager.GetValue(nav1NameState, out nav1Name);
					StateManager.GetValue(nav1LocalizerAngleState, out nav1NormalizedGlideslope);
					nav1Course = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(nav1Course)));
					var temp = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(aircraftLatitude, aircraftLongitude, nav1Lati, nav1Longi)));
				}
			}

			int originX = 0;
			int originY = 0;

			if (currentMapMode == MapMode.ARC || currentMapMode == MapMode.PLAN)
			{
				originX = roseBounds.Center.X;
				originY = fullScreenBounds.Bottom;
			}
			else
			{
				originX = roseBounds.Center.X;
				originY = fullScreenBounds.Center.Y;
			}

			int mapRange = state.Range;

			rc.PushClip(fullScreenBounds);

			var lineColor = Color.Red;

			long tempLong;
			int x;

			if (state.ADIRU)
			{
				lineColor = Color.White;
				tempLong = 0;
				x = 0;
				
				if (flightplanUpdateTimeState != StateHandle.Invalid)
				{
					StateManager.GetValue(flightplanUpdateTimeState, out tempLong);
					StateManager.GetValue(flightPlanNextWptIndexState, out x);
				}
				

				// The route is reparsed only when the flight plan's update stamp differs from the
				// one this instance stored. The route is comma-separated names, and the
				// coordinates are space-separated pairs of latitude and longitude joined by a
				// comma. The stamp is stored before the length check, so a mismatched pair is not
				// tried again until the stamp changes.
				if (state.LastFPLUpdateTime != tempLong)
				{
					StateManager.GetValue(flightPlanRouteState, out string s1);
					StateManager.GetValue(flightPlanCoordinates, out string s2);
					state.LastFPLUpdateTime = tempLong;

					var designations = s1.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					var coordinates = s2.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

					// A length mismatch keeps the previous cache. For example, route A,B with
					// coordinates 10.5,20.25 and 11,21 gives latitudes 10.5 and 11.
					if (designations.Length == coordinates.Length)
					{
						fplLatitudes = new double[designations.Length];
						fplLongitudes = new double[designations.Length];
						fplNames = new string[designations.Length];

						for (int i = 0; i < designations.Length; i++)
						{
							var designation = designations[i];
							
							// Each coordinate entry holds latitude and longitude separated by a
							// comma. A value that is missing or fails to parse becomes 0.
							var cSplit = coordinates[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
							if (cSplit.Length > 0)
								double.TryParse(cSplit[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fplLatitudes[i]);
							if (cSplit.Length > 1)
								double.TryParse(cSplit[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fplLongitudes[i]);
							fplNames[i] = designation;
						}
					}
				}

				if (fplLatitudes != null)
				{
					double lati2 = MathHelperD.ToRadians(aircraftLatitude);
					double longi2 = MathHelperD.ToRadians(aircraftLongitude);

					// Each waypoint is placed by its own bearing and distance from the aircraft.
					// Scale is halfSize pixels per map range, so with range 40 and halfSize 492 a
					// waypoint 20 NM away lands 246 pixels out.
					double lastX = originX;
					double lastY = originY;
					float scale = halfSize;

					for (int i = 0; i < fplLatitudes.Length; i++)
					{
						double latiNext = MathHelperD.ToRadians(fplLatitudes[i]);
						double longiNext = MathHelperD.ToRadians(fplLongitudes[i]);

						var bearing = FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(lati2, longi2, latiNext, longiNext));

						var distance = FlightSimUtils.ConvertMetersToNauticalMiles((float)Geodesy.Distance(Ellipsoid.Default, lati2, longi2, latiNext, longiNext));

						int range = mapRange;
						float distanceBounded = distance * scale / range;

						// Subtracting 90 degrees and the heading makes a waypoint dead ahead point
						// straight up. Its bearing in degrees equals the heading in radians, which
						// leaves -π/2: cosine 0 and sine -1.
						double rotationAdjust = MathHelperD.ToRadians(bearing - 90) - heading;
						double sin = Math.Cos(rotationAdjust);
						double cos = Math.Sin(rotationAdjust);

						var sinX = (float)(originX + (sin * distanceBounded));
						var cosY = (float)(originY + (cos * distanceBounded));

						// The first waypoint starts its own segment, which has zero length. Each
						// later segment joins it to the previous waypoint.
						if (i == 0)
						{
							lastX = sinX;
							lastY = cosY;
						}


						rc.BeginPath();
						rc.MoveTo((int)lastX, (int)lastY);
						rc.LineTo(sinX, cosY);
						rc.Stroke(InstrumentUtils.GarminGreen, 2);
						rc.ClosePath(false);

						// draw a small diamond
						{
							var rSize = 5;
							rc.MoveTo(sinX, cosY - rSize);
							rc.LineTo(sinX + rSize, cosY);
							rc.LineTo(sinX, cosY + rSize);
							rc.LineTo(sinX - rSize, cosY);
							rc.LineTo(sinX, cosY - rSize);
						}

						Color currentColor = InstrumentUtils.GarminGreen;

						// The waypoint at the flight plan's next index is white, and the others
						// are green.
						if (x == i)
						{
							currentColor = Color.White;
						}

						rc.Stroke(currentColor, 2);
						rc.ClosePath(false);

						rc.DrawString(fplNames[i], sinX + 10, cosY - 15, font12, currentColor);

						lastX = sinX;
						lastY = cosY;
					}
				}

				bool onGround = false;
				if (isOnGroundState != StateHandle.Invalid)
				{
					StateManager.GetValue(isOnGroundState, out onGround);
					if (!onGround)
					{
						float aircraftAltitude = 0;
						if (altitudeState != StateHandle.Invalid)
						{
							StateManager.GetValue(altitudeState, out aircraftAltitude);
						}

						// Traffic is drawn only when the aircraft is not on the ground.
						InstrumentUtils.DrawTraffic(rc, halfSize, aircraftAltitude, heading, aircraftLatitude, aircraftLongitude, originX, originY, mapRange, font14);
					}
				}

				// The black ring is drawn after the route and traffic so it covers whatever lies
				// beyond the rose.
				rc.DrawCircle(originX, originY, halfSize + 150, Color.Black, 300, 0, 360);
			}

			// ARC and PLAN draw only the arc from -165 to -10 degrees, above the aircraft. Other
			// modes draw full circles.
			int a1 = 0;
			int a2 = 360;

			if (currentMapMode == MapMode.ARC || currentMapMode == MapMode.PLAN)
			{
				a1 = -165;
				a2 = -10;
			}

			rc.PushTranslation(roseBounds.Center.X, roseBounds.Center.Y);

			int radius = 0;
			rc.BeginPath();

			float step = 1;
			float add = 0;
			float correction = 0;
			float correction2 = 0;

			// Worked case in ARC or PLAN with range 40: rings at 10, 20 and 30 NM with radii 123,
			// 246 and 369. In other modes the step is half the range and counting starts at 0, so
			// one visible ring at half the range remains.
			if (currentMapMode == MapMode.ARC || currentMapMode == MapMode.PLAN)
			{
				step = mapRange / 4f;
				add = step;
				correction = -30;
				correction2 = -155;
			}
			else
			{
				step = mapRange / 2f;
				correction = float.NaN;
				correction2 = -220;
			}


			int step1 = 0;
			for (float x2 = add; x2 < mapRange; x2 += step)
			{
				radius = (int)(((float)x2 / mapRange) * halfSize);

				bool state1 = true;

				float offset = 7;

				// The dash angle shrinks for the outer rings, from 7 to 3.5 and then 7/3 degrees,
				// so dash lengths stay similar as the radius grows. Alternating MoveTo and LineTo
				// makes the gaps.
				if (step1 == 1)
					offset /= 2;
				else if (step1 == 2)
					offset /= 3;

				for (float i = a1; i < a2; i += offset)
				{
					var degreeAngle = MathHelper.ToRadians(i);
					var cos = Math.Cos(degreeAngle);
					var sin2 = Math.Sin(degreeAngle);

					var cosX = (float)(0 + (cos * radius));
					var sinY = (float)(0 + (sin2 * radius));

					if (state1)
					{
						rc.MoveTo(cosX, sinY);
						state1 = false;
					}
					else
					{
						rc.LineTo(cosX, sinY);
						state1 = true;
					}
				}
				step1++;
			}

			rc.Stroke(lineColor, 3);
			rc.ClosePath(false);


			// The first ring is never labeled. Labels show whole values without decimals and
			// others with one, so 2.5 reads 2.5. In modes other than ARC and PLAN, the NaN
			// correction skips the first label position.
			step1 = 0;
			for (float x2 = add; x2 < mapRange; x2 += step)
			{
				radius = (int)(((float)x2 / mapRange) * halfSize);

				if (!float.IsNaN(correction))
				{
					var degreeAngle = MathHelper.ToRadians(correction);
					var cos = Math.Cos(degreeAngle);
					var sin2 = Math.Sin(degreeAngle);

					var cosX = (float)(0 + (cos * radius));
					var sinY = (float)(0 + (sin2 * radius));

					if (step1 != 0)
					{
						stringBuilder.Clear();
						if (x2 % 1 == 0)
							stringBuilder.AppendDecimal((long)x2, 0);
						else
							stringBuilder.AppendFixedPoint(x2, 1);
						rc.DrawString(stringBuilder, cosX - 25, sinY + 25, font16, InstrumentUtils.GarminBlue);
					}

				}

				var degreeAngle2 = MathHelper.ToRadians(correction2);
				var cos2 = Math.Cos(degreeAngle2);
				var sin3 = Math.Sin(degreeAngle2);

				var cosX2 = (float)(0 + (cos2 * radius));
				var sinY2 = (float)(0 + (sin3 * radius));

				if (step1 != 0)
				{
					stringBuilder.Clear();
					if (x2 % 1 == 0)
						stringBuilder.AppendDecimal((long)x2, 0);
					else
						stringBuilder.AppendFixedPoint(x2, 1);

					if (currentMapMode == MapMode.ARC || currentMapMode == MapMode.PLAN)
					{
						rc.DrawString(stringBuilder, cosX2 + 5, sinY2 + 5, font16, InstrumentUtils.GarminBlue);
					}
					else
						rc.DrawString(stringBuilder, cosX2 + 15, sinY2 - 15, font16, InstrumentUtils.GarminBlue);
				}

				step1++;
			}
			rc.Pop();

			// flags

			if (!state.ADIRU)
			{
				var flagBounds = new Microsoft.Xna.Framework.Rectangle(roseBounds.X, roseBounds.Y + roseBounds.Height / 8, roseBounds.Width, roseBounds.Height);
				rc.DrawString("HDG", ref flagBounds, font22, Color.Red, VerticalAlignment.Top, HorizontalAlignment.Center);
			}

			// rotation
			rc.PushTranslation(originX, originY);
			// Everything up to the matching Pop turns with -heading, so the compass marks move as
			// the aircraft turns.
			rc.PushRotation(-heading);

			// evey 5 degrees
			if (state.ADIRU)
			{
				rc.BeginPath();
				for (int i = 0; i < 360; i += 5)
				{
					rc.PushRotation(i * MathHelper.TwoPi / 360f);
					// Ticks every 5 degrees. Multiples of 10 get the long 15-pixel tick, since
					// every multiple of 30 is also a multiple of 10.
					if (i % 30 == 0 || i % 10 == 0)
					{
						rc.MoveTo(halfSize + 15, 0);
						rc.LineTo(halfSize, 0);
					}
					else if (i % 5 == 0)
					{
						rc.MoveTo(halfSize + 5, 0);
						rc.LineTo(halfSize, 0);
					}

					rc.Pop();
				}

				rc.Stroke(lineColor, 2);
				rc.ClosePath(false);

				int modulo = 30;
				if (currentMapMode == MapMode.ARC || currentMapMode == MapMode.PLAN)
				{
					modulo = 10;
				}

				// Labels show degrees in tens. They appear every 30 degrees in the small rose and
				// every 10 in ARC and PLAN, with the larger font at multiples of 30.
				for (int i = 0; i < 360; i += modulo)
				{
					stringBuilder.Clear();

					var textFont = font14;

					if (i % 30 == 0)
						textFont = font22;


					stringBuilder.AppendDecimal(i / 10, 0);
					var textSize = rc.MeasureString(textFont, stringBuilder);

					rc.PushSnapImageToGrid(false);
					rc.PushRotation(i * MathHelper.TwoPi / 360f);
					// Rotate, move out past the rose by 1.4 text heights, then center the text box
					// on that point. The four Pops undo the snap setting, the rotation and both
					// translations.
					rc.PushTranslation(0, -(halfSize + textSize.Y * 1.4f));
					rc.PushTranslation(-textSize.X * 0.5f, -textSize.Y * 0.5f);
					rc.DrawString(stringBuilder, 0, 0, textFont, Color.White);
					rc.Pop();
					rc.Pop();
					rc.Pop();
					rc.Pop();
				}
			}

			rc.Pop();

			rc.DrawCircle(0, 0, halfSize, lineColor, 2);

			// gps desired track

			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out gpsTrack);
				gpsTrack = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(gpsTrack)));
			}

			if (state.ADIRU)
			{
				// bug
				float headingTarget = 0;

				if (autopilotHeadingTargetState != StateHandle.Invalid)
				{
					StateManager.GetValue(autopilotHeadingTargetState, out headingTarget);
				}

				// Both values are radians, so the bug sits at the target's angle relative to the
				// current heading on the rose's edge.
				rc.PushRotation((float)headingTarget - heading);
				rc.PushTranslation(0, -halfSize);

				// draw triangle
				rc.BeginPath();
				rc.AddTriangle(0, 0, -12, -24, 12, -24);
				rc.Stroke(InstrumentUtils.GarminBlue, 2);
				rc.ClosePath(false);

				rc.Pop();
				rc.Pop();

				// gps track
				if (courseState != StateHandle.Invalid)
				{
					StateManager.GetValue(courseState, out gpsTrack);
					gpsTrack = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(gpsTrack)));
				}

				int halfSmallSize = 7;
				int smallSize = 10;

				// The green diamond just inside the rose marks the course relative to the heading.
				rc.PushRotation((float)gpsTrack - heading);
				rc.PushTranslation(0, -halfSize + smallSize);

				// draw diamond
				rc.BeginPath();
				rc.MoveTo(-halfSmallSize, 0);
				rc.LineTo(0, -smallSize);
				rc.LineTo(halfSmallSize, 0);
				rc.LineTo(0, smallSize);
				rc.LineTo(-halfSmallSize, 0);
				rc.Stroke(InstrumentUtils.GarminGreen, 2);
				rc.ClosePath(false);

				rc.Pop();
				rc.Pop();
			}

			// These two Pops release the translation to the origin and the map clip, so the
			// aircraft symbol is drawn unclipped.
			rc.Pop();
			rc.Pop();

			// aircraft symbol
			rc.BeginPath();
			rc.MoveTo(originX - 34, originY);
			rc.LineTo(originX + 34, originY);

			rc.MoveTo(originX - 12, originY + 35);
			rc.LineTo(originX + 12, originY + 35);

			rc.MoveTo(originX, originY - 23);
			rc.LineTo(originX, originY + 46);

			rc.Stroke(Color.Yellow, 3);
			rc.ClosePath(false);
		}

		/// <summary>
		/// Solves the quadratic for the points where the infinite line through the two points meets
		/// the circle. It returns 0, 1 or 2 and sets the unused outputs to NaN. A near-zero A means
		/// the two points coincide, which counts as no solution. Worked case: circle (0,0) with
		/// radius 5 and points (-10,0) and (10,0) give t = 0.75 and 0.25, so x = 5 and -5.
		/// </summary>
		private static int FindLineCircleIntersections(float cx, float cy, float radius, double point1x, double point1y, double point2x, double point2y, out double intersection1x, out double intersection1y, out double intersection2x, out double intersection2y)
		{
			double dx, dy, A, B, C, det, t;

			dx = point2x - point1x;
			dy = point2y - point1y;

			A = dx * dx + dy * dy;
			B = 2 * (dx * (point1x - cx) + dy * (point1y - cy));
			C = (point1x - cx) * (point1x - cx) + (point1y - cy) * (point1y - cy) - radius * radius;

			det = B * B - 4 * A * C;
			if ((A <= 0.0000001) || (det < 0))
			{
				// No real solutions.
				intersection1x = Double.NaN;
				intersection1y = Double.NaN;
				intersection2x = Double.NaN;
				intersection2y = Double.NaN;
				return 0;
			}
			else if (det == 0)
			{
				// One solution.
				t = -B / (2 * A);
				intersection1x = point1x + t * dx;
				intersection1y = point1y + t * dy;
				intersection2x = Double.NaN;
				intersection2y = Double.NaN;
				return 1;
			}
			else
			{
				// Two solutions.
				t = (float)((-B + Math.Sqrt(det)) / (2 * A));
				intersection1x = point1x + t * dx;
				intersection1y = point1y + t * dy;
				t = (float)((-B - Math.Sqrt(det)) / (2 * A));
				intersection2x = point1x + t * dx;
				intersection2y = point1y + t * dy;
				return 2;
			}
		}

		/// <summary>
		/// Sets every shared handle back to Invalid, so the next Update of any instance resolves
		/// them again. The per-instance slot, fonts, mask texture and flight-plan cache are left as
		/// they are.
		/// </summary>
		public static void Destroy(InstrumentHandle handle)
		{
			speedOfSoundState = StateHandle.Invalid;
			seaLevelAirDensityState = StateHandle.Invalid;
			airDensityState = StateHandle.Invalid;
			localTimeState = StateHandle.Invalid;

			bankState = StateHandle.Invalid;
			pitchState = StateHandle.Invalid;
			airspeedState = StateHandle.Invalid;
			machSpeedState = StateHandle.Invalid;
			courseState = StateHandle.Invalid;
			groundspeedState = StateHandle.Invalid;
			altitudeState = StateHandle.Invalid;
			altitudeAGLState = StateHandle.Invalid;
			verticalSpeedState = StateHandle.Invalid;
			turnRateState = StateHandle.Invalid;
			headingState = StateHandle.Invalid;
			trueAirspeedState = StateHandle.Invalid;
			oatState = StateHandle.Invalid;
			latitudeState = StateHandle.Invalid;
			longitudeState = StateHandle.Invalid;
			airspeedChangeRateState = StateHandle.Invalid;
			isOnGroundState = StateHandle.Invalid;
			mmoState = StateHandle.Invalid;
			vmoState = StateHandle.Invalid;
			vsState = StateHandle.Invalid;
			vs0State = StateHandle.Invalid;
			vnoState = StateHandle.Invalid;
			vneState = StateHandle.Invalid;
			bestglideState = StateHandle.Invalid;
			vfeState = StateHandle.Invalid;
			vxState = StateHandle.Invalid;
			vyState = StateHandle.Invalid;
			flightplanUpdateTimeState = StateHandle.Invalid;
			flightPlanRouteState = StateHandle.Invalid;
			flightPlanCoordinates = StateHandle.Invalid;
			flightPlanNextWptNameState = StateHandle.Invalid;
			flightPlanNextWptIndexState = StateHandle.Invalid;
			fuelLeftState = StateHandle.Invalid;
			fuelRightState = StateHandle.Invalid;
			fuelCapacityLeftState = StateHandle.Invalid;
			fuelCapacityRightState = StateHandle.Invalid;
			fuelLevelLeftState = StateHandle.Invalid;
			fuelLevelRightState = StateHandle.Invalid;
			autopilotAltitudeTargetState = StateHandle.Invalid;
			autopilotHeadingTargetState = StateHandle.Invalid;
			autopilotHeadingOnState = StateHandle.Invalid;
			autopilotAltitudeOnState = StateHandle.Invalid;
			autopilotOnState = StateHandle.Invalid;
			autopilotSpeedTargetState = StateHandle.Invalid;
			autopilotSpeedModeState = StateHandle.Invalid;
			autopilotSpeedOnState = StateHandle.Invalid;
			autopilotNavOnState = StateHandle.Invalid;
			gpsDistanceToNextState = StateHandle.Invalid;
			gpsDesiredTrackState = StateHandle.Invalid;
			gpsCrossTrackDistanceState = StateHandle.Invalid;
			gpsBearingState = StateHandle.Invalid;
			gpsLatitudeState = StateHandle.Invalid;
			gpsLongitudeState = StateHandle.Invalid;
			gpsAltitudeState = StateHandle.Invalid;
			gpsETEToNextState = StateHandle.Invalid;
			nav1NameState = StateHandle.Invalid;
			nav1BearingState = StateHandle.Invalid;
			nav1GlideslopeAngleState = StateHandle.Invalid;
			nav1LocalizerAngleState = StateHandle.Invalid;
			nav1CourseState = StateHandle.Invalid;
			nav1LatitudeState = StateHandle.Invalid;
			nav1LongitudeState = StateHandle.Invalid;
			nav1AltitudeState = StateHandle.Invalid;
			nav1DistanceState = StateHandle.Invalid;
			nav1FrequencyState = StateHandle.Invalid;
			windVelocityState = StateHandle.Invalid;
			windDirectionState = StateHandle.Invalid;
			landingGearState = StateHandle.Invalid;
			landingGearLeverState = StateHandle.Invalid;
		}

		/// <summary>
		/// NAV is the starting map mode. ARC and PLAN select the large rose with the aircraft near
		/// the bottom, and the other modes select the small centered rose.
		/// </summary>
		private enum MapMode
		{
			LS, VOR, NAV, ARC, PLAN
		}

		private enum Status
		{
			Off, Booting, On
		}

		/// <summary>
		/// Breakpoints for the vertical speed scale: rates in feet per minute rise, while pixel
		/// offsets from the box center fall, so climbs point up toward smaller y. For example, 0
		/// maps to -10 and ±6000 to ∓197, and the two arrays must stay the same length and in the
		/// same order.
		/// </summary>
		private static float[] vsInputValues = new float[] { -6000, -3500, -2000, -1500, -1000, -500, 0, 500, 1000, 1500, 2000, 3500, 6000 };
		private static float[] vsOutputValues = new float[] { 197, 162, 137, 114, 89, 40, -10f, -50, -99, -124, -147, -172, -197 };
	}
}
