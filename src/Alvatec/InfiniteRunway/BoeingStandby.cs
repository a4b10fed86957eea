/*
 * Draws a simulated cockpit flight display for several instrument instances, each keyed by an
 * InstrumentHandle into a shared array of per-instance State. Create registers an instance's own
 * on, booted, page, map and ADIRU states and looks up its power inputs. Each frame, Update must
 * run before Render for the same handle. Update reads those states, derives power from the input
 * voltages, resolves the shared aircraft data handles and fonts on first use, and advances the
 * boot timer. Render shows a boot screen, then the attitude display, speed and altitude tapes,
 * heading arc and deviation scales, and Destroy clears the shared handles so they are resolved
 * again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VerticalAlignment = Alvatec.Framework.VerticalAlignment;

namespace Alvatec.InfiniteRunway
{
	public class BoeingStandby
	{
		/// <summary>
		/// Shared scratch buffer for drawn numbers and labels; every user clears it first, so its
		/// text is only valid until the next Clear by any method in the class.
		/// </summary>
		static StringBuilder stringBuilder = new StringBuilder();

		/// <summary>
		/// Font identifiers returned by rc.GetFont, fetched together by the first Update; font6
		/// still being 0 is the signal that none have been loaded yet.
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
		/// Texture loaded by the first Create and shared by every instance; later Create calls find
		/// it non-null and skip the load.
		/// </summary>
		static Texture2D attitudeMask;
		/// <summary>
		/// Handles to shared simulator values, all starting as StateHandle.Invalid; Update resolves
		/// them and Destroy resets them. Each drawing method checks the handle it needs against
		/// Invalid before reading, and falls back to zero or an empty string.
		/// </summary>
		static StateHandle speedOfSoundState = StateHandle.Invalid;
		static StateHandle seaLevelAirDensityState = StateHandle.Invalid;
		static StateHandle airDensityState = StateHandle.Invalid;
		private static StateHandle localTimeState = StateHandle.Invalid;
		private static StateHandle bankState = StateHandle.Invalid;
		private static StateHandle pitchState = StateHandle.Invalid;
		private static StateHandle airspeedState = StateHandle.Invalid;
		private static StateHandle machSpeedState = StateHandle.Invalid;
		private static StateHandle courseState = StateHandle.Invalid;
		private static StateHandle groundspeedState = StateHandle.Invalid;
		private static StateHandle altitudeState = StateHandle.Invalid;
		private static StateHandle altitudeAGLState = StateHandle.Invalid;
		private static StateHandle verticalSpeedState = StateHandle.Invalid;
		private static StateHandle turnRateState = StateHandle.Invalid;
		private static StateHandle headingState = StateHandle.Invalid;
		private static StateHandle trueAirspeedState = StateHandle.Invalid;
		private static StateHandle oatState = StateHandle.Invalid;
		private static StateHandle latitudeState = StateHandle.Invalid;
		private static StateHandle longitudeState = StateHandle.Invalid;
		private static StateHandle airspeedChangeRateState = StateHandle.Invalid;
		private static StateHandle landingGearState = StateHandle.Invalid;
		private static StateHandle landingGearLeverState = StateHandle.Invalid;
		private static StateHandle aoaState = StateHandle.Invalid;
		private static StateHandle mmoState = StateHandle.Invalid;
		private static StateHandle vmoState = StateHandle.Invalid;
		private static StateHandle vsState = StateHandle.Invalid;
		private static StateHandle vs0State = StateHandle.Invalid;
		private static StateHandle vnoState = StateHandle.Invalid;
		private static StateHandle vneState = StateHandle.Invalid;
		private static StateHandle bestglideState = StateHandle.Invalid;
		private static StateHandle vfeState = StateHandle.Invalid;
		private static StateHandle vxState = StateHandle.Invalid;
		private static StateHandle vyState = StateHandle.Invalid;
		private static StateHandle flightplanUpdateTimeState = StateHandle.Invalid;
		private static StateHandle flightPlanRouteState = StateHandle.Invalid;
		private static StateHandle flightPlanCoordinates = StateHandle.Invalid;
		private static StateHandle flightPlanNextWptNameState = StateHandle.Invalid;
		private static StateHandle flightPlanNextWptIndexState = StateHandle.Invalid;
		private static StateHandle flightPlanEtaNextState = StateHandle.Invalid;
		private static StateHandle flightPlanEtaDestState = StateHandle.Invalid;
		/// <summary>
		/// Six-slot arrays indexed alike: Update fills slots 0 to 3 from nav sources 1 to 4 and
		/// slots 4 and 5 from adf sources 1 and 2.
		/// </summary>
		private static StateHandle[] navNameState = { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		private static StateHandle[] navDistanceState = { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		private static StateHandle[] navTunedState = { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		private static StateHandle fuelLeftState = StateHandle.Invalid;
		private static StateHandle fuelRightState = StateHandle.Invalid;
		private static StateHandle fuelCapacityLeftState = StateHandle.Invalid;
		private static StateHandle fuelCapacityRightState = StateHandle.Invalid;
		private static StateHandle fuelLevelLeftState = StateHandle.Invalid;
		private static StateHandle fuelLevelRightState = StateHandle.Invalid;
		private static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
		private static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
		private static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
		private static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
		private static StateHandle autopilotOnState = StateHandle.Invalid;
		private static StateHandle autopilotSpeedTargetState = StateHandle.Invalid;
		private static StateHandle autopilotSpeedModeState = StateHandle.Invalid;
		private static StateHandle autopilotSpeedOnState = StateHandle.Invalid;
		private static StateHandle autopilotNavOnState = StateHandle.Invalid;
		private static StateHandle gpsDistanceToNextState = StateHandle.Invalid;
		private static StateHandle gpsDesiredTrackState = StateHandle.Invalid;
		private static StateHandle gpsCrossTrackDistanceState = StateHandle.Invalid;
		private static StateHandle gpsBearingState = StateHandle.Invalid;
		private static StateHandle gpsLatitudeState = StateHandle.Invalid;
		private static StateHandle gpsLongitudeState = StateHandle.Invalid;
		private static StateHandle gpsAltitudeState = StateHandle.Invalid;
		private static StateHandle gpsETEToNextState = StateHandle.Invalid;
		private static StateHandle nav1NameState = StateHandle.Invalid;
		private static StateHandle nav1BearingState = StateHandle.Invalid;
		private static StateHandle nav1GlideslopeAngleState = StateHandle.Invalid;
		private static StateHandle nav1LocalizerAngleState = StateHandle.Invalid;
		private static StateHandle nav1CourseState = StateHandle.Invalid;
		private static StateHandle nav1LatitudeState = StateHandle.Invalid;
		private static StateHandle nav1LongitudeState = StateHandle.Invalid;
		private static StateHandle nav1AltitudeState = StateHandle.Invalid;
		private static StateHandle nav1DistanceState = StateHandle.Invalid;
		private static StateHandle nav1FrequencyState = StateHandle.Invalid;
		private static StateHandle windVelocityState = StateHandle.Invalid;
		private static StateHandle windDirectionState = StateHandle.Invalid;

		/// <summary>
		/// Per-instance data stored by value in the states array; methods take it by ref, so their
		/// changes land in the array entry rather than in a copy.
		/// </summary>
		private struct State
		{
			public string Name;
			public bool IsOn;

			/// <summary>
			/// Seconds since power came on, advanced by Update and compared by Render against the
			/// 2, 15 and 25 second thresholds.
			/// </summary>
			public double BootTime;
			public bool IsBooted;
			public int Page;

			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle PageState;

			public long LastFPLUpdateTime;
			public NavSource NavSource;

			/// <summary>
			/// Range and MapMode are copied from their registered states at the start of each
			/// Update.
			/// </summary>
			public int Range;
			public int MapMode;
			public StateHandle MapRangeState { readonly get; internal set; }
			public StateHandle MapModeState { readonly get; internal set; }

			/// <summary>
			/// One entry per input name given to Create; CheckPowerStatus takes the highest voltage
			/// among them.
			/// </summary>
			public StateHandle[] InputVoltageHandle { readonly get; internal set; }
			public StateHandle[] InputAmpDrawHandle { readonly get; internal set; }
			public float AmpDraw { readonly get; internal set; }
			public float Voltage { readonly get; internal set; }
			public StateHandle ADIRUState { readonly get; internal set; }
			/// <summary>
			/// Read from its state in Update, then replaced by Render from the boot time before
			/// drawing, so the attitude display follows the boot timer.
			/// </summary>
			public bool ADIRU;
		}

		/// <summary>
		/// Stored as its integer value in the map_mode state; Create registers NAV as the default.
		/// </summary>
		private enum MapMode
		{
			LS,
			VOR,
			NAV,
			ARC,
			PLAN
		}

		private enum Status
		{
			Off,
			Booting,
			On
		}

		/// <summary>
		/// Per-instance storage indexed by (int)InstrumentHandle, so each handle passed to Create,
		/// Update and Render must cast to a value from 0 to 2047.
		/// </summary>
		private static State[] states = new State[2048];

		/// <summary>
		/// Bank angles in degrees either side of wings-level at which DrawAttitudeIndicator draws
		/// roll-scale ticks; absolute values 30 and 60 get longer ticks.
		/// </summary>
		private static readonly float[] degrees = { -60, -45, -30, -20, -10, 10, 20, 30, 45, 60 };

		/// <summary>
		/// Prebuilt one-character buffers indexed by digit value, so RenderReelNumber can draw reel
		/// digits without formatting new strings each frame.
		/// </summary>
		private static StringBuilder[] digits =
		{
			new StringBuilder("0"),
			new StringBuilder("1"),
			new StringBuilder("2"),
			new StringBuilder("3"),
			new StringBuilder("4"),
			new StringBuilder("5"),
			new StringBuilder("6"),
			new StringBuilder("7"),
			new StringBuilder("8"),
			new StringBuilder("9")
		};

		/// <summary>
		/// Sets up one instance: registers its own states under the given name prefix, for example
		/// "pfd/on" and "pfd/map_range" for the name "pfd", and looks up the voltage and amp-draw
		/// handles of each input. It must run before the first Update for the handle, because
		/// Update reads these handles and CheckPowerStatus iterates the input arrays.
		/// </summary>
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{
			states[(int)handle].Name	= name;
			// Registered defaults are off, not booted, page 0 and ADIRU false; Update writes the
			// on and booted states back every frame.
			states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
			states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
			states[(int)handle].PageState = StateManager.Register(name + "/page", 0);
			states[(int)handle].ADIRUState = StateManager.Register(name + "/adiru_state", false);

			// Arrays are sized to inputs.Length; with no inputs, CheckPowerStatus sees a voltage
			// of 0 and the instance stays off.
			states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
			states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

			for (int i = 0; i < inputs.Length; i++)
			{
				var inputName = inputs[i];
				// Looks up the "<input>/voltage" and "<input>/amp_draw" states by name rather than
				// registering them.
				states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(inputName + "/voltage");
				states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(inputName + "/amp_draw");
			}

			// The mask is shared, so only the first instance created loads it.
			if (attitudeMask == null)
			{
				attitudeMask = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Boeing_Mask");
			}

			// Starts at -1 for each new instance.
			states[(int)handle].LastFPLUpdateTime = -1;

			// Range starts at 10 and the map mode at NAV stored as its integer.
			states[(int)handle].MapRangeState = StateManager.Register(name + "/map_range", 10);
			states[(int)handle].MapModeState = StateManager.Register(name + "/map_mode", (int)MapMode.NAV);
		}

		/// <summary>
		/// Derives power from the inputs: the highest voltage across all inputs must be above 23
		/// for the unit to be on. Example: inputs at 12 and 28 give 28, so the unit is on; inputs
		/// at exactly 23 leave it off. A change from off to on restarts the boot timer at 0, while
		/// staying on keeps the running timer.
		/// </summary>
		static void CheckPowerStatus(ref State state)
		{
			bool newIsOn = false;
			float voltage = 0f;

			for (int i = 0; i < state.InputVoltageHandle.Length; i++)
			{
				float v;
				StateManager.GetValue(state.InputVoltageHandle[i], out v);

				voltage = Math.Max(v, voltage);
			}

			state.Voltage = voltage;

			if (state.Voltage > 23f)
			{
				newIsOn = true;
			}

			// Losing power clears both flags, so the next powered frame restarts the boot sequence
			// from 0.
			if (!newIsOn)
			{
				state.IsOn = false;
				state.IsBooted = false;
			}
			else
			{
				// Only the off-to-on edge resets BootTime; resetting on every powered frame would
				// hold the display on its boot screen.
				if (!state.IsOn)
				{
					state.BootTime = 0;
					state.IsOn = true;
				}

				// AmpDraw is set whenever powered and keeps its last value when power drops.
				state.AmpDraw = 2f;
			}

			// A booted flag read from the state pushes BootTime past every threshold in Render, so
			// an instance marked booted skips the boot screen and the ADIRU wait.
			if (state.IsBooted)
				state.BootTime = float.MaxValue;
		}

		/// <summary>
		/// Per-frame state step for one instance, to run before Render. It pulls the instance's
		/// registered states into its State slot and recomputes power from the inputs, then
		/// publishes the on flag. If not yet done, it resolves the shared handles and fonts.
		/// Finally it clears the screen to black, and either resets the boot state when unpowered
		/// or advances BootTime by the frame's elapsed seconds.
		/// </summary>
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			// A ref local, so every write below goes straight into the states array entry.
			ref var state = ref states[(int)handle];

			// IsOn read here is replaced by CheckPowerStatus, which sets it in both branches, so
			// the value published below always follows the input voltages.
			StateManager.GetValue(state.IsOnState, out state.IsOn);
			StateManager.GetValue(state.IsBootedState, out state.IsBooted);
			StateManager.GetValue(state.MapRangeState, out state.Range);
			StateManager.GetValue(state.MapModeState, out state.MapMode);
			StateManager.GetValue(state.ADIRUState, out state.ADIRU);
			StateManager.GetValue(state.PageState, out state.Page);

			// Must come after the reads above, since the booted flag it checks comes from them.
			CheckPowerStatus(ref state);
			StateManager.SetValue(state.IsOnState, state.IsOn);

			// The whole group is resolved while either bankState or the next-waypoint-name handle
			// is still Invalid. The block therefore runs again each frame until both resolve, and
			// again after Destroy resets them.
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
				aoaState = StateManager.GetHandle("aircraft/0/aoa");

				flightPlanEtaNextState = StateManager.GetHandle("aircraft/0/flightplan/eta_next");
				flightPlanEtaDestState = StateManager.GetHandle("aircraft/0/flightplan/eta_dest");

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

				localTimeState = StateManager.GetHandle("simulator/time_local");

				speedOfSoundState = StateManager.GetHandle("atmosphere/speed_of_sound");
				seaLevelAirDensityState = StateManager.GetHandle("atmosphere/sea_level_air_density");
				airDensityState = StateManager.GetHandle("atmosphere/air_density");

				flightplanUpdateTimeState = StateManager.GetHandle("aircraft/0/flightplan/last_update_time");
				flightPlanRouteState = StateManager.GetHandle("aircraft/0/flightplan/route");
				flightPlanCoordinates = StateManager.GetHandle("aircraft/0/flightplan/coordinates");
				flightPlanNextWptNameState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_name");
				flightPlanNextWptIndexState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_index");

				// Slots 0 to 3 get nav/1 to nav/4 through i + 1, and slots 4 and 5 get adf/1 and
				// adf/2 through i - 3; for example, i = 4 gives ".../adf/1/distance".
				for (int i = 0; i < 6; i++)
				{
					string navPath = string.Empty;
					if (i < 4)
					{
						navPath = "aircraft/0/systems/nav_sources/nav/" + (i + 1);
					}
					else
					{
						navPath = "aircraft/0/systems/nav_sources/adf/" + (i - 3);
					}

					navDistanceState[i] = StateManager.GetHandle(navPath + "/distance");
					navTunedState[i] = StateManager.GetHandle(navPath + "/tuned");
					navNameState[i] = StateManager.GetHandle(navPath + "/name");
				}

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

			// Fonts are fetched once through whichever instance updates first and are reused by
			// every instance after that.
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


			var backgroundColor = Color.Black;
			var foregroundColor = Color.White;
			var bounds = new Rectangle(0, 0, width, height);
			// Clears the whole instrument area to black before the power check, so an unpowered
			// unit shows a black screen.
			rc.DrawRectangle(bounds, backgroundColor, Color.Transparent, 1f);

			// Unpowered: boot progress is discarded and the not-booted flag is published; Render
			// also returns early in this case.
			if (!states[(int)handle].IsOn)
			{
				state.IsBooted = false;
				state.BootTime = 0;
				StateManager.SetValue(state.IsBootedState, state.IsBooted);
				return;
			}

			// The boot timer accumulates real frame time, counted in seconds.
			state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
		}

		/// <summary>
		/// Draws the instance according to BootTime. It draws nothing when unpowered, only the
		/// background for the first 2 seconds, and an "Initializing" message until 15 seconds.
		/// After that it draws the flight display, with the attitude display held back until 25
		/// seconds. Example: at BootTime 20 the tapes and heading arc are drawn but ADIRU is false,
		/// so DrawAttitudeIndicator returns without drawing.
		/// </summary>
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			ref var state = ref states[(int)handle];

			if (!states[(int)handle].IsOn)
				return;

			double bootTime = state.BootTime;
			if (bootTime < 15)
			{
				rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor);

				if (bootTime > 2)
				{
					// Only after 2 seconds; before that the boot screen is a plain background in
					// the LCD colour.
					rc.DrawString("Initializing\n\nPlease wait...",
									0, 0, width, height,
									font16,
									Color.White,
									TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
				}

				return;
			}

			rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor);

			// ADIRU is derived from BootTime every frame, replacing the value Update read; it is
			// not written back to the registered state.
			if (bootTime < 25)
			{
				state.ADIRU = false;
			}
			else
			{
				state.ADIRU = true;
			}

			DrawPFDScreen(ref state, rc, gameTime, width, height);

			return;
		}

		/// <summary>
		/// Lays out the display in fixed pixel positions. The attitude area is 276 by 320 starting
		/// at (87, 77), and its centre X of 225 is the X the heading arc pivots on. The deviation
		/// scales are drawn last, so they sit on top of the attitude display.
		/// </summary>
		static void DrawPFDScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			var fullScreenBounds = new Rectangle(0, 0, width, height);
			var parallelogramBounds = new Rectangle(87, 77, 276, 320);

			DrawAttitudeIndicator(ref state, rc, gameTime, ref parallelogramBounds);

			var rangeBounds = new Rectangle(10, 10, 75, 455);
			RenderAirspeedIndicator(ref state, rc, gameTime, ref rangeBounds);

			RenderAltimeter(ref state, rc, ref fullScreenBounds);

			RenderPFDCompass(ref state, rc);

			// The attitude rectangle is passed as the glide path's bounds; only its centre X is
			// used, to centre the lateral scale.
			RenderGlidePath(ref state, rc, ref parallelogramBounds);
		}

		/// <summary>
		/// Draws vertical and lateral deviation scales from the first nav receiver, only when that
		/// receiver reports a non-empty name. Both deflections are read in radians and converted to
		/// degrees, and each pointer position is clamped to its scale. Each pointer is a diamond
		/// built from two chevron halves, and a half is left out once the value passes that side's
		/// limit, so a value beyond the limit shows as a single chevron.
		/// </summary>
		private static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
			float deflectionMin = -2.5f;
			float deflectionMax = 2.5f;

			float slope = 0f;
			float horizontalAngle = 0f;

			if (nav1LocalizerAngleState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1LocalizerAngleState, out horizontalAngle);
				StateManager.GetValue(nav1GlideslopeAngleState, out slope);

				horizontalAngle = MathHelper.ToDegrees(horizontalAngle);
				slope = MathHelper.ToDegrees(slope);
			}

			string nav1Name = string.Empty;
			if (nav1NameState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1NameState, out nav1Name);
			}

			bool hasGlidepathNavaid = false;
			// Null and empty names both count as no source, which hides both scales.
			if (!string.IsNullOrEmpty(nav1Name))
			{
				hasGlidepathNavaid = true;
			}

			if (hasGlidepathNavaid)
			{
				var verticalBounds = new Rectangle(325, 158, 15, 200);

				// vertical
				rc.FillRectangle(verticalBounds.X, verticalBounds.Y, verticalBounds.Width, verticalBounds.Height, Color.Black);
				rc.BeginPath();
				rc.MoveTo(verticalBounds.X, verticalBounds.Center.Y);
				rc.LineTo(verticalBounds.Right, verticalBounds.Center.Y);
				rc.Stroke(Color.White, 3);
				rc.ClosePath(false);

				// The vertical scale spans ±0.8 degrees, with dots at ±0.35 and ±0.7 and a white
				// centre line.
				deflectionMin = -0.8f;
				deflectionMax = 0.8f;

				float posYHigh = InstrumentUtils.ToControl(deflectionMin, deflectionMax, ref verticalBounds, 0.7);
				rc.DrawCircle(verticalBounds.Center.X, posYHigh, 3f, Color.LightGray, 2.5f, 0f, 360f);

				posYHigh = InstrumentUtils.ToControl(deflectionMin, deflectionMax, ref verticalBounds, 0.35);
				rc.DrawCircle(verticalBounds.Center.X, posYHigh, 3f, Color.LightGray, 2.5f, 0f, 360f);

				posYHigh = InstrumentUtils.ToControl(deflectionMin, deflectionMax, ref verticalBounds, -0.35);
				rc.DrawCircle(verticalBounds.Center.X, posYHigh, 3f, Color.LightGray, 2.5f, 0f, 360f);

				posYHigh = InstrumentUtils.ToControl(deflectionMin, deflectionMax, ref verticalBounds, -0.7);
				rc.DrawCircle(verticalBounds.Center.X, posYHigh, 3f, Color.LightGray, 2.5f, 0f, 360f);

				// The pointer position comes from the negated slope clamped into ±0.8. Example: a
				// slope of 1.2 becomes -1.2, is clamped to -0.8 and pinned at that end, and since
				// 1.2 is not below 0.8 only the second chevron is drawn.
				posYHigh = InstrumentUtils.ToControl(deflectionMin, deflectionMax, ref verticalBounds, Math.Min(deflectionMax, Math.Max(deflectionMin, -slope)));
				int diameter = 6;
				int height = 8;
				// First half, drawn unless the slope is at or above +0.8.
				if (slope < deflectionMax)
				{
					rc.BeginPath();
					rc.MoveTo(verticalBounds.Center.X - diameter, posYHigh);
					rc.LineTo(verticalBounds.Center.X, posYHigh - height);
					rc.LineTo(verticalBounds.Center.X + diameter, posYHigh);
					rc.Stroke(Color.Magenta, 3);
					rc.ClosePath(false);
				}

				// Second half, drawn unless the slope is at or below -0.8; a slope inside the
				// range gets both halves, forming the diamond.
				if (slope > deflectionMin)
				{
					rc.BeginPath();
					rc.MoveTo(verticalBounds.Center.X - diameter, posYHigh);
					rc.LineTo(verticalBounds.Center.X, posYHigh + height);
					rc.LineTo(verticalBounds.Center.X + diameter, posYHigh);
					rc.Stroke(Color.Magenta, 3);
					rc.ClosePath(false);
				}

				// horizontal
				deflectionMin = -1.8f;
				deflectionMax = 1.8f;

				var horizontalBounds = new Rectangle(fullScreenBounds.Center.X - 104, 374, 209, 19);
				rc.FillRectangle(horizontalBounds.X, horizontalBounds.Y, horizontalBounds.Width, horizontalBounds.Height, Color.Black);

				rc.BeginPath();
				rc.MoveTo(horizontalBounds.Center.X, horizontalBounds.Y);
				rc.LineTo(horizontalBounds.Center.X, horizontalBounds.Bottom);
				rc.Stroke(Color.Yellow, 3);
				rc.ClosePath(false);

				float posXLeft = InstrumentUtils.ToControlX(deflectionMin, deflectionMax, ref horizontalBounds, 0.8);
				rc.DrawCircle(posXLeft, horizontalBounds.Center.Y, 3f, Color.LightGray, 2.5f, 0f, 360f);

				posXLeft = InstrumentUtils.ToControlX(deflectionMin, deflectionMax, ref horizontalBounds, 1.6);
				rc.DrawCircle(posXLeft, horizontalBounds.Center.Y, 3f, Color.LightGray, 2.5f, 0f, 360f);

				posXLeft = InstrumentUtils.ToControlX(deflectionMin, deflectionMax, ref horizontalBounds, -0.8);
				rc.DrawCircle(posXLeft, horizontalBounds.Center.Y, 3f, Color.LightGray, 2.5f, 0f, 360f);

				posXLeft = InstrumentUtils.ToControlX(deflectionMin, deflectionMax, ref horizontalBounds, -1.6);
				rc.DrawCircle(posXLeft, horizontalBounds.Center.Y, 3f, Color.LightGray, 2.5f, 0f, 360f);
				int width = 8;
				height = 6;

				posXLeft = InstrumentUtils.ToControlX(deflectionMin, deflectionMax, ref horizontalBounds, Math.Min(deflectionMax, Math.Max(deflectionMin, horizontalAngle)));
				// These halves are dropped past ±1.6, the outer dots, rather than at the ±1.8
				// scale ends. Example: 1.7 degrees is placed at 1.7, but only the right-pointing
				// half is drawn.
				if (horizontalAngle < 1.6)
				{
					rc.BeginPath();
					rc.MoveTo(posXLeft, horizontalBounds.Center.Y - height);
					rc.LineTo(posXLeft - width, horizontalBounds.Center.Y);
					rc.LineTo(posXLeft, horizontalBounds.Center.Y + height);
					rc.Stroke(Color.Magenta, 3);
					rc.ClosePath(false);
				}

				if (horizontalAngle > -1.6)
				{
					rc.BeginPath();
					rc.MoveTo(posXLeft, horizontalBounds.Center.Y - height);
					rc.LineTo(posXLeft + width, horizontalBounds.Center.Y);
					rc.LineTo(posXLeft, horizontalBounds.Center.Y + height);
					rc.Stroke(Color.Magenta, 3);
					rc.ClosePath(false);
				}
			}
		}

		/// <summary>
		/// Draws the sky and ground ball, pitch ladder, roll scale and aircraft symbol, only once
		/// ADIRU is set. Bank and pitch are read in radians. Pitch moves the ball by (bounds.Height
		/// / 2) / 35 px per degree, about 4.57 for the 320-px area, and bank rotates it. Example:
		/// 10 degrees nose up gives a vOffset of about -45.7, which shifts the horizon roughly 46
		/// px down.
		/// </summary>
		private static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
		{
			if (!state.ADIRU)
				return;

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

			float vOffset = 0f;
			rc.PushClip(bounds);

			float pitchDegreesRenderScalar = MathHelper.ToDegrees(pitch);
			// The reference point sits 6 px above the bounds centre; the roll scale and aircraft
			// symbol are placed around it.
			var center = new Vector2(bounds.Center.X, bounds.Center.Y - 6);

			vOffset += -pitchDegreesRenderScalar * ((bounds.Height / 2f) / 35f);

			// The translate, rotate, translate sequence moves to the pitch-shifted horizon, steps
			// back to the fixed reference point, rotates by -bank there and returns. Rolling
			// therefore pivots about the aircraft symbol rather than the horizon line. The clip
			// and these four transforms are matched by the five Pops after the ladder.
			rc.PushTranslation(center.X, center.Y - vOffset);

			rc.PushTranslation(0, vOffset);
			rc.PushRotation(-bank);
			rc.PushTranslation(0, -vOffset);

			// Sky above y = 0 and ground below, each 1500 px, far larger than the clipped area,
			// with a white horizon line between them.
			rc.FillRectangle(-750, -1500, 1500, 1500, InstrumentUtils.BoeingBlue);
			rc.FillRectangle(-750, 0, 1500, 1500, InstrumentUtils.BoeingGreen);
			rc.DrawLine(new Vector2(-1024, 0), new Vector2(1024, 0), Color.White, 2);

			// draw pitch scale
			var pitchScalarMulti = ((bounds.Height / 2f) / 30f) * 2.5f;
			float totalAdded = 120;
			rc.BeginPath();
			// Rungs are placed every 2.5 degrees from -90 to 90, skipping 0, where the horizon
			// line already sits, and any rung more than 25 degrees from the current pitch. 2.5 is
			// exact in binary, so the float loop values and the % tests stay exact.
			for (float i = -90; i <= 90; i += 2.5f)
			{
				// don't draw zero on attitude ladder
				if (i == 0)
					continue;

				if (Math.Abs(i - pitchDegreesRenderScalar) <= 25f)
				{
					var width = 18;

					// Multiples of 10 get 160-px rungs, other multiples of 5 get 80 px and the
					// remaining 2.5 steps get 28 px.
					if (i % 10 == 0)
						width = 160;
					else if (i % 5 == 0)
						width = 80;
					else if (i % 2.5 == 0)
						width = 28;

					// Each drawn rung's Y comes straight from i at about 4.57 px per degree,
					// negated so that positive pitch rungs sit above the horizon.
					totalAdded = -(i * (bounds.Height / 2f / 35f));
					rc.MoveTo((int)(0 - width / 2), totalAdded);
					rc.LineTo((int)(width / 2), totalAdded);
				}

				totalAdded += pitchScalarMulti;
			}

			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			// A second pass over the same rungs adds only the labels, so every rung line goes into
			// one stroked path before any text is drawn.
			for (float i = -90; i <= 90; i += 2.5f)
			{
				// don't draw zero on attitude ladder
				if (i == 0)
					continue;

				var width = 18;


				if (Math.Abs(i - pitchDegreesRenderScalar) <= 25f)
				{
					bool shouldDrawLabel = false;
					// Only 10-degree rungs get labels, showing the absolute value on both sides,
					// so -10 and 10 both read "10".
					if (i % 10 == 0)
					{
						width = 160;
						shouldDrawLabel = true;
					}
					else if (i % 5 == 0)
						width = 80;
					else if (i % 2.5 == 0)
						width = 28;

					totalAdded = -(i * (bounds.Height / 2f / 35f));

					if (shouldDrawLabel)
					{
						stringBuilder.Clear();
						stringBuilder.AppendDecimal((int)(Math.Abs(i)), 0);

						// The left label box runs from x = -120 to 14 px before the rung's end and
						// right-aligns; for a 160-px rung that is -120 to -94. The right box
						// starts 14 px past the other end.
						rc.DrawString(stringBuilder, -120, (int)totalAdded - 10, 120 - width / 2 - 14, 20,
							font18,
							Color.White,
							TextFormatFlags.VerticalCenter | TextFormatFlags.Right);

						rc.DrawString(stringBuilder, width / 2 + 14, totalAdded - 10, 120, 20,
							font18,
							Color.White,
							TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
					}
				}

				totalAdded += pitchScalarMulti;
			}

			rc.Pop();
			rc.Pop();

			rc.Pop();
			rc.Pop();
			rc.Pop();

			var markerSize = 12;
			var baseYOffset = 145;

			//roll indicator outer pointers triangle at center
			rc.PushTranslation(center.X, center.Y + 4);

			// pointers
			rc.PushTranslation(0, 0);
			rc.BeginPath();
			// Downward-pointing triangle with its tip on the 145-px arc at the top, marking zero
			// bank.
			rc.AddTriangle(0f, -baseYOffset, -10, -baseYOffset - markerSize, 10, -baseYOffset - markerSize);
			rc.Fill(Color.White);

			var angle = MathHelperD.ToRadians(240);

			var angleTo = MathHelperD.ToRadians(240 + 60);
			var x = 0f;
			var y = 0f;

			// bank scale marks
			rc.BeginPath();
			for (int i = 0; i < degrees.Length; i++)
			{
				// Adding 270 puts zero bank at the top of the arc, since screen Y grows downward.
				// Example: -30 gives 240 degrees, cos -0.5 and sin -0.866, so the tick starts at
				// (-72.5, -125.6) and, as a 30-degree mark, runs 24 px outward; 60-degree marks
				// get 18 px and the rest 10 px.
				var transformed = degrees[i] + 270f;
				var tangle = Math.Abs(degrees[i]);

				var extraHeight = 10;
				if (tangle == 30)
					extraHeight = 24;
				if (tangle == 60)
					extraHeight = 18;

				var transformedForRad = MathHelper.ToRadians(transformed);
				var cos = Math.Cos(transformedForRad);
				var sin = Math.Sin(transformedForRad);
				var x0 = (float)(x + cos * baseYOffset);
				var y0 = (float)(y + sin * baseYOffset);
				var x1 = (float)(x + cos * (baseYOffset + extraHeight));
				var y1 = (float)(y + sin * (baseYOffset + extraHeight));
				rc.MoveTo(x0, y0);
				rc.LineTo(x1, y1);
			}

			rc.Stroke(Color.White, 2);

			// Pops the zero-offset translation and then the scale's pivot.
			rc.Pop(); // pop pointers
			rc.Pop(); // pop center point

			// plane
			markerSize = 19;
			rc.PushTranslation(center.X, center.Y + 38);
			rc.PushRotation(-bank);

			// markers
			rc.PushTranslation(0, 0);
			rc.BeginPath();
			rc.AddTriangle(-14f, -baseYOffset, 0f, -baseYOffset - markerSize, 14f, -baseYOffset);
			rc.AddRectangle(-15f, -baseYOffset, 30f, 5);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);
			rc.Pop();

			rc.Pop();
			rc.Pop();

			float x2 = center.X;
			float y2 = center.Y;

			// Centre dot: a 12-px square on the reference point, outlined in white.
			rc.DrawRectangle(x2 - 6, y2 - 6, 12, 12, Color.Black, Color.White, 3);

			// aircraft symbol
			rc.BeginPath();
			rc.AddRectangle(x2 - 70 - 12, y2 - 5, 45 + 12, 8);
			rc.AddRectangle(x2 - 32, y2 - 5, 8, 28);
			rc.Stroke(Color.White, 4);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			rc.BeginPath();
			rc.AddRectangle(x2 + 23, y2 - 5, 45 + 12, 8);
			rc.AddRectangle(x2 + 23, y2 - 5, 8, 28);
			rc.Stroke(Color.White, 4);
			rc.Fill(Color.Black);
			rc.ClosePath(false);
		}

		/// <summary>
		/// Scrolling speed tape in knots with a rolling readout. Indicated airspeed is read in
		/// metres per second, converted and floored at 30 knots, so the tape never scrolls below
		/// 30. The window spans 46 knots below to 40 above the current speed. At 150 knots that is
		/// 104 to 190, and tick scanning starts at 100, the multiple of 10 at or below 104.
		/// </summary>
		static void RenderAirspeedIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
		{
			var backgroundColor = Color.LightGray;
			var markerColor = state.ADIRU ? Color.Yellow : Color.Red;

			float airspeedAmount = 0;
			if (airspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(airspeedState, out airspeedAmount);
			}

			rc.DrawRectangle(bounds, new Color(69, 69, 85), Color.Transparent, 1f);

			int bigSpacer = 80;
			int bottomLimit = 30;
			float airspeed = Math.Max(bottomLimit, (float)Core.FlightSimUtils.ConvertMetersPerSecToKnots(airspeedAmount));
			float bottomValue = airspeed - bigSpacer * 0.5f - 6;
			float topValue = airspeed + bigSpacer * 0.5f;

			int step = 10;
			double a0 = Math.Floor(bottomValue / step);
			a0 *= step;

			// draw maximum airspeed band
			if (mmoState != StateHandle.Invalid)
			{
				float mmo = 0f;
				float vmo = 0;
				float vs = 0;
				float vs0 = 0;
				float vno = 0;
				float best = 0;
				float vfe = 0;
				float vx = 0;
				float vy = 0;
				StateManager.GetValue(mmoState, out mmo);
				StateManager.GetValue(vmoState, out vmo);
				StateManager.GetValue(vsState, out vs);
				StateManager.GetValue(vs0State, out vs0);
				StateManager.GetValue(vnoState, out vno);
				StateManager.GetValue(bestglideState, out best);
				StateManager.GetValue(vfeState, out vfe);
				StateManager.GetValue(vxState, out vx);
				StateManager.GetValue(vyState, out vy);

				var white = new Color(66, 182, 73);
				var yellow = Color.Yellow;
				// Red band from the vmo position to the 1000-knot position. It sits just right of
				// the tape, 10 px wide, and is drawn before the clip is pushed, so it is not cut
				// to the tape.
				var maxSpeedPos = InstrumentUtils.ToControl(bottomValue, topValue, ref bounds, vmo);
				var currentMaxPos = InstrumentUtils.ToControl(bottomValue, topValue, ref bounds, 1000);

				rc.BeginPath();
				rc.AddRectangle(bounds.Right, currentMaxPos, 10, maxSpeedPos - currentMaxPos);
				rc.Fill(Color.Red);
			}

			rc.PushClip(bounds);
			rc.BeginPath();
			// Ticks every 10 knots along the right edge, skipping values under 30 and outside the
			// window; all ticks share one stroked path.
			double sb = Math.Max(0, a0);
			while (sb <= topValue)
			{
				if (sb < bottomLimit) // don't draw nubs for values under bottomLimit
				{
					sb += step;
					continue;
				}

				float width = 10;

				if (sb >= bottomValue && sb <= topValue)
				{
					rc.MoveTo(bounds.Right - width, InstrumentUtils.ToControl(bottomValue, topValue, ref bounds, sb));
					rc.LineTo(bounds.Right, InstrumentUtils.ToControl(bottomValue, topValue, ref bounds, sb));
				}

				sb += step;
			}

			rc.Stroke(Color.LightGray, 1);
			rc.ClosePath(false);

			// Labels every 20 knots, right-aligned in a box ending 25 px left of the tape's right
			// edge so they clear the 10-px ticks.
			double a1 = Math.Max(0, a0);

			while (a1 <= topValue)
			{
				if (a1 < bottomLimit) // don't draw nubs for values under bottomLimit
				{
					a1 += step;
					continue;
				}

				float width = 10;
				bool isIAS = false;
				if (a1 % 20 == 0)
				{
					isIAS = true;
				}

				if (a1 >= bottomValue && a1 <= topValue)
				{
					float posY = InstrumentUtils.ToControl(bottomValue, topValue, ref bounds, a1);

					if (isIAS)
					{
						stringBuilder.Clear();
						stringBuilder.AppendDecimal((int)a1, 2);

						var rect = new Rectangle(bounds.X,
							(int)posY - 10,
							(int)(bounds.Width - width - 15),
							20);

						rc.DrawString(stringBuilder,
							ref rect,
							font18,
							Color.LightGray,
							VerticalAlignment.Center,
							HorizontalAlignment.Right);
					}
				}

				a1 += step;
			}

			rc.Pop();

			var textSize = rc.MeasureString(font22, "0");
			var unitWidth = 6f;

			// draw number background
			var backgroundRect = new Rectangle(bounds.X, bounds.Y + 188, bounds.Width + 3, 65);
			rc.BeginPath();
			rc.AddRectangle(backgroundRect.X, backgroundRect.Y, backgroundRect.Width, backgroundRect.Height);
			rc.Stroke(Color.White, 3);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			bool reelStart = false;

			rc.PushClip(backgroundRect);
			// The units reel rolls continuously with the fractional knot; at 149.5 knots it shows
			// 9 half-way to 0.
			var unit = (float)Math.Floor(airspeed / 1f);
			var floatingUnit = (airspeed / 1f) - unit;
			var digitDestRect = new Rectangle(backgroundRect.Right - (int)(1 * textSize.X) - (int)unitWidth, (int)(backgroundRect.Center.Y - (textSize.Y / 2)), (int)textSize.X + 6, (int)textSize.Y);
			RenderReelNumber(rc, unit, floatingUnit, textSize, digitDestRect, reelStart, font22, 1);
			rc.Pop();

			rc.PushClip(backgroundRect);
			var tenUnit = (float)Math.Floor(airspeed / 10f);
			var floatingTenUnit = (airspeed / 10f) - tenUnit;
			// The tens reel moves only during the last knot before a tens change, with a fraction
			// of 0.9 or more stretched to 0 to 1. Example: 149.5 / 10 = 14.95, whose fraction 0.95
			// becomes 1 - 0.05 / 0.1 = 0.5, so the tens digit is half-way from 4 to 5, in step
			// with the units reel.
			if (floatingTenUnit >= 0.9)
			{
				floatingTenUnit = 1 - (1 - floatingTenUnit) / 0.1f;
			}
			else
			{
				floatingTenUnit = 0;
			}

			// reelStart blanks a reel's own digit so that no leading zero shows. With the speed
			// floored at 30, only the hundreds reel uses it, below 100 knots.
			if (airspeed < 10)
				reelStart = true;

			var tenDigitDestRect = new Rectangle(backgroundRect.Right - (int)(2 * textSize.X) - (int)unitWidth, (int)(backgroundRect.Center.Y - (textSize.Y / 2)), (int)textSize.X + 6, (int)textSize.Y);
			RenderReelNumber(rc, tenUnit, floatingTenUnit, textSize, tenDigitDestRect, reelStart, font22, 2);
			rc.Pop();

			rc.PushClip(backgroundRect);
			var hundredUnit = (float)Math.Floor(airspeed / 100f);
			var floatingHundredUnit = (airspeed / 100f) - hundredUnit;
			// The hundreds reel likewise moves only in the last knot before a hundreds change:
			// 199.5 / 100 = 1.995, whose fraction 0.995 becomes 1 - 0.005 / 0.01 = 0.5.
			if (floatingHundredUnit >= 0.99)
			{
				floatingHundredUnit = 1 - (1 - floatingHundredUnit) / 0.01f;
			}
			else
			{
				floatingHundredUnit = 0;
			}

			if (airspeed < 100)
				reelStart = true;

			var hundredDigitDestRect = new Rectangle(backgroundRect.Right - (int)(3 * textSize.X) - (int)unitWidth, (int)(backgroundRect.Center.Y - (textSize.Y / 2)), (int)textSize.X + 6, (int)textSize.Y);
			RenderReelNumber(rc, hundredUnit, floatingHundredUnit, textSize, hundredDigitDestRect, reelStart, font22, 2);
			rc.Pop();
		}

		/// <summary>
		/// Scrolling altitude tape with a rolling readout. The window spans 400 below to 329.6
		/// above the current altitude (800 × 0.412), with ticks every 100 and labels every 200. The
		/// readout combines a two-digit reel in steps of 20 with hundreds, thousands and
		/// ten-thousands reels. Each of the higher reels rolls only over the final 20 units before
		/// its digit changes.
		/// </summary>
		static void RenderAltimeter(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
			var backgroundColor = Color.LightGray;
			var markerColor = state.ADIRU ? Color.Yellow : Color.Red;

			// When the altitude handle is unresolved, the value shown is a counter that grows by
			// one on each call.
			float altitudeAmount = altmeterVal;
			altmeterVal++;
			if (altitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(altitudeState, out altitudeAmount);
			}

			var bounds = new Rectangle(365, 10, 97, 455);
			rc.DrawRectangle(bounds, new Color(69, 69, 85), Color.Transparent, 1f);

			rc.PushClip(bounds);

			int bigSpacer = 800;
			float altitude = altitudeAmount;
			float bottomValue = altitude - bigSpacer * 0.5f;
			float topValue = altitude + bigSpacer * 0.412f;

			int step = 100;
			double a0 = Math.Floor(bottomValue / step);
			a0 *= step;

			rc.BeginPath();
			// Ticks go on the left edge; unlike the speed tape there is no lower cutoff, so they
			// continue below zero.
			double sb = a0;
			while (sb <= topValue)
			{
				float width = 10;

				if (sb >= bottomValue && sb <= topValue)
				{
					rc.MoveTo(bounds.Left + width, InstrumentUtils.ToControl(bottomValue, topValue, ref bounds, sb));
					rc.LineTo(bounds.Left, InstrumentUtils.ToControl(bottomValue, topValue, ref bounds, sb));
				}

				sb += step;
			}

			rc.Stroke(Color.LightGray, 1);
			rc.ClosePath(false);

			double a1 = a0;
			while (a1 <= topValue)
			{
				float width = 10;
				bool drawLabel = false;
				// -400 % 200 gives -0, which equals 0, so negative multiples of 200 get labels
				// too.
				if (a1 % 200 == 0)
				{
					drawLabel = true;
				}

				if (a1 >= bottomValue && a1 <= topValue)
				{
					if (drawLabel)
					{
						Rectangle bounds2 = new Rectangle(bounds.X + (int)width, (int)InstrumentUtils.ToControl(bottomValue, topValue, ref bounds, a1) - 10, bounds.Width - 14, 20);

						stringBuilder.Clear();
						// Integer division turns the label into hundreds: 3400 / 100 = 34.
						stringBuilder.AppendDecimal((int)a1 / 100, 3);

						rc.DrawString(stringBuilder, ref bounds2,
							font18,
							Color.LightGray,
							VerticalAlignment.Center,
							HorizontalAlignment.Right);

						// Multiples of 1000 get a line above and below the label.
						if (a1 % 1000 == 0)
						{
							rc.BeginPath();
							rc.AddLine(bounds.X + width + 4, bounds2.Top - 5, bounds.Right, bounds2.Top - 5);
							rc.AddLine(bounds.X + width + 4, bounds2.Bottom + 4, bounds.Right, bounds2.Bottom + 4);
							rc.Stroke(Color.LightGray, 1);
							rc.ClosePath(false);
						}
					}
				}

				a1 += step;
			}

			rc.Pop();

			// Readout box shifted 4 px left of the tape. The clip pushed below covers all five
			// reels and the hatch, and it is popped once after them.
			var rect = new Rectangle(bounds.X - 4, bounds.Y + 188, bounds.Width, 65);
			rc.BeginPath();
			rc.AddRectangle(rect.X, rect.Y, rect.Width, rect.Height);
			rc.Stroke(Color.White, 3);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			var font = font16;
			var textSize = rc.MeasureString(font, "0");
			bool reelStart = false;

			rc.PushClip(rect);
			// The last two digits roll in steps of 20, and floor(altitude / 20) × 20 is passed as
			// the value. Example: 3456 / 20 = 172.8, so the reel gets 3440 with a fraction of 0.8
			// and shows "40" most of the way to "60".
			var thousandUnit = (float)Math.Floor(altitude / 20f);
			var floatingThousandUnit = (altitude / 20f) - thousandUnit;
			var twentyDestRect = new Rectangle(rect.Right - 3 - (int)textSize.X * 2, (int)(rect.Center.Y - (textSize.Y / 2)), 32, (int)textSize.Y);
			RenderReelAltitudeNumber(rc, thousandUnit * 20, floatingThousandUnit, textSize, twentyDestRect, reelStart);

			var hundredUnit = (float)Math.Floor(altitude / 100f);
			var floatingHundredUnit = (altitude / 100f) - hundredUnit;
			// The hundreds digit moves only at a fraction of 0.8 or more, the last 20 units.
			// Example: 3490 gives 34.9, so 1 - 0.1 / 0.2 = 0.5 and the 4 is half-way to 5 while
			// the 20s reel moves from 80 toward 00. At 3456 the fraction 0.56 leaves the digit
			// still.
			if (floatingHundredUnit >= 0.8)
			{
				floatingHundredUnit = 1 - (1 - floatingHundredUnit) / (1 - 0.8f);
			}
			else
			{
				floatingHundredUnit = 0;
			}

			// Below 100 the hundreds digit is blank.
			if (altitude < 100)
				reelStart = true;

			var hundredDestRect = new Rectangle(rect.Right - 3 - (int)(3 * textSize.X), (int)(rect.Center.Y - (textSize.Y / 2)), 16, (int)textSize.Y);
			RenderReelNumber(rc, hundredUnit, floatingHundredUnit, textSize, hundredDestRect, reelStart, font);

			// The thousands reel's 0.98 threshold over a 1000 span is again the last 20 units. It
			// uses the larger font and keeps the reelStart set by the hundreds check, so it is
			// blank only below 100.
			var thousandUnit2 = (float)Math.Floor(altitude / 1000f);
			var floatingThousandUnit2 = (altitude / 1000f) - thousandUnit2;
			if (floatingThousandUnit2 >= 0.98)
			{
				floatingThousandUnit2 = 1 - (1 - floatingThousandUnit2) / (1 - 0.98f);
			}
			else
			{
				floatingThousandUnit2 = 0;
			}

			var thousandDestRect = new Rectangle(rect.Right - 3 - (int)(4 * textSize.X) - 2, (int)(rect.Center.Y - (textSize.Y / 2)), 16, (int)textSize.Y);
			RenderReelNumber(rc, thousandUnit2, floatingThousandUnit2, textSize, thousandDestRect, reelStart, font22);

			// For the ten-thousands reel, 0.998 of 10000 also leaves the last 20 units; below
			// 10000 its digit is blank and the hatch replaces it.
			var tenThousandUnit = (float)Math.Floor(altitude / 10000f);
			var floatingTenThousandUnit = (altitude / 10000f) - tenThousandUnit;
			if (floatingTenThousandUnit >= 0.998)
			{
				floatingTenThousandUnit = 1 - (1 - floatingTenThousandUnit) / (1 - 0.998f);
			}
			else
			{
				floatingTenThousandUnit = 0;
			}

			if (altitude < 10000)
				reelStart = true;

			var tenThousandDestRect = new Rectangle(rect.Right - 3 - (int)(5 * textSize.X) - 4, (int)(rect.Center.Y - (textSize.Y / 2)), 16, (int)textSize.Y);
			RenderReelNumber(rc, tenThousandUnit, floatingTenThousandUnit, textSize, tenThousandDestRect, reelStart, font22);


			// Hatch in the empty ten-thousands slot: nine 40-px lines rotated 60 degrees and
			// clipped to a 14-px box. The clip and its two transforms are popped together.
			if (reelStart)
			{
				tenThousandDestRect = new Rectangle(rect.Right - 3 - (int)(5 * textSize.X) - 6, (int)(rect.Center.Y - (textSize.Y / 2)), 14, (int)textSize.Y);
				rc.PushClip(tenThousandDestRect);

				rc.PushTranslation(tenThousandDestRect.Center.X, tenThousandDestRect.Center.Y);
				rc.PushRotation(MathHelper.ToRadians(60));

				rc.BeginPath();

				for (int i = -20; i <= 20; i += 5)
				{
					rc.MoveTo(20, i);
					rc.LineTo(-20, i);
				}

				rc.Stroke(InstrumentUtils.GarminGreen, 2);
				rc.ClosePath(false);

				rc.Pop();
				rc.Pop();
				rc.Pop();
			}

			// Pops the readout clip pushed before the reels.
			rc.Pop();

			stringBuilder.Clear();
			stringBuilder.Append("STD");

			// Fixed "STD" label in the strip above the attitude display, right-aligned in a 275 by
			// 62 box that starts at (83, the tape's top).
			rc.DrawString(stringBuilder, 83, bounds.Top, 275, 62,
				font22,
				InstrumentUtils.GarminGreen,
				TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
		}

		/// <summary>
		/// Draws one rolling digit column. Rows run from j = startValue to 2, and row j shows digit
		/// (unit + j) mod 10. Each row is placed j row-heights above the centre and shifted down by
		/// floating × row height. Row 0 is therefore the current digit, and row 1, the next digit,
		/// slides in from above as floating goes from 0 to 1.
		/// </summary>
		private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font, int scale = 2)
		{
			int startValue = -3;

			// Row pitch is the measured text height times scale; a larger scale spreads
			// neighbouring digits further apart, so fewer show inside the caller's clip.
			size.Y *= scale;

			// With reelStart, rows 0 and below are skipped. The current digit is blank and only
			// the next digits wait above, so a digit appears only as the reel rolls into it.
			// Example: at 99.5 knots the hundreds unit 0 is blank and "1" is half-way in.
			if (reelStart)
			{
				startValue = 1;
			}

			for (int j = startValue; j < 3; j++)
			{
				double localUnit = unit + j;
				// C# % keeps the dividend's sign, so negatives are wrapped: unit 1 with j = -3
				// gives -2 and then 8.
				localUnit = localUnit % 10;

				if (localUnit < 0)
				{
					localUnit = 10 + localUnit;
				}

				rc.DrawString(digits[(int)localUnit], numberBounds.X, numberBounds.Center.Y - size.Y * 0.5f - j * size.Y + size.Y * floating, numberBounds.Width, size.Y,
								font,
								Color.White,
								TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}

		/// <summary>
		/// Built on first use: maps each 20-step value 0, 20, 40, 60 and 80 to a reusable buffer,
		/// with 0 shown as "00".
		/// </summary>
		static Dictionary<int, StringBuilder> twentyDigits = null;
		/// <summary>
		/// Draws the last-two-digits altitude reel as six rows 20 apart, centred on unit rounded to
		/// a multiple of 20. Example: unit 3440 gives a start of 3380, and rows 3380 to 3480 show
		/// 80, 00, 20, 40, 60, 80. o = 0 falls on 3440, so "40" is centred with "60" a row above,
		/// and all rows shift down by floating. The row pitch is the unscaled text height.
		/// </summary>
		private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
		{
			if (twentyDigits == null)
			{
				twentyDigits = new Dictionary<int, StringBuilder>();
				twentyDigits.Add(00, new StringBuilder("00"));
				twentyDigits.Add(20, new StringBuilder("20"));
				twentyDigits.Add(40, new StringBuilder("40"));
				twentyDigits.Add(60, new StringBuilder("60"));
				twentyDigits.Add(80, new StringBuilder("80"));
			}

			int startValue = 0;

			if (reelStart)
			{
				startValue = 0;
			}

			startValue = (int)(Math.Round(unit / 20.0, MidpointRounding.AwayFromZero)) * 20 - 60;

			float o = -3;

			for (int j = startValue; j < startValue + 120; j += 20)
			{
				int localUnit = j;
				localUnit %= 100;

				var destRect = new Rectangle(numberBounds.X, (int)(numberBounds.Center.Y - size.Y * 0.5f - o * size.Y + size.Y * floating), numberBounds.Width, (int)size.Y);

				// Negative rows, which occur below zero altitude because C# % keeps the sign, are
				// skipped since the map only holds 0 to 80.
				if (localUnit >= 0)
				{
					rc.DrawString(twentyDigits[localUnit], destRect.X, destRect.Y, destRect.Width, destRect.Height,
									font16,
									Color.White,
									TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
				}

				o++;
			}
		}

		/// <summary>
		/// Two index-aligned tables of 13 entries: the inputs ascend from -6000 to 6000 and pair
		/// with descending outputs, so 0 pairs with -10 and 1000 with -99.
		/// </summary>
		static float[] vsInputValues = new float[] { -6000, -3500, -2000, -1500, -1000, -500, 0.0f, 500f, 1000f, 1500f, 2000f, 3500f, 6000f };
		static float[] vsOutputValues = new float[] { 197f, 162f, 137f, 114f, 89f, 40f, -10f, -50f, -99f, -124f, -147f, -172f, -197f };

		/// <summary>
		/// Counter used as the altitude when its handle is unresolved; RenderAltimeter increments
		/// it on every call.
		/// </summary>
		static float altmeterVal = 0;
		/// <summary>
		/// Draws the heading arc at the bottom of the display with its fixed pointer. It first
		/// gathers course and next-point data, from GPS when the instance's NavSource is GPS and
		/// otherwise from the first nav receiver if resolved. The rose is a 275-px circle centred
		/// at (225, 685), clipped to the 276 by 68 strip from (87, 397), so only its top arc shows.
		/// Each heading degree spans 1.5 degrees of arc, so ±35 degrees of heading cover ±52.5
		/// degrees of the circle.
		/// </summary>
		private static void RenderPFDCompass(ref State state, RenderingContext rc)
		{
			int roseOffset = 492;

			float course = 0f;
			float xtrack = 0f;
			float deflectionHorizontal = 0;
			double nextWptDistance = 0;
			double nextWptAlt = 0;
			string nextWptName = string.Empty;
			float nextWptEte = 0;
			double longitude2 = 0;
			double latitude2 = 0;

			double latitude = 0;
			double longitude = 0;

			if (latitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(latitudeState, out latitude);
			}

			if (longitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(longitudeState, out longitude);
			}

			float heading = 0;
			if (headingState != StateHandle.Invalid)
			{
				StateManager.GetValue(headingState, out heading);
			}

			float crsState = 0;
			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				// Reads the aircraft course only when the GPS track handle is resolved, converting
				// it from radians to true degrees, then to magnetic and back to radians.
				StateManager.GetValue(courseState, out crsState);
				crsState = MathHelper.ToRadians(Core.FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(crsState)));
			}

			// set active devices
			if (state.NavSource == NavSource.GPS)
			{
				if (gpsDesiredTrackState != StateHandle.Invalid)
				{
					StateManager.GetValue(gpsDistanceToNextState, out nextWptDistance);
					StateManager.GetValue(gpsDesiredTrackState, out course);
					StateManager.GetValue(gpsCrossTrackDistanceState, out xtrack);
					StateManager.GetValue(gpsETEToNextState, out nextWptEte);
					StateManager.GetValue(flightPlanNextWptNameState, out nextWptName);
					StateManager.GetValue(gpsAltitudeState, out nextWptAlt);
					StateManager.GetValue(gpsLongitudeState, out longitude2);
					StateManager.GetValue(gpsLatitudeState, out latitude2);

					var gpsBearing = MathHelper.ToRadians((float)Core.FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(latitude, longitude, latitude2, longitude2)));
				}
			}
			else if (nav1CourseState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1DistanceState, out nextWptDistance);
				StateManager.GetValue(nav1CourseState, out course);
				StateManager.GetValue(nav1AltitudeState, out nextWptAlt);
				StateManager.GetValue(nav1LongitudeState, out longitude2);
				StateManager.GetValue(nav1LatitudeState, out latitude2);
				StateManager.GetValue(nav1NameState, out nextWptName);
				StateManager.GetValue(nav1LocalizerAngleState, out deflectionHorizontal);

				// The nav course is turned into a magnetic heading the same way, through degrees
				// and back to radians.
				course = MathHelper.ToRadians(Core.FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(course)));
				var nav1Bearing = MathHelper.ToRadians((float)Core.FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(latitude, longitude, latitude2, longitude2)));
			}

			roseOffset = 275;
			int uptr = 225;
			int uoffset = 480 + roseOffset - 70;
			var scrbnds = new Rectangle(87, 397, 276, 68);
			rc.PushClip(scrbnds);
			Color color = Color.White;        // colour of the circle graphic


			rc.PushTranslation(uptr, uoffset);
			// Turning the frame by -90 degrees makes angle 0 point up, so the current heading
			// lands at the top of the arc.
			rc.PushRotation((float)MathHelperD.ToRadians(-90));

			rc.FillCircle(0, 0, roseOffset, new Color(69, 69, 85));

			// Heading is read in radians; center, min and max are in degrees.
			double center = MathHelperD.ToDegrees(heading);
			double min = center - 35;
			double max = center + 35;

			// The tick range is rounded outward to multiples of 5 with a 1-degree margin. Example:
			// heading 100 gives min 65 and max 135, so ticks run from 60 to 140.
			double processedMin = Math.Floor((min - 1) / 5) * 5;            // plus/minus 1 degree is to avoid issue
			double processedMax = Math.Ceiling((max + 1) / 5) * 5;            // of lines being drawn over each other

			rc.BeginPath();
			for (var j = processedMin; j <= processedMax; j += 5)
			{
				var angle = MathHelper.ToRadians((float)((j - center) * 1.5f));
				var xAdd = Math.Cos(angle);
				var yAdd = Math.Sin(angle);

				float xStart = (float)(0f + xAdd * roseOffset);
				float yStart = (float)(0f + yAdd * roseOffset);

				float xNotch = (float)(0f + xAdd * (roseOffset - 5));
				float yNotch = (float)(0f + yAdd * (roseOffset - 5));

				float xNotch2 = (float)(0f + xAdd * (roseOffset - 15));
				float yNotch2 = (float)(0f + yAdd * (roseOffset - 15));

				// 10-degree marks are 15 px long and the other 5-degree marks 5 px; every multiple
				// of 30 is also a multiple of 10, so it takes the long mark.
				if (j % 30 == 0 || j % 10 == 0)
				{
					rc.MoveTo(xStart, yStart);
					rc.LineTo(xNotch2, yNotch2);
				}
				else if (j % 5 == 0)
				{
					rc.MoveTo(xStart, yStart);
					rc.LineTo(xNotch, yNotch);
				}
			}

			rc.Stroke(color, 2);
			rc.ClosePath(false);

			// Labels every 10 degrees show the heading divided by 10 after wrapping into 1 to 360,
			// so -10 reads "35" and both 0 and 360 read "36"; multiples of 30 use the larger font.
			for (var j = processedMin; j <= processedMax; j += 5)
			{
				stringBuilder.Clear();
				var font = font12;
				if (j % 10 == 0)
				{
					if (j % 30 == 0)
					{
						font = font16;
					}

					var labelHeading = j < 0 ? 360 + j : j;
					labelHeading %= 360;
					if (labelHeading == 0)
						labelHeading = 360;
					stringBuilder.AppendDecimal((int)(labelHeading / 10), 0);

					var textSize = rc.MeasureString(font, stringBuilder);
					var newJ = j - center;
					var angle = MathHelper.ToRadians((float)(newJ * 1.5f));
					var xAdd = Math.Cos(angle);
					var yAdd = Math.Sin(angle);

					rc.PushSnapImageToGrid(false);
					// Adding 90 cancels the frame's -90 turn, so the label at the current heading
					// stands upright. Each label is then pushed out to radius 275 - 1.4 × text
					// height and centred on its own size, and the four pushes are popped right
					// after drawing.
					rc.PushRotation(MathHelper.ToRadians((float)(newJ) * 1.5f + 90));
					rc.PushTranslation(0, -(roseOffset - textSize.Y * 1.4f));
					rc.PushTranslation(-textSize.X * 0.5f, -textSize.Y * 0.5f);

					rc.DrawString(
					stringBuilder,
					0, 0,
					font,
					Color.White);

					rc.Pop();
					rc.Pop();
					rc.Pop();
					rc.Pop();
				}
			}

			// Pops the -90 rotation; the Pop that follows removes the rose's centre translation,
			// leaving only the strip clip.
			rc.Pop();

			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out crsState);
				crsState = MathHelper.ToRadians(Core.FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(crsState)));
			}

			rc.Pop();

			// Fixed heading pointer: a downward triangle whose tip is 4 px below the arc's top at
			// Y 414, drawn outside the rose rotation so it stays in place.
			rc.PushTranslation(uptr, uoffset - roseOffset + 4);

			rc.BeginPath();
			rc.AddTriangle(0f, 0f, -9f, -18f, 9f, -18f);
			rc.Fill(Color.Black);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			rc.Pop();


			// Removes the strip clip pushed before the rose.
			rc.Pop();
		}

		private static float ConvertToAngle(float headingDeg, float startAngle, float v)
		{
			return 0f;
		}

		/// <summary>
		/// Resets every shared data handle to Invalid, so the next Update of any instance resolves
		/// the whole set again. Per-instance entries in states, the fonts and the mask texture are
		/// not touched here.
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

			aoaState = StateHandle.Invalid;
			flightPlanEtaNextState = StateHandle.Invalid;
			flightPlanEtaDestState = StateHandle.Invalid;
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
	}
}
