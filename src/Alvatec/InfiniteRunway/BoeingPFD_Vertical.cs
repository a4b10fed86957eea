/*
 * Renders a two-page cockpit flight display for several instrument instances, each kept in a State
 * slot chosen by its handle. Create registers the per-instance values: power, boot, page, map
 * range and map mode. Each frame, Update must run before Render. Update reads power, advances the
 * boot timer, resolves the shared aircraft handles and fonts the first time they are needed, and
 * picks the nav source index. Render then draws a boot screen and afterwards either the flight
 * page (attitude, tapes, vertical speed, annunciators, HSI) or the map page. Handles, fonts, the
 * flight-plan cache and the text buffer are static and shared by all instances, and Destroy resets
 * the handles so the next Update resolves them again.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Every member is static, so two displays share handles, fonts, the scratch StringBuilder and
	/// the flight-plan cache. Only the states slot picked by the InstrumentHandle holds data for
	/// one display.
	/// </summary>
	public class BoeingPFD_Vertical
	{

		/// <summary>
		/// Shared scratch buffer for every label. Each drawing step clears it before appending, so
		/// anything built in it must be drawn before the next helper runs. RenderHSICompass
		/// receives this same object as a parameter.
		/// </summary>
		static StringBuilder stringBuilder = new StringBuilder();

		/// <summary>
		/// All handles start as Invalid and are filled in by Update. Most readers check against
		/// Invalid before calling StateManager.GetValue and keep their zero defaults when a handle
		/// is missing.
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
		static StateHandle aoaState = StateHandle.Invalid;
		static StateHandle isOnGroundState = StateHandle.Invalid;
		static StateHandle magneticDeviationState = StateHandle.Invalid;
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
		static StateHandle flightPlanEtaNextState = StateHandle.Invalid;
		static StateHandle flightPlanEtaDestState = StateHandle.Invalid;
		static StateHandle selectedNavSource = StateHandle.Invalid;
		/// <summary>
		/// The per-source handle arrays have six slots, filled in Update. Slots 0 to 3 hold nav/1
		/// to nav/4 and slots 4 and 5 hold adf/1 and adf/2. RenderHSICompass indexes them with
		/// state.NavIndex, so that index must stay within 0..5.
		/// </summary>
		static StateHandle[] navNameState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navBearingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navGlideslopeAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navLocalizerAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navCourseState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navLatitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navLongitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navAltitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navDistanceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navTunedState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] bearingDifferenceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navBearingToState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navHasLocalizerState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navHasGlideSlopeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		static StateHandle[] navFrequencyState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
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
		static StateHandle autopilotVNavOnState = StateHandle.Invalid;
		static StateHandle autopilotApprOnState = StateHandle.Invalid;
		static StateHandle gpsDistanceToNextState = StateHandle.Invalid;
		static StateHandle gpsDesiredTrackState = StateHandle.Invalid;
		static StateHandle gpsCrossTrackDistanceState = StateHandle.Invalid;
		static StateHandle gpsNameState = StateHandle.Invalid;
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
		/// Holds per-instance state for 2048 slots, indexed by the handle cast to int, so a handle
		/// value outside 0..2047 throws. Methods take the slot by ref, so their writes land in the
		/// array element itself.
		/// </summary>
		static BoeingPFD.State[] states = new BoeingPFD.State[2048];

		/// <summary>
		/// Loaded once by the first Create and kept for all later instances. The null check
		/// prevents a reload.
		/// </summary>
		static Texture2D attitudeMask;

		/// <summary>
		/// Font ids returned by rc.GetFont. A font6 value of 0 means nothing has been loaded yet,
		/// and Update then loads the whole set in one pass.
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

		private enum Status
		{
			Off = 0,
			Booting,
			On
		}

		/// <summary>
		/// Stored as an int in the "map_range" sibling state "map_mode". ARC and PLAN use the large
		/// 600-pixel compass anchored near the bottom. LS, VOR and NAV use the 275-pixel compass
		/// centred on the screen.
		/// </summary>
		private enum MapMode
		{
			LS = 0,
			VOR,
			NAV,
			ARC,
			PLAN,
		}

		/// <summary>
		/// Gauge layout with a white band from 0 to 100, yellow from 100 to 110 and red from 110 to
		/// 120. The scale sweeps 220 degrees, from 130 to 350. Ticks fall every 10 from 50 and
		/// labels at 50 and 100.
		/// </summary>
		static CircularGaugeInfo aoaInfo = new CircularGaugeInfo()
		{
			Colors = new Color[] { Color.White, Color.Yellow, Color.Red },
			StartValues = new float[] { 0f, 100f, 110f },
			EndValues = new float[] { 100f, 110f, 120f },
			Ticks = new float[] { 50f, 60f, 70f, 80f, 90f, 100f, 110f, 120f },
			Labels = new float[] { 50f, 100f },
			MinValue = 0f,
			MaxValue = 120f,
			StartAngle = 130f,
			EndAngle = 350f,
			Precision = 1
		};

		/// <summary>
		/// Roll-scale tick angles measured from vertical. DrawAttitudeIndicator adds 270 so that 0
		/// would point straight up on screen. For example, -30 becomes 240 degrees, left of the
		/// top.
		/// </summary>
		static float[] degrees = new float[] { -60f, -45f, -30f, -20f, -10f, 10f, 20f, 30f, 45f, 60f };

		/// <summary>
		/// Paired index by index with vsOutputValues, so both arrays must keep 13 entries in the
		/// same order. For example, an input of 1000 pairs with -99 and an input of 0 pairs with
		/// -10.
		/// </summary>
		static float[] vsInputValues = new float[]
		{
			-6000,
			-3500,
			-2000,
			-1500,
			-1000,
			-500,
			   0,
			 500,
			1000,
			1500,
			2000,
			3500,
			6000,
		};


		/// <summary>
		/// Outputs fall as inputs rise, so climb rates pair with negative values (upward on a
		/// y-down screen). For example, +6000 pairs with -197 and -6000 with 197.
		/// </summary>
		static float[] vsOutputValues = new float[]
		{
			197f,
			162f,
			137f,
			114f,
			 89f,
			 40f,
			-10f,
			-50f,
			-99f,
			-124f,
			-147f,
			-172f,
			-197f,
		};

		/// <summary>
		/// Fallback altitude that RenderAltimeter uses when the altitude handle is Invalid.
		/// </summary>
		static float altmeterVal = 0f;
		/// <summary>
		/// Preallocated single-digit builders, indexed by digit value. RenderReelNumber passes them
		/// straight to DrawString, so reel digits need no per-frame formatting.
		/// </summary>
		static StringBuilder[] digits = new StringBuilder[]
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
		/// Built on the first call to RenderReelAltitudeNumber. Its keys are 0, 20, 40, 60 and 80,
		/// which are the only values that reel looks up.
		/// </summary>
		static Dictionary<int, StringBuilder> twentyDigits = null;

		/// <summary>
		/// Binds one display instance to its slot. It registers the instance's own states under
		/// name-prefixed paths, with defaults of off, not booted, page 0, map range 10, map mode
		/// NAV and range arcs 1. It also resolves a voltage handle and an amp-draw handle for each
		/// power input path.
		/// </summary>
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{
			states[(int)handle].Name = name;
			states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
			states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
			states[(int)handle].PageState = StateManager.Register<int>(name + "/page", 0);
			states[(int)handle].ADIRUState = StateManager.Register<bool>(name + "/adiru_state", false);
			// Both arrays take the length of inputs. An empty inputs array leaves CheckPowerStatus
			// with a maximum of 0 volts, so the display never powers on.
			states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
			states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
			for (int i = 0; i < inputs.Length; i++)
			{
				string input = inputs[i];
				states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
				states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
			}

			if (attitudeMask == null)
			{
				attitudeMask = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Boeing_Mask");
			}

			// The flight-plan cache is static, so this clears it for every instance. It is rebuilt
			// on the next map render because LastFPLUpdateTime is set to -1 just below.
			fplLatitudes = null;
			fplLongitudes = null;
			fplNames = null;

			// -1 differs from any update time read from the flight plan, so the first
			// RenderCompass call always parses the route.
			states[(int)handle].LastFPLUpdateTime = -1;
			states[(int)handle].MapRangeState = StateManager.Register<int>(name + "/map_range", 10);
			states[(int)handle].MapModeState = StateManager.Register<int>(name + "/map_mode", (int)MapMode.NAV);
			states[(int)handle].MapRangeArcsState = StateManager.Register<int>(name + "/map_range_arcs", 1);
		}

        /// <summary>
        /// Derives power from the strongest input: the display is powered only when the highest
        /// voltage among the inputs exceeds 23. Loss of power clears IsOn and IsBooted. A fresh
        /// power-up from off restarts the boot timer. A display already booted gets BootTime pinned
        /// to float.MaxValue, which skips the boot screen and the attitude warning in Render.
        /// </summary>
        private static void CheckPowerStatus(ref BoeingPFD.State state)
		{

			///// Check power status


			bool isPowered = false;

			float volts = 0;
			for(int i = 0; i < state.InputVoltageHandle.Length; i++)
			{
				float voltage;
				StateManager.GetValue<float>(state.InputVoltageHandle[i], out voltage);
				// The maximum is taken rather than a sum, so a redundant bus adds no voltage. For
				// example, inputs of 24.5 and 0 give 24.5.
				volts = Math.Max(voltage, volts);
			}
			state.Voltage = volts;
			// The comparison is strictly greater than. Exactly 23 volts leaves the display
			// unpowered, while 23.1 powers it.
			if (state.Voltage > 23)
				isPowered = true;

			if (!isPowered)
			{
				state.IsOn = false;
				state.IsBooted = false;
			}
			else
			{
				// Resets BootTime only on the off-to-on edge. Every later powered frame keeps the
				// accumulated time, so the boot sequence runs once per power-up.
				if(!state.IsOn)
                {
					state.BootTime = 0;
					state.IsOn = true;
				}

				state.AmpDraw = 2f;
			}

			if (state.IsBooted)
				state.BootTime = float.MaxValue;
		}

		/// <summary>
		/// Per-frame logic step. It must run before Render, which relies on IsOn, BootTime,
		/// NavSource and NavIndex set here. Instance values are read from the store, power is
		/// re-checked and IsOn is written back. When the display is off, BootTime and IsBooted are
		/// cleared and the method stops early.
		/// </summary>
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			ref BoeingPFD.State state = ref states[(int)handle];

			// These reads pull in whatever other systems wrote to the store. CheckPowerStatus can
			// then override IsOn from voltage, and the result is written back so the store
			// matches.
			StateManager.GetValue(state.IsOnState, out state.IsOn);
			StateManager.GetValue(state.IsBootedState, out state.IsBooted);
			StateManager.GetValue(state.MapRangeState, out state.Range);
			StateManager.GetValue(state.MapModeState, out state.MapMode);
			StateManager.GetValue(state.ADIRUState, out state.ADIRU);
			StateManager.GetValue(state.PageState, out state.Page);

			StateManager.GetValue(state.MapRangeArcsState, out state.MapRangeArcs);

			CheckPowerStatus(ref state);

			StateManager.SetValue(state.IsOnState, state.IsOn);

			// Resolution is keyed on these two handles only. Destroy sets both back to Invalid, so
			// the first Update after Destroy resolves the whole set again.
			if (bankState == StateHandle.Invalid ||
				flightPlanNextWptNameState == StateHandle.Invalid)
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
				isOnGroundState = StateManager.GetHandle("aircraft/0/is_on_ground");
				magneticDeviationState = StateManager.GetHandle("aircraft/0/magnetic_variation");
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
				selectedNavSource = StateManager.GetHandle("aircraft/0/systems/selected_nav_source");

				// Builds source paths from the loop index. Indices 0 to 3 give nav/1 to nav/4, and
				// indices 4 and 5 give adf/1 and adf/2, because 4-3 is 1 and 5-3 is 2.
				for (int i = 0; i < 6; i++)
				{
					var id = string.Empty;
					if (i < 4)
						id = "aircraft/0/systems/nav_sources/nav/" + (i + 1);
					else
						id = "aircraft/0/systems/nav_sources/adf/" + ((i - 3));
					navNameState[i] = StateManager.GetHandle(id + "/name");
					navCourseState[i] = StateManager.GetHandle(id + "/course");
					navBearingState[i] = StateManager.GetHandle(id + "/bearing");
					navGlideslopeAngleState[i] = StateManager.GetHandle(id + "/vertical_deflection");
					navLocalizerAngleState[i] = StateManager.GetHandle(id + "/horizontal_deflection");
					navLatitudeState[i] = StateManager.GetHandle(id + "/location/latitude");
					navLongitudeState[i] = StateManager.GetHandle(id + "/location/longitude");
					navAltitudeState[i] = StateManager.GetHandle(id + "/location/altitude");
					navDistanceState[i] = StateManager.GetHandle(id + "/distance");
					bearingDifferenceState[i] = StateManager.GetHandle(id + "/bearing_course_difference");
					navBearingToState[i] = StateManager.GetHandle(id + "/bearing");
					navHasLocalizerState[i] = StateManager.GetHandle(id + "/has_localizer");
					navHasGlideSlopeState[i] = StateManager.GetHandle(id + "/has_glideslope");
					navTunedState[i] = StateManager.GetHandle(id + "/tuned");
					navFrequencyState[i] = StateManager.GetHandle(id + "/frequency");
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
				autopilotVNavOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/vnav/on");
				autopilotApprOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/approach/on");
				autopilotOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/on");
				gpsDesiredTrackState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/desired_track");
				gpsNameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/next_waypoint_name");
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


			// Every font is requested together, so checking font6 alone is enough to know whether
			// the set was loaded.
			if(font6 == 0)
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

			var color = Color.Black;
			var barColor = Color.White;
			var bounds = new Rectangle(0, 0, width, height);
			// Draws the full-size rectangle with black as the first color argument, the one the
			// other panels use for fill, and a transparent second color.
			rc.DrawRectangle(bounds, color, Color.Transparent, 1, 0);

			// Unpowered path: it zeroes the boot timer and publishes IsBooted as false. The nav
			// source and magnetic deviation are then left unread for this frame.
			if(!states[(int)handle].IsOn)
            {
				state.IsBooted = false;
				state.BootTime = 0f;
				StateManager.SetValue(state.IsBootedState, state.IsBooted);
				return;
			}

			// Seconds accumulate only while powered. Render compares this total against 2, 15 and
			// 25 seconds.
			state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

			int navSource;
			StateManager.GetValue<int>(selectedNavSource, out navSource);
			state.NavSource = (NavSource)navSource;

			StateManager.GetValue<float>(magneticDeviationState, out state.MagneticDeviation);

			// GPS gets NavIndex -1 and stops here. Any other source value is used directly as an
			// index into the six-slot nav arrays, so non-GPS source values must map to 0..5.
			if (state.NavSource == NavSource.GPS)
			{
				state.NavIndex = -1;
				return;
			}

			state.NavIndex = (int)state.NavSource;
		}

		/// <summary>
		/// Draws one frame for the instance and returns at once when it is off. It shows the boot
		/// screen for the first 15 seconds, switches the attitude data on from 25 seconds, then
		/// draws the page chosen by state.Page (0 for flight, anything else for map).
		/// </summary>
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			ref BoeingPFD.State state = ref states[(int)handle];

			if (!states[(int)handle].IsOn)
				return;

			double bootTime = state.BootTime;
			// Boot phases by elapsed time: at 1 second a blank background, at 5 seconds the
			// initializing text, at 20 seconds the full page with the red ATT flag, and from 25
			// seconds the full attitude display.
			if (bootTime < 15)
			{
				rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor, 0);
				if (bootTime > 2)
					rc.DrawString("PFD Initializing\n\nPlease wait...", 0, 0, width, height, font16, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);
				return;
			}



			// ADIRU is recomputed from boot time every frame, which replaces the value Update read
			// from the store. DrawAttitudeIndicator, RenderAirspeedIndicator and RenderAltimeter
			// test it.
			rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor, 0);

			///// Initialization
			if (bootTime < 25)
				state.ADIRU = false;
			else
				state.ADIRU = true;

			if (state.Page == 0)
				DrawPFDScreen(ref state, rc, gameTime, width, height);
			else
				DrawMapScreen(ref state, rc, gameTime, width, height);
		}

		/// <summary>
		/// Map page: the compass and route come first, then the wind and speed readouts, then the
		/// clock. Each is drawn on top of the earlier layers.
		/// </summary>
		static void DrawMapScreen(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			RenderCompass(ref state, rc, width, height);

			///// GS & HDG
			float tas = 0f;
			float gs = 0f;
			// Both speeds are read only when the groundspeed handle exists, and both are converted
			// from metres per second to knots. Otherwise both stay 0, which also hides the wind
			// block below.
			if (groundspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(trueAirspeedState, out tas);
				tas = (float)FlightSimUtils.ConvertMetersPerSecToKnots(tas);

				StateManager.GetValue<float>(groundspeedState, out gs);
				gs = (float)FlightSimUtils.ConvertMetersPerSecToKnots(gs);
			}

			// Wind is shown only above 100 knots true airspeed. The inner test repeats this same
			// condition.
			if (tas > 100)
			{
				float heading = 0f;
				if (headingState != StateHandle.Invalid)
					StateManager.GetValue<float>(headingState, out heading);

				float windDir = 0f;
				if (windDirectionState != StateHandle.Invalid)
					StateManager.GetValue<float>(windDirectionState, out windDir);

				float windSpeed = 0f;
				if (windDirectionState != StateHandle.Invalid)
					StateManager.GetValue<float>(windVelocityState, out windSpeed);

				// Wind direction and heading both go through the true-to-magnetic conversion in
				// degrees and back to radians. The arrow then rotates by minus their difference:
				// with heading and wind direction both at 90 degrees, the rotation is 0 and the
				// arrowhead at +20 points straight down.
				float windDirMag = FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(windDir));

				heading = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(heading)));
				windDir = MathHelper.ToRadians(windDirMag);
				windSpeed = (float)FlightSimUtils.ConvertMetersPerSecToKnots(windSpeed);

				Rectangle bounds2 = new Rectangle(35, 55, 105, 65);
				stringBuilder.Clear();
				stringBuilder.AppendDecimal((int)windDirMag, 3);
				stringBuilder.Append("° / ");
				if (tas > 100)
				{
					stringBuilder.AppendDecimal((int)windSpeed, 0);
				}
				else
				{
					stringBuilder.Append("-");
				}

				rc.DrawString(stringBuilder, bounds2.X, bounds2.Y, font18, Color.White);

				///// Wind

				rc.PushTranslation(bounds2.X + 28, bounds2.Y + 55);
				rc.PushRotation(-(heading - windDir));
				rc.BeginPath();
				rc.MoveTo(0, -20);
				rc.LineTo(0, 20);
				rc.Stroke(Color.White, 2);
				rc.ClosePath(false);
				rc.BeginPath();
				rc.MoveTo(-6, 14);
				rc.LineTo(0, 20);
				rc.LineTo(6, 14);
				rc.Stroke(Color.White, 2);
				rc.ClosePath(false);

				rc.Pop();
				rc.Pop();
			}


			// ias stays in the store's raw units, because only tas and gs were converted to knots
			// above. The 15.4333 threshold below therefore compares against the unconverted value.
			float ias = 0f;
			if (airspeedState != StateHandle.Invalid)
				StateManager.GetValue<float>(airspeedState, out ias);
			Rectangle bounds = new Rectangle(35, 20, 250, 31);
			stringBuilder.Clear();
			stringBuilder.Append("GS");
			rc.DrawString(stringBuilder, bounds.X, bounds.Y - 1, 30, 30, font14, Color.LightGray, TextFormatFlags.Bottom);

			stringBuilder.Clear();

			stringBuilder.AppendDecimal((long)gs, 0);
			rc.DrawString(stringBuilder, bounds.X + 23, bounds.Y, 55, 30, font18, Color.LightGray, TextFormatFlags.VCenter);


			if (ias > 15.4333)
			{
				stringBuilder.Clear();
				stringBuilder.Append("TAS");
				rc.DrawString(stringBuilder, bounds.X + 103, bounds.Y - 1, 41, 30, font14, Color.LightGray, TextFormatFlags.Bottom);

				stringBuilder.Clear();
				stringBuilder.AppendDecimal((long)tas, 0);
				rc.DrawString(stringBuilder, bounds.X + 132, bounds.Y, 61, 30, font18, Color.LightGray, TextFormatFlags.VCenter);
			}

			DrawClock(ref state, rc);
		}

		/// <summary>
		/// Draws a fixed 160-pixel clock face centred at (580, 980) with radius 80. It has minute
		/// ticks, labels every 10 minutes, a fixed upright hand and a time box in the middle.
		/// </summary>
		static void DrawClock(ref BoeingPFD.State state, RenderingContext rc)
		{
			Rectangle bounds = new Rectangle(500, 900, 160, 160);
			int cr = bounds.Width / 2;
			rc.DrawCircle(bounds.Center.X, bounds.Center.Y, cr, Color.White, 2, 0f, 360f);

			rc.BeginPath();
			// Sixty ticks, one every 6 degrees. Normal ticks are 5 pixels deep, and every fifth
			// one (30-degree steps) is 10 pixels deep. All strokes share one path and one Stroke
			// call.
			for (float i = 0; i < 60; i++)
			{
				float v = i * 6;
				float v1 = MathHelper.ToRadians(v);
				double v2 = Math.Cos(v1);
				double v3 = Math.Sin(v1);

				float ox = (float)(bounds.Center.X + (v2 * cr));
				float oy = (float)(bounds.Center.Y + (v3 * cr));
				float ix = (float)(bounds.Center.X + (v2 * (cr - 5)));
				float iy = (float)(bounds.Center.Y + (v3 * (cr - 5)));

				if ((int)i % 5 == 0)
				{
					ix = (float)(bounds.Center.X + (v2 * (cr - 10)));
					iy = (float)(bounds.Center.Y + (v3 * (cr - 10)));
				}

				rc.MoveTo(ox, oy);
				rc.LineTo(ix, iy);
			}
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			// Label angles are shifted by -90 so that 60 lands at the top. For i = 60 the angle is
			// 270 degrees, straight up on a y-down screen, and for i = 10 it is -30 degrees, upper
			// right.
			for (float i = 1; i <= 60; i++)
			{
				float v = i * 6 - 90;
				float v1 = MathHelper.ToRadians(v);
				double v2 = Math.Cos(v1);
				double v3 = Math.Sin(v1);

				if ((int)i % 10 == 0)
				{
					float ix = (float)(bounds.Center.X + (v2 * (cr - 20)));
					float iy = (float)(bounds.Center.Y + (v3 * (cr - 20)));

					stringBuilder.Clear();
					stringBuilder.AppendDecimal((long)i, 0);
					Vector2 ss = rc.MeasureString(font10, stringBuilder);

					rc.DrawString(stringBuilder, ix - ss.X / 2, iy - ss.Y / 2, font10, Color.White);
				}
			}

			rc.BeginPath();
			// The hand is a thin triangle from the centre to 10 pixels below the top edge. It
			// takes no rotation, so it always points up.
			rc.AddTriangle(bounds.Center.X - 3, bounds.Center.Y, bounds.Center.X, bounds.Y + 10, bounds.Center.X + 3, bounds.Center.Y);
			rc.Fill(Color.White);
			rc.ClosePath(false);

			int w = 60;
			// The time box is 60 pixels wide, centred horizontally and 45 pixels below the face's
			// top edge. Hours and minutes are joined with a colon.
			var bounds1 = new Rectangle(bounds.X + (bounds.Width - w) / 2, bounds.Y + 45, w, 30);

			DateTime t = DateTime.FromFileTimeUtc(0);

			stringBuilder.Clear();
			stringBuilder.AppendDecimal(t.Hour, 2);
			stringBuilder.Append(':');
			stringBuilder.AppendDecimal(t.Minute, 2);

			rc.DrawRectangle(bounds1, Color.Black, Color.White, 2, 0);
			rc.DrawString(stringBuilder, bounds1.X, bounds1.Y, bounds1.Width, bounds1.Height, font12, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);
		}

		/// <summary>
		/// Draws the map-page compass with everything on it. That includes the route, traffic, the
		/// rotating heading card, the heading target marker, the heading readout, the next-waypoint
		/// header, the ARC-only course and target lines, the aircraft triangle, the VOR blocks and
		/// the TCAS OFF flag. Ranges scale so that state.Range nautical miles span r pixels.
		/// </summary>
		static void RenderCompass(ref BoeingPFD.State state, RenderingContext rc, int width, int height)
		{
			int radius = 900;
			int r = 492;
			Rectangle mapBounds;
			var compoundMapBounds = new Rectangle(0, 0, width, 132 + r);

			var mapMode = (MapMode)state.MapMode;
			// The map bounds are centred horizontally. For width 768 in ARC mode, x = -(900-768)/2
			// = -66, so Center.X = -66+450 = 384. In the other modes radius is 885, giving x = -58
			// and Center.X = 384 as well. The ring radius is 600 in ARC and PLAN and 550*0.5 = 275
			// otherwise.
			if (mapMode == MapMode.ARC ||
				mapMode == MapMode.PLAN)
			{
				radius = 900;
				r = 600;
				mapBounds = new Rectangle(-(radius - width) / 2, 0, radius, radius);
				compoundMapBounds = new Rectangle(0, 0, width, 700);
			}
			else
			{
				r = 550;
				radius = 885;
				r = (int)(r * 0.5f);
				mapBounds = new Rectangle(-(radius - width) / 2, 0, radius, radius);
				compoundMapBounds = new Rectangle(0, 0, width, height);
			}

			float course = 0;
			float crossTrackDistance = 0;
			double distanceToNext = 0;
			double waypointAltitude = 0;
			float altitude = 0;
			float eta = 0;
			string name = string.Empty;
			float bearing = 0;
			float heading = 0;
			double longitude = 0, latitude = 0;
			double waypointLongitude = 0, waypointLatitude = 0;

			if (latitudeState != StateHandle.Invalid)
				StateManager.GetValue<double>(latitudeState, out latitude);

			if (longitudeState != StateHandle.Invalid)
				StateManager.GetValue<double>(longitudeState, out longitude);

			if (headingState != StateHandle.Invalid)
				StateManager.GetValue<float>(headingState, out heading);

			if (altitudeState != StateHandle.Invalid)
				StateManager.GetValue<float>(altitudeState, out altitude);

			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(courseState, out course);
				course = MathHelper.ToRadians(
					FlightSimUtils.ConvertTrueToMagneticHeading(
						MathHelper.ToDegrees(course)
						)
					);
			}


			// In GPS mode, waypoint data comes from the GPS source. Any other mode reads the fixed
			// nav/1 handles regardless of NavIndex. The localizer deflection goes into the
			// crossTrackDistance variable.
			if(state.NavSource == NavSource.GPS)
			{
				if (gpsDesiredTrackState != StateHandle.Invalid)
				{
					StateManager.GetValue(gpsDistanceToNextState, out distanceToNext);
					StateManager.GetValue<float>(gpsDesiredTrackState, out course);
					StateManager.GetValue(gpsCrossTrackDistanceState, out crossTrackDistance);
					StateManager.GetValue(gpsETEToNextState, out eta);
					StateManager.GetValue(flightPlanNextWptNameState, out name);
					StateManager.GetValue(gpsAltitudeState, out waypointAltitude);
					StateManager.GetValue(gpsLongitudeState, out waypointLongitude);
					StateManager.GetValue(gpsLatitudeState, out waypointLatitude);

					bearing = MathHelper.ToRadians(
							(float)FlightSimUtils.ConvertTrueToMagneticHeading(
								(float)Geodesy.Bearing(latitude, longitude, waypointLatitude, waypointLongitude)
								)
							);
				}
			} else if (nav1CourseState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1DistanceState, out distanceToNext);
				StateManager.GetValue(nav1CourseState, out course);
				StateManager.GetValue(nav1AltitudeState, out waypointAltitude);
				StateManager.GetValue(nav1LongitudeState, out waypointLongitude);
				StateManager.GetValue(nav1LatitudeState, out waypointLatitude);
				StateManager.GetValue(nav1NameState, out name);
				StateManager.GetValue(nav1LocalizerAngleState, out crossTrackDistance);

				course = MathHelper.ToRadians(
					FlightSimUtils.ConvertTrueToMagneticHeading(
						MathHelper.ToDegrees(course)
						)
					);

				bearing = MathHelper.ToRadians(
					(float)FlightSimUtils.ConvertTrueToMagneticHeading(
						(float)Geodesy.Bearing(latitude, longitude, waypointLatitude, waypointLongitude)
						)
					);
			}


			float ox = 0f;
			float oy = 0f;

			// The compass origin sits at y = 700 in ARC and PLAN, so the ring rises from near the
			// bottom. Otherwise it sits at the vertical centre of the full screen.
			if (mapMode == MapMode.ARC ||
				mapMode == MapMode.PLAN)
			{
				ox = mapBounds.Center.X;
				oy = 700;
			}
			else
			{
				ox = mapBounds.Center.X;
				oy = compoundMapBounds.Center.Y;
			}

			int rangeDistance = state.Range;

			// This clip is removed by the final Pop after the heading marker block, which takes
			// the render stack back to its state on entry.
			rc.PushClip(compoundMapBounds);

			///// Render Flight Route

			long rawr;
			StateManager.GetValue(flightplanUpdateTimeState, out rawr);

			int currentWaypoint;
			StateManager.GetValue(flightPlanNextWptIndexState, out currentWaypoint);

			// The route is re-parsed only when the flight plan's update time changes. The arrays
			// then persist across frames and are shared by every instance.
			if (state.LastFPLUpdateTime != rawr)
			{
				string route;
				StateManager.GetValue(flightPlanRouteState, out route);

				string coords;
				StateManager.GetValue(flightPlanCoordinates, out coords);

				state.LastFPLUpdateTime = rawr;

				// The route splits on commas and the coordinates on spaces, with each coordinate
				// then split on a comma into latitude and longitude. For example, route "A,B" with
				// coordinates "1.5,2.5 3,4" gives A at (1.5, 2.5) and B at (3, 4). Parsing is
				// culture-invariant, so a dot is always the decimal mark.
				var tFixes = route.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				var tCoordinates = coords.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

				// When the fix count and coordinate count differ, nothing is replaced and the
				// previously parsed route stays on screen.
				if(tFixes.Length == tCoordinates.Length)
                {
					fplLatitudes = new double[tFixes.Length];
					fplLongitudes = new double[tFixes.Length];
					fplNames = new string[tFixes.Length];
					for (int i = 0; i < tFixes.Length; i++)
					{
						var g = tFixes[i];
						var g2 = tCoordinates[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

						// A missing or unparsable number leaves that latitude or longitude at 0,
						// because TryParse writes 0 on failure.
						if (g2.Length > 0)
							double.TryParse(g2[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fplLatitudes[i]);
						if (g2.Length > 1)
							double.TryParse(g2[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fplLongitudes[i]);
						fplNames[i] = g;
					}
				}
			}

			// Each fix is placed by magnetic bearing and distance from the aircraft. Both
			// positions are converted to radians before they are passed to Geodesy. Fixes are
			// joined in list order by magenta segments.
			if (fplLatitudes != null)
			{
				var tw_lat = MathHelperD.ToRadians(latitude);
				var tw_long = MathHelperD.ToRadians(longitude);

				var fa_x = (double)ox;
				var fa_y = (double)oy;

				int mr = r;

				rc.PushClip(compoundMapBounds);

				for (int i = 0; i < fplLatitudes.Length; i++)
				{
					var lat = MathHelperD.ToRadians(fplLatitudes[i]);
					var lon = MathHelperD.ToRadians(fplLongitudes[i]);

					float fa_brg = FlightSimUtils.ConvertTrueToMagneticHeading(
							(float)Geodesy.Bearing(tw_lat, tw_long, lat, lon)
						);
					float fa_dis = FlightSimUtils.ConvertMetersToNauticalMiles(
							(float)Geodesy.Distance(Ellipsoid.Default, (tw_lat), (tw_long), lat, lon)
						);

					// Scales distance so the selected range spans the ring radius. With range 10
					// and r = 275, a fix 4 nautical miles away lands 4*275/10 = 110 pixels from
					// the origin.
					float fa_pixels = fa_dis * mr / rangeDistance;

					// Subtracting 90 degrees turns a compass bearing into a screen angle, and
					// subtracting the heading in radians turns the map to heading-up. With heading
					// 0, a bearing of 0 gives -90 degrees (straight up) and a bearing of 90 gives
					// 0 (to the right).
					double diff = MathHelperD.ToRadians((double)(fa_brg - 90f)) - heading;

					float fa_sx = (float)(ox + Math.Cos(diff) * fa_pixels);
					float fa_sy = (float)(oy + Math.Sin(diff) * fa_pixels);

					// The first fix has no predecessor, so its start point is set to itself,
					// giving a zero-length first segment. Every later segment runs from the
					// previous fix to the current one.
					if (i == 0)
					{
						fa_x = fa_sx;
						fa_y = fa_sy;
					}

					rc.BeginPath();
					rc.MoveTo((int)fa_x, (int)fa_y);
					rc.LineTo(fa_sx, fa_sy);
					rc.Stroke(InstrumentUtils.BoeingMagenta, 2);
					rc.ClosePath(false);

					int ww = 5;
					int dir = 10;

					// Outlines an eight-point star around the fix. The body is 5 pixels wide and
					// the points extend another 10 pixels.
					rc.MoveTo(fa_sx - ww, fa_sy - ww);
					rc.LineTo(fa_sx, fa_sy - ww - dir);
					rc.LineTo(fa_sx + ww, fa_sy - ww);
					rc.LineTo(fa_sx + ww + dir, fa_sy);
					rc.LineTo(fa_sx + ww, fa_sy + ww);
					rc.LineTo(fa_sx, fa_sy + ww + dir);
					rc.LineTo(fa_sx - ww, fa_sy + ww);
					rc.LineTo(fa_sx - ww - dir, fa_sy);
					rc.LineTo(fa_sx - ww, fa_sy - ww);

					var benonsColor = Color.White;
					if (currentWaypoint == i)
						benonsColor = Color.White;

					rc.Stroke(benonsColor, 2);
					rc.ClosePath(false);

					rc.DrawString(fplNames[i], fa_sx + 10, fa_sy - 15, font12, benonsColor);

					fa_x = fa_sx;
					fa_y = fa_sy;
				}
				rc.Pop();
			}

			///// Render Traffic

			bool isOnGround;

			// Traffic is drawn only when the aircraft is airborne. On the ground, the TCAS OFF
			// flag further down shows instead.
			if (isOnGroundState != StateHandle.Invalid)
			{
				StateManager.GetValue(isOnGroundState, out isOnGround);

				if (!isOnGround)
				{
					float trafficAltitude = 0f;
					if (altitudeState != StateHandle.Invalid)
						StateManager.GetValue(altitudeState, out trafficAltitude);

					InstrumentUtils.DrawTraffic(rc, r, trafficAltitude, heading, latitude, longitude, (int)ox, (int)oy, rangeDistance, font14);
				}
			}

			///// Heading Indicator

			rc.DrawCircle(ox, oy, r + 135, InstrumentUtils.BoeingLCDBackgroundColor, 275, 0, 360);

			// The background-colored ring drawn just before has radius r+135 and stroke width 275,
			// so it covers from r-2.5 to r+272.5. That masks route lines and traffic beyond the
			// compass ring. The card is then drawn around the origin and rotated by -heading, so
			// the current heading sits at the top.
			rc.PushTranslation(ox, oy);
			rc.PushRotation(-heading);

			rc.BeginPath();
			// Ticks every 5 degrees. Multiples of 10 get a 25-pixel tick and the remaining
			// multiples of 5 get a 10-pixel tick, all ending on the ring.
			for (int i = 0; i < 360; i += 5)
			{
				rc.PushRotation((i * MathHelper.Pi * 2) / 360);
				if (i % 30 == 0 ||
					i % 10 == 0)
				{
					rc.MoveTo(r - 25, 0);
					rc.LineTo(r, 0);
				}
				else if (i % 5 == 0)
				{
					rc.MoveTo(r - 10, 0);
					rc.LineTo(r, 0);
				}
				rc.Pop();
			}

			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			int rotationDiff = 30;
			if (mapMode == MapMode.ARC ||
				mapMode == MapMode.PLAN)
			{
				rotationDiff = 30;
			}

			// Labels every rotationDiff degrees show the heading in tens, such as 0, 3, 6 and so
			// on up to 33. With the step at 30, every label is a multiple of 30 and so uses
			// font22.
			for (int i = 0; i < 360;)
			{
				stringBuilder.Clear();

				int fs = font14;
				if (i % 30 == 0)
					fs = font22;

				stringBuilder.AppendDecimal((i) / 10);
				var c = rc.MeasureString(fs, stringBuilder);

				rc.PushSnapImageToGrid(false);
				rc.PushRotation((i * MathHelper.Pi * 2) / 360);
				// Places the label centre r - 90 + 1.4 × text height pixels from the origin along
				// the rotated axis. The second translation then centres the text on that point.
				rc.PushTranslation(0, -(r - 90 + (c.Y) * 1.4f));
				rc.PushTranslation(-c.X * 0.5f, -c.Y * 0.5f);
				rc.DrawString(stringBuilder, 0, 0, fs, Color.White);
				rc.Pop();
				rc.Pop();
				rc.Pop();
				rc.Pop();

				i += rotationDiff;
			}
			// Removes only the card rotation. The ring circle and heading target marker that
			// follow are still drawn relative to the compass origin.
			rc.Pop();


			///// Heading Indicator Bounding Circle

			rc.DrawCircle(0, 0, r, Color.White, 2, 0, 360);

			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(courseState, out course);
				course = MathHelper.ToRadians(
					FlightSimUtils.ConvertTrueToMagneticHeading(
						MathHelper.ToDegrees(course)
						)
					);
			}

			float apDesiredHeading = 0f;
			if (autopilotHeadingTargetState != StateHandle.Invalid)
				StateManager.GetValue<float>(autopilotHeadingTargetState, out apDesiredHeading);

			// Rotates by target minus heading, so the marker sits on the ring at the autopilot
			// heading relative to the top of the card.
			rc.PushRotation(apDesiredHeading - heading);
			rc.PushTranslation(0, -r);
			InstrumentUtils.RenderBug(rc,
				0,
				0,
				0,
				InstrumentUtils.BoeingMagenta,
				2,
				true,
				2
			);
			rc.Pop();
			rc.Pop();

			rc.Pop();

			///// Restore previous state

			rc.Pop();

			// The readout rounds heading degrees and maps 360 to 0. For example, 359.6 rounds to
			// 360 and is shown as 0.
			long hdgHudold = 0;

			if (headingState != StateHandle.Invalid)
			{
				float value;
				StateManager.GetValue<float>(headingState, out value);
				hdgHudold = (long)Math.Round(MathHelper.ToDegrees(value));
				if (hdgHudold == 360) hdgHudold = 0;
			}

			// The heading box sits 68 pixels above the top of the ring. In ARC mode that is 700 -
			// 600 - 68 = 32.
			rc.DrawRectangle((width - 84) / 2, oy - r - 68, 84, 42, Color.Transparent, Color.White, 3, 0);

			stringBuilder.Clear();
			stringBuilder.AppendDecimal(hdgHudold, 3);
			rc.DrawString(stringBuilder, (width - 84) / 2, oy - r - 68, 84, 42, font18, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);

			stringBuilder.Clear();
			stringBuilder.Append("HDG");
			rc.DrawString(stringBuilder, (width - 84) / 2 - 60, oy - r - 68, 60, 42, font18, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);

			stringBuilder.Clear();
			stringBuilder.Append("M");
			rc.DrawString(stringBuilder, (width - 84) / 2 + 92, oy - r - 68, 60, 42, font18, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.VCenter);

			///// Navigation

			DateTimeOffset d1 = DateTimeOffset.MinValue;

			// The header always uses the GPS values and the flight plan's next waypoint name,
			// whatever nav source is selected, and these reads replace the values loaded earlier.
			StateManager.GetValue(gpsDistanceToNextState, out distanceToNext);
			StateManager.GetValue(gpsBearingState, out bearing);
			StateManager.GetValue(gpsETEToNextState, out eta);
			StateManager.GetValue(flightPlanNextWptNameState, out name);

			if (flightPlanEtaNextState != StateHandle.Invalid)
			{
				long etaLong;
				StateManager.GetValue(flightPlanEtaNextState, out etaLong);
				d1 = DateTimeOffset.FromFileTime(etaLong).ToUniversalTime();
			}

			// The header appears only while the next waypoint has a name. Otherwise the name, ETA
			// and distance lines are all omitted.
			if (!string.IsNullOrEmpty(name))
			{
				rc.DrawString(name, 0, 8, width - 18, 31, font18, InstrumentUtils.BoeingMagenta, TextFormatFlags.VCenter | TextFormatFlags.Right);

				stringBuilder.Clear();
				// The ETA prints as hours and minutes followed by tenths of a minute. For 14:05:30
				// UTC, 30/60*10 = 5, giving 1405.5z. A year of 1600 prints dashes instead.
				if (d1.Year == 1600)
				{
					stringBuilder.Append("------z");
				}
				else
				{
					stringBuilder.AppendDecimal(d1.Hour, 2);
					stringBuilder.AppendDecimal(d1.Minute, 2);
					stringBuilder.Append(".");
					stringBuilder.AppendDecimal((long)((float)d1.Second / 60 * 10), 1);
					stringBuilder.Append("z");
				}
				rc.DrawString(stringBuilder, 650, 42, 118, 31, font18, Color.White, TextFormatFlags.Right | TextFormatFlags.VCenter);

				stringBuilder.Clear();

				stringBuilder.AppendFixedPoint((double)FlightSimUtils.ConvertMetersToNauticalMiles((float)distanceToNext), 1);

				rc.DrawString(stringBuilder, 650, 71, 149, 31, font18, Color.White, TextFormatFlags.Right | TextFormatFlags.VCenter);

				// The NM unit is placed right after the measured width of the distance text, so it
				// follows the number however many digits the number has.
				Vector2 s = rc.MeasureString(font18, stringBuilder);

				rc.DrawString("NM", 650 + s.X, 74, 46, 31, font12, Color.White, TextFormatFlags.Right | TextFormatFlags.VCenter);
			}



			// ARC mode only: a course line from the origin to the ring, and a dashed magenta line
			// toward the autopilot heading target.
			if (state.MapMode == (int)MapMode.ARC)
			{
				///// Course Pointer

				rc.BeginPath();
				rc.AddTriangle(ox, oy - r, ox + 10, oy - r - 15, ox - 10, oy - r - 15);
				rc.Stroke(Color.White, 3);
				rc.ClosePath(false);

				float courseOffset = 0;
				if (courseState != StateHandle.Invalid)
				{
					float cValue;
					StateManager.GetValue<float>(courseState, out cValue);

					// When the course is exactly 0, courseOffset becomes heading minus the same
					// raw heading value, which is 0. The line then points straight up. Otherwise
					// it is the magnetic course relative to the heading.
					if (cValue != 0)
						courseOffset = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(cValue))) - heading;
					else
					{
						StateManager.GetValue<float>(headingState, out courseOffset);
						courseOffset = heading - courseOffset;
					}
				}

				rc.BeginPath();
				rc.PushTranslation(ox, oy);
				rc.PushRotation(courseOffset);
				rc.DrawLine(new Vector2(0f, 0f), new Vector2(0f, -r), Color.White, 3);
				rc.Pop();
				rc.Pop();

				rc.ClosePath(false);

				///// Autopilot Desired Heading
				apDesiredHeading = 0;
				if (autopilotHeadingTargetState != StateHandle.Invalid)
					StateManager.GetValue<float>(autopilotHeadingTargetState, out apDesiredHeading);

				rc.BeginPath();
				rc.PushTranslation(ox, oy);
				float heading1 = MathHelper.ToRadians((float)(MathHelper.ToDegrees(apDesiredHeading) - MathHelper.ToDegrees(heading)));
				rc.PushRotation(heading1);

				int ii = 10;
				int jj = 10;

				rc.BeginPath();

				// Dashes are 10 pixels long with 10-pixel gaps, starting at the origin and
				// stopping before r. With r = 600 that gives 30 dashes, at i = 0, 20, and so on up
				// to 580.
				for (int i = 0; i < r;)
				{
					rc.MoveTo(0, -i);
					rc.LineTo(0, -i - jj);
					i += jj + ii;
				}

				rc.Stroke(InstrumentUtils.BoeingMagenta, 3);
				rc.ClosePath(false);

				rc.Pop();
				rc.Pop();
				rc.ClosePath(false);
			}


			///// Heading indicator
			rc.BeginPath();
			// The aircraft symbol is an outlined triangle with its tip on the compass origin and
			// its base 51 pixels below.
			rc.AddTriangle(ox, oy, ox + 20, oy + 51, ox - 20, oy + 51);
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);



			///// VORS
			if (navTunedState[0] != StateHandle.Invalid)
			{
				int hpo = 0;
				for (int i = 0; i < 2; i++)
				{
					bool tuned;
					StateManager.GetValue(navTunedState[i], out tuned);

					StateManager.GetValue(navDistanceState[i], out distanceToNext);

					StateManager.GetValue(navNameState[i], out name);

					if (i == 0)
					{
						hpo = 11;
					} else
					{
						hpo = 646;
					}

					if (tuned)
					{
						if (i == 0)
						{
							stringBuilder.Clear();
							stringBuilder.Append("VOR L");
						}
						else
						{
							stringBuilder.Clear();
							stringBuilder.Append("VOR R");
						}
						rc.DrawString(stringBuilder, hpo, 660, font18, InstrumentUtils.GarminGreen);
						stringBuilder.Clear();
						stringBuilder.Append(name);
						rc.DrawString(stringBuilder, hpo, 690, font14, InstrumentUtils.GarminGreen);


						rc.DrawString("DME", hpo, 715, font14, InstrumentUtils.GarminGreen);

						stringBuilder.Clear();
						stringBuilder.AppendFixedPoint((double)FlightSimUtils.ConvertMetersToNauticalMiles((float)distanceToNext), 1);
						rc.DrawString(stringBuilder, hpo + 48, 711, font18, InstrumentUtils.GarminGreen);
					}
				}
			}

			///// TCAS OFF

			if (isOnGroundState != StateHandle.Invalid)
			{
				// Shows TCAS OFF in orange while on the ground, the same condition that suppresses
				// traffic drawing above.
				bool _isOnGround;

				StateManager.GetValue(isOnGroundState, out _isOnGround);

				if (_isOnGround)
				{
					stringBuilder.Clear();
					stringBuilder.Append("TCAS\nOFF");
					rc.DrawString(stringBuilder, 11, 786, font18, Color.Orange);
				}
			}
		}

		/// <summary>
		/// Intersects the infinite line through point1 and point2 with a circle. It solves A t² + B
		/// t + C = 0 for points P1 + t(P2-P1) and returns the count, with NaN in each unused
		/// output. For a unit circle at the origin and the line from (-2,0) to (2,0): A = 16, B =
		/// -16, C = 3, det = 64, t = 0.75 and 0.25, giving hits at x = 1 and x = -1. t is not
		/// limited to 0..1, so hits beyond the segment also count.
		/// </summary>
		static int FindLineCircleIntersections(float cx, float cy, float radius, double point1x, double point1y, double point2x, double point2y,
			out double intersection1x, out double intersection1y,
			out double intersection2x, out double intersection2y)
		{
			double dx = point2x - point1x;
			double dy = point2y - point1y;
			double A = dx * dx + dy * dy;
			double B = 2 * (dx * (point1x - cx) + dy * (point1y - cy));
			double C = (point1x - cx) * (point1x - cx) + (point1y - cy) * (point1y - cy) - radius * radius;

			double det = B * B - 4 * A * C;
			// A near 0 means both points coincide and no direction exists. A negative discriminant
			// means the line misses the circle.
			if (A <= 0.0000001 || det < 0)
			{
				// No real solutions.
				intersection1x = double.NaN;
				intersection1y = double.NaN;
				intersection2x = double.NaN;
				intersection2y = double.NaN;
				return 0;
			}
			else if (det == 0)
			{
				// One solution.
				var t = -B / (2 * A);
				intersection1x = point1x + t * dx;
				intersection1y = point1y + t * dy;
				intersection2x = double.NaN;
				intersection2y = double.NaN;
				return 1;
			}
			else
			{
				// Two solutions.
				var t = (float)((-B + Math.Sqrt(det)) / (2 * A));
				intersection1x = point1x + t * dx;
				intersection1y = point1y + t * dy;
				
				t = (float)((-B - Math.Sqrt(det)) / (2 * A));
				intersection2x = point1x + t * dx;
				intersection2y = point1y + t * dy;
				return 2;
			}
		}


		/// <summary>
		/// Flight page. Drawing order sets overlap: the attitude sphere goes first, so the speed
		/// tape, vertical speed, altimeter, glide path box, annunciator panel and lower HSI area
		/// all draw over it.
		/// </summary>
		static void DrawPFDScreen(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			var bounds = new Rectangle(0, 0, width, height);

			Rectangle attitudeIndicatorBounds = new Rectangle(192, 152, 393, 393);
			DrawAttitudeIndicator(ref state, rc, gameTime, ref attitudeIndicatorBounds);

			Rectangle bounds4 = new Rectangle(20, 122, 105, 453);
			RenderAirspeedIndicator(ref state, rc, gameTime, ref bounds4);

			RenderVerticalSpeed(ref state, rc, ref bounds);

			RenderAltimeter(ref state, rc, ref bounds);

			RenderGlidePath(ref state, rc, ref attitudeIndicatorBounds);

			RenderAPSection(ref state, rc, gameTime);

			RenderPFDMap(ref state, rc, gameTime);
		}

		/// <summary>
		/// Lower half of the flight page: the speed and wind text at (16, 620), then the HSI in a
		/// 362-pixel square at (206, 680).
		/// </summary>
		static void RenderPFDMap(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime)
		{
			RenderSpeedAndWindInfo(rc, 16, 620);

			var hsiBounds = new Rectangle(206, 680, 362, 362);
			DrawHSI(ref state, rc, gameTime, ref hsiBounds);
		}



		/// <summary>
		/// Reads the magnetic heading (0 when unavailable) and hands it to RenderHSICompass with a
		/// fixed 362-pixel box at (206, 680).
		/// </summary>
		static void DrawHSI(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, ref Rectangle mainBounds)
		{
			float heading = 0f;
			if (headingState != StateHandle.Invalid)
				StateManager.GetValue<float>(headingState, out heading);

			///// Render Compass

			Rectangle compassBounds = new Rectangle(206, 680, 362, 362);
			RenderHSICompass(ref state, rc, ref compassBounds, heading, stringBuilder);
		}

		/// <summary>
		/// Draws the HSI around the box centre. The card rotates with heading. The autopilot
		/// heading marker and track diamond are placed relative to heading. The course needle and
		/// deviation bar appear only when the selected source has data. Heading-independent marks
		/// and the heading box follow. Radians are expected for heading and stored angles.
		/// </summary>
		static void RenderHSICompass(ref BoeingPFD.State state, RenderingContext rc, ref Rectangle bounds, float heading, StringBuilder stringBuilder)
		{
			float course = 0;
			float crossTrackDistance = 0;
			float localizerAngle = 0f;
			double waypointLongitude = 0;
			double waypointLatitude = 0;
			double altitude = 0;
			string name = string.Empty;
			float brg = 0;
			double distanceToNext = 0;
			double lat = 0, lon = 0;
			float bearingDifference = 0;
			bool hasLocalizer = false;
			bool hasGlideSlope = false;
			bool showCDI = false;

			if (latitudeState != StateHandle.Invalid)
				StateManager.GetValue<double>(latitudeState, out lat);

			if (longitudeState != StateHandle.Invalid)
				StateManager.GetValue<double>(longitudeState, out lon);

			// The radius is half the box width, 181 pixels for the 362-pixel HSI. Every offset
			// below is measured from the box centre.
			int r = bounds.Width / 2;

			rc.PushTranslation(bounds.Center.X, bounds.Center.Y);

			rc.PushRotation(-heading);

			rc.BeginPath();
			// Ticks every 5 degrees: 25 pixels deep at multiples of 10 and 15 pixels deep
			// otherwise.
			for (int i = 0; i < 360; i += 5)
			{
				rc.PushRotation((i * MathHelper.Pi * 2) / 360);
				if (i % 10 == 0)
				{
					rc.MoveTo(r - 25, 0);
					rc.LineTo(r, 0);
				}
				else if (i % 5 == 0)
				{
					rc.MoveTo(r - 15, 0);
					rc.LineTo(r, 0);
				}
				rc.Pop();
			}

			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			// Labels every 30 degrees, with letters at 0, 90, 180 and 270 and tens of degrees
			// elsewhere (3, 6, 12, …, 33). Each label centre sits r - 82 + 1.4 × text height from
			// the centre, which for 20-pixel text is 181 - 82 + 28 = 127.
			for (int i = 0; i < 360; i += 30)
			{
				stringBuilder.Clear();

				if (i == 0)
				{
					stringBuilder.Append("N");
				}
				else if (i == 90)
				{
					stringBuilder.Append("E");

				}
				else if (i == 180)
				{
					stringBuilder.Append("S");

				}
				else if (i == 270)
				{
					stringBuilder.Append("W");

				}
				else
				{
					stringBuilder.AppendDecimal((i) / 10);
				}

				var c = rc.MeasureString(font18, stringBuilder);

				rc.PushSnapImageToGrid(false);
				rc.PushRotation((i * MathHelper.Pi * 2) / 360);
				rc.PushTranslation(0, -(r - 82 + (c.Y) * 1.4f));
				rc.PushTranslation(-c.X * 0.5f, -c.Y * 0.5f);
				rc.DrawString(stringBuilder, 0, 0, font18, Color.White);
				rc.Pop();
				rc.Pop();
				rc.Pop();
				rc.Pop();
			}
			rc.Pop();


			///// calculations

			float h = r / 1.77f;

			///// Autopilot Desired Heading/Track
			float apDesiredHeading = 0f;
			if (autopilotHeadingTargetState != StateHandle.Invalid)
				StateManager.GetValue<float>(autopilotHeadingTargetState, out apDesiredHeading);

			// The heading marker is rotated by target minus heading onto the ring, matching the
			// rotated card.
			rc.PushRotation((float)apDesiredHeading - heading);
			rc.PushTranslation(0, -r);
			InstrumentUtils.RenderBug(rc,
				0,
				0,
				0,
				InstrumentUtils.BoeingMagenta,
				2,
				true,
				2
			);
			rc.Pop();
			rc.Pop();


			///// Track
			float track = 0;
			// Track is the magnetic course. When the raw course is exactly 0, it falls back to the
			// raw heading value, which puts the diamond at the top.
			if (courseState != StateHandle.Invalid || headingState != StateHandle.Invalid)
			{
				float rawTrack;
				StateManager.GetValue<float>(courseState, out rawTrack);
				track = MathHelper.ToRadians(
					FlightSimUtils.ConvertTrueToMagneticHeading(
						MathHelper.ToDegrees(rawTrack)
						)
					);
				if (rawTrack == 0f)
				{
					StateManager.GetValue<float>(headingState, out track);
				}
			}

			int w = 7;
			int vy = 10;
			// The green diamond is 14 pixels wide and sits 10 pixels inside the ring at the track
			// angle relative to heading.
			rc.PushRotation((float)track - heading);
			rc.PushTranslation(0, -r + vy);
			rc.BeginPath();
			rc.MoveTo(-w, 0);
			rc.LineTo(0, -vy);
			rc.LineTo(w, 0);
			rc.LineTo(0, vy);
			rc.LineTo(-w, 0);
			rc.Stroke(InstrumentUtils.GarminGreen, 2);
			rc.ClosePath(false);
			rc.Pop();
			rc.Pop();

			///// Aircraft symbol
			int symbolOffset = 10;
			// The fixed aircraft symbol is two 50-pixel vertical bars 10 pixels either side of
			// centre, each with a short foot and a 10-pixel arm outward.
			rc.BeginPath();
			rc.MoveTo(-symbolOffset, -25);
			rc.LineTo(-symbolOffset, 25);
			rc.LineTo(-symbolOffset - 5, 25);
			rc.MoveTo(-symbolOffset, 0);
			rc.LineTo(-symbolOffset - 10, 0);
			rc.MoveTo(symbolOffset, -25);
			rc.LineTo(symbolOffset, 25);
			rc.LineTo(symbolOffset + 5, 25);
			rc.MoveTo(symbolOffset, 0);
			rc.LineTo(symbolOffset + 10, 0);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			///// Navigation source
			Color cdiColor = Color.Magenta;
			// Deviation bar color: magenta for GPS, light green for every other source. NAV2 is
			// additionally drawn as an outline further down.
			if (state.NavSource != NavSource.GPS)
				cdiColor = Color.LightGreen;

			// With GPS, the needle appears only while the GPS reports a next waypoint name. The
			// GPS bearing is converted to magnetic radians.
			if (state.NavSource == NavSource.GPS)
			{
				if (gpsDesiredTrackState != StateHandle.Invalid)
				{
					StateManager.GetValue(gpsDistanceToNextState, out distanceToNext);
					StateManager.GetValue(gpsDesiredTrackState, out course);
					StateManager.GetValue(gpsCrossTrackDistanceState, out crossTrackDistance);
					StateManager.GetValue(gpsBearingState, out brg);
					StateManager.GetValue(gpsNameState, out name);
					StateManager.GetValue(gpsAltitudeState, out altitude);
					StateManager.GetValue(gpsLongitudeState, out waypointLongitude);
					StateManager.GetValue(gpsLatitudeState, out waypointLatitude);

					brg = MathHelper.ToRadians((float)FlightSimUtils.ConvertTrueToMagneticHeading((float)MathHelperD.ToDegrees((double)brg)));

					if (!string.IsNullOrEmpty(name))
						showCDI = true;
				}
			}
			else if (navCourseState[state.NavIndex] != StateHandle.Invalid)
			{
				// Every read indexes the six-slot arrays with NavIndex from Update, so NavIndex
				// must lie in 0..5 here. The source's tuned flag decides whether the needle is
				// shown.
				StateManager.GetValue(navDistanceState[state.NavIndex], out distanceToNext);
				StateManager.GetValue(navAltitudeState[state.NavIndex], out altitude);
				StateManager.GetValue(navLongitudeState[state.NavIndex], out waypointLongitude);
				StateManager.GetValue(navLatitudeState[state.NavIndex], out waypointLatitude);
				StateManager.GetValue(navNameState[state.NavIndex], out name);
				StateManager.GetValue(navLocalizerAngleState[state.NavIndex], out localizerAngle);
				StateManager.GetValue(bearingDifferenceState[state.NavIndex], out bearingDifference);
				StateManager.GetValue(navTunedState[state.NavIndex], out showCDI);
				StateManager.GetValue(navCourseState[state.NavIndex], out course);
				course = MathHelper.ToRadians(MathHelper.ToDegrees(course));
				StateManager.GetValue(navHasLocalizerState[state.NavIndex], out hasLocalizer);
				StateManager.GetValue(navHasGlideSlopeState[state.NavIndex], out hasGlideSlope);
				StateManager.GetValue(navBearingToState[state.NavIndex], out brg);

				brg = MathHelper.ToRadians((float)FlightSimUtils.ConvertTrueToMagneticHeading((float)MathHelperD.ToDegrees((double)brg), state.MagneticDeviation));
			}

			///// Course deviation indicator
			if (showCDI)
			{
				// The needle assembly rotates to the course relative to heading, so dots, arrow
				// and deviation bar all lie along the selected course.
				rc.PushRotation((float)course - heading);

				int dotSize = 15;
				rc.BeginPath();
				// Four deviation dots, 15 pixels square, near ±50 and ±100 pixels across the
				// course line. A deviation of 100 pixels reaches the outer dot.
				rc.AddRectangle(-50 - dotSize, -dotSize / 2, dotSize, dotSize);
				rc.AddRectangle(-100 - dotSize, -dotSize / 2, dotSize, dotSize);
				rc.AddRectangle(100 - dotSize, -dotSize / 2, dotSize, dotSize);
				rc.AddRectangle(50 - dotSize, -dotSize / 2, dotSize, dotSize);
				rc.Stroke(Color.White, 2);

				int barWidth = 6;
				rc.BeginPath();
				// h = r/1.77, about 102.3 for r = 181. The arrow shaft runs from -141 to about
				// -57. The tail spans about 63 to 131. The moving bar below covers -h+50 ≈ -52 to
				// +58, which fills the gap between them.
				rc.AddRectangle(-barWidth, -r + 40, barWidth * 2, r - h + 5f);
				rc.AddRectangle(-barWidth * 3, -r + 100, barWidth * 6, barWidth * 2);
				rc.AddTriangle(-barWidth, -r + 40, 0, -r + 30, barWidth, -r + 40);
				var tailBounds = new Rectangle(-barWidth, (int)(r - h - 15f), barWidth * 2, (int)(r - h - 10f));
				rc.AddRectangle(tailBounds.X, tailBounds.Y, tailBounds.Width, tailBounds.Height);
				rc.AddTriangle(tailBounds.X, tailBounds.Bottom, tailBounds.Right, tailBounds.Bottom, tailBounds.Center.X, tailBounds.Bottom + 10);
				rc.Stroke(Color.White, 3);
				rc.Fill(Color.Black);

				float fullScale = 560f;
				float deviation = 0f;
				if (state.NavSource == NavSource.GPS)
				{
					fullScale = 560f;
					// GPS deviation is cross-track metres over 560, times 100 px, clamped to
					// ±100. A 280 m cross-track gives -50 px.
					deviation = Math.Max(-100f, Math.Min(100f, (-crossTrackDistance / fullScale) * 100f));
				}
				else
				{
					// Nav sources use 2.5 degrees of localizer deflection for full scale. For
					// example, 1.25 degrees moves the bar 50 pixels, and 3 degrees computes 120
					// and is clamped to 100.
					fullScale = 2.5f;
					deviation = Math.Max(-100f, Math.Min(100f, (MathHelper.ToDegrees(localizerAngle) / fullScale) * 100f));
				}

				rc.PushTranslation(deviation, 0);
				rc.BeginPath();
				rc.AddRectangle(-barWidth, -h + 50f, barWidth * 2, h * 2f - 94f);
				if (state.NavSource == NavSource.NAV2)
					rc.Stroke(cdiColor, 2);
				else
					rc.Fill(cdiColor);
				rc.Pop();
				rc.Pop();
			}

			///// 45 degree marks
			rc.BeginPath();
			// Marks every 45 degrees except 180, six in all, 10 to 20 pixels outside the ring. The
			// card rotation has already been popped, so they stay fixed while the card turns.
			for (int i = 45; i < 360; i += 45)
			{
				if (i != 180)
				{
					rc.PushRotation((i * MathHelper.Pi * 2) / 360);
					rc.MoveTo(0, -r - 10f);
					rc.LineTo(0, -r - 20f);
					rc.Pop();
				}
			}
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			// Pops the translation to the box centre, so the heading box and pointer below use
			// absolute coordinates.
			rc.Pop();

			long hdgHudold = 0;

			if (headingState != StateHandle.Invalid)
			{
				float value;
				StateManager.GetValue<float>(headingState, out value);
				hdgHudold = (long)Math.Round(MathHelper.ToDegrees(value));
				if (hdgHudold == 360) hdgHudold = 0;
			}

			// The box is 84 × 42 pixels, centred over the HSI and 68 pixels above the ring. For
			// the 362-pixel box that is x = 206 + 139 = 345, y = 861 - 181 - 68 = 612.
			rc.DrawRectangle((bounds.X + (bounds.Width - 84) / 2), bounds.Center.Y - r - 68, 84, 42, Color.Transparent, Color.White, 2, 0);

			stringBuilder.Clear();
			stringBuilder.AppendDecimal(hdgHudold, 3);
			rc.DrawString(stringBuilder, bounds.X + (bounds.Width - 84) / 2, bounds.Center.Y - r - 68, 84, 42, font18, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);

			stringBuilder.Clear();
			stringBuilder.Append("HDG");
			rc.DrawString(stringBuilder, bounds.X + (bounds.Width - 84) / 2 - 60, bounds.Center.Y - r - 68, 60, 42, font18, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);

			stringBuilder.Clear();
			stringBuilder.Append("M");
			rc.DrawString(stringBuilder, bounds.X + (bounds.Width - 84) / 2 + 88, bounds.Center.Y - r - 68, 60, 42, font18, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.VCenter);

			///// Heading indicator
			rc.BeginPath();
			rc.AddTriangle(bounds.Center.X - 12, bounds.Y - 20, bounds.Center.X + 12, bounds.Y - 20, bounds.Center.X, bounds.Y - 3);
			rc.Fill(Color.Black);
			rc.Stroke(Color.LightGray, 1);
			rc.ClosePath(false);
		}

		/// <summary>
		/// Draws groundspeed, true airspeed and wind for the flight page at (x, y). The logic
		/// matches the map-page block but with smaller fonts, the wind text 30 pixels lower and the
		/// arrow 120 pixels to the right.
		/// </summary>
		static void RenderSpeedAndWindInfo(RenderingContext rc, int x, int y)
		{
			///// GS & HDG
			float tas = 0f;
			float gs = 0f;
			if (groundspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(trueAirspeedState, out tas);
				tas = (float)FlightSimUtils.ConvertMetersPerSecToKnots(tas);

				StateManager.GetValue<float>(groundspeedState, out gs);
				gs = (float)FlightSimUtils.ConvertMetersPerSecToKnots(gs);
			}

			if (tas > 100)
			{
				float heading = 0f;
				if (headingState != StateHandle.Invalid)
					StateManager.GetValue<float>(headingState, out heading);

				float windDir = 0f;
				if (windDirectionState != StateHandle.Invalid)
					StateManager.GetValue<float>(windDirectionState, out windDir);

				float windSpeed = 0f;
				if (windDirectionState != StateHandle.Invalid)
					StateManager.GetValue<float>(windVelocityState, out windSpeed);

				float windDirMag = FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(windDir));

				heading = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(heading)));
				windDir = MathHelper.ToRadians(windDirMag);
				windSpeed = (float)FlightSimUtils.ConvertMetersPerSecToKnots(windSpeed);

				Rectangle bounds2 = new Rectangle(x, y + 30, 105, 65);
				stringBuilder.Clear();
				stringBuilder.AppendDecimal((int)windDirMag, 3);
				stringBuilder.Append("° / ");
				if (tas > 100)
				{
					stringBuilder.AppendDecimal((int)windSpeed, 0);
				}
				else
				{
					stringBuilder.Append("-");
				}
				rc.DrawString(stringBuilder, bounds2.X, bounds2.Y, font14, Color.White);

				///// Wind

				rc.PushTranslation(bounds2.X + 120, bounds2.Y + 15);
				rc.PushRotation(-(heading - windDir));
				rc.BeginPath();
				rc.MoveTo(0, -15);
				rc.LineTo(0, 15);
				rc.Stroke(Color.White, 2);
				rc.ClosePath(false);
				rc.BeginPath();
				rc.MoveTo(-6, 12);
				rc.LineTo(0, 15);
				rc.LineTo(6, 12);
				rc.Stroke(Color.White, 2);
				rc.ClosePath(false);
				rc.Pop();
				rc.Pop();
			}


			float ias = 0f;
			if (airspeedState != StateHandle.Invalid)
				StateManager.GetValue<float>(airspeedState, out ias);
			Rectangle bounds = new Rectangle(x, y, 120, 31);
			stringBuilder.Clear();
			stringBuilder.Append("GS");
			rc.DrawString(stringBuilder, bounds.X, bounds.Y - 1, 30, 30, font12, Color.LightGray, TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter);

			stringBuilder.Clear();

			stringBuilder.AppendDecimal((long)gs, 0);

			rc.DrawString(stringBuilder, bounds.X + 4, bounds.Y, 55, 30, font14, Color.LightGray, TextFormatFlags.VCenter);
			

			// As on the map page, the raw unconverted ias is compared with 15.4333 to decide
			// whether TAS is shown.
			if (ias > 15.4333)
			{
				stringBuilder.Clear();
				stringBuilder.Append("TAS");
				rc.DrawString(stringBuilder, bounds.X + 70, bounds.Y - 1, 41, 30, font12, Color.LightGray, TextFormatFlags.Bottom);

				stringBuilder.Clear();
				stringBuilder.AppendDecimal((long)tas, 0);
				rc.DrawString(stringBuilder, bounds.X + 80, bounds.Y, 61, 30, font14, Color.LightGray, TextFormatFlags.VCenter);
			}
		}

		/// <summary>
		/// Draws the three-column mode panel at the top of the flight page, each column 131 pixels
		/// wide, starting at x = 187. The columns are speed, altitude, and lateral/vertical modes.
		/// A mode name appears only when its handle exists and reads true.
		/// </summary>
		static void RenderAPSection(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime)
		{
			var bounds = new Rectangle(187, -1, 131, 83);
			var bounds1 = new Rectangle(318, -1, 131, 83);
			var bounds2 = new Rectangle(449, -1, 131, 83);

			var backgroundColor = new Color(32, 32, 40);

			rc.PushOpacity(1);
			rc.BeginPath();
			// One filled and outlined panel spans from 187 to 580. Two thicker dividers at the
			// first two columns' right edges separate the three columns.
			rc.AddRectangle(bounds.X, bounds.Y, bounds2.Right - bounds.X, bounds.Height);
			rc.Fill(backgroundColor);
			rc.Stroke(Color.White, 1f);
			rc.ClosePath(false);
			rc.Pop();

			rc.BeginPath();
			rc.MoveTo(bounds.Right, bounds.Y);
			rc.LineTo(bounds.Right, bounds.Bottom);

			rc.MoveTo(bounds1.Right, bounds.Y);
			rc.LineTo(bounds1.Right, bounds1.Bottom);
			rc.Stroke(Color.White, 3f);
			rc.ClosePath(false);

			bool hdgOn = false;
			if (autopilotHeadingOnState != StateHandle.Invalid)
				StateManager.GetValue(autopilotHeadingOnState, out hdgOn);

			bool altOn = false;
			if (autopilotAltitudeOnState != StateHandle.Invalid)
				StateManager.GetValue(autopilotAltitudeOnState, out altOn);

			bool spdOn = false;
			if (autopilotSpeedOnState != StateHandle.Invalid)
				StateManager.GetValue(autopilotSpeedOnState, out spdOn);

			bool navOn = false;
			if (autopilotNavOnState != StateHandle.Invalid)
				StateManager.GetValue(autopilotNavOnState, out navOn);

			bool vnvOn = false;
			if (autopilotVNavOnState != StateHandle.Invalid)
				StateManager.GetValue(autopilotVNavOnState, out vnvOn);

			bool apprOn = false;
			if (autopilotApprOnState != StateHandle.Invalid)
				StateManager.GetValue(autopilotApprOnState, out apprOn);


			bool apOn = false;
			if (autopilotOnState != StateHandle.Invalid)
				StateManager.GetValue(autopilotOnState, out apOn);

			// The lateral slot shows NAV ahead of HDG. When both are on, only NAV is drawn.
			if (navOn)
				rc.DrawString("NAV", bounds2.X, bounds2.Y, bounds2.Width, bounds2.Height, font18, Color.LimeGreen, TextFormatFlags.Center);
			else if (hdgOn)
				rc.DrawString("HDG", bounds2.X, bounds2.Y, bounds2.Width, bounds2.Height, font18, Color.LimeGreen, TextFormatFlags.Center);

			// The vertical modes go in the lower half of the third column, with VNAV ahead of
			// APPR.
			if (vnvOn)
				rc.DrawString("VNAV", bounds2.X, bounds2.Y + bounds2.Height / 2, bounds2.Width, bounds2.Height, font18, Color.LimeGreen, TextFormatFlags.Center);
			else if (apprOn)
				rc.DrawString("APPR", bounds2.X, bounds2.Y + bounds2.Height / 2, bounds2.Width, bounds2.Height, font18, Color.LimeGreen, TextFormatFlags.Center);

			if (altOn)
				rc.DrawString("ALT", bounds1.X, bounds1.Y, bounds1.Width, bounds1.Height, font18, Color.LimeGreen, TextFormatFlags.Center);

			if (spdOn)
				rc.DrawString("SPD", bounds.X, bounds.Y, bounds.Width, bounds.Height, font18, Color.LimeGreen, TextFormatFlags.Center);
		}

		/// <summary>
		/// Clamps value into min..max, then offsets startAngle by a share of angleSpan. With min 0,
		/// max 120, span 220 and start 130, a value of 60 gives 130 + 0.5*220 = 240.
		/// </summary>
		static float ToControlAngle(float min, float max, float angleSpan, float startAngle, float value)
		{
			value = Math.Max(min, Math.Min(max, value));
			return startAngle + (((min + (value) / (max - min)) * angleSpan));
		}

		/// <summary>
		/// Draws the glideslope scale beside the attitude sphere when nav/1 reports a non-empty
		/// name. It has a ±0.8-degree range with dots at ±0.35 and ±0.7, and a magenta pointer at
		/// the negated vertical deflection.
		/// </summary>
		static void RenderGlidePath(ref BoeingPFD.State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
			float min = -2.5f;
			float max = 2.5f;
			float glideslopeAngle = 0;
			float glideslopeOffset = 0;

			// Both deflections are read in radians and converted to degrees, the unit of the scale
			// limits set further down.
			if (nav1LocalizerAngleState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(nav1LocalizerAngleState, out glideslopeOffset);
				StateManager.GetValue<float>(nav1GlideslopeAngleState, out glideslopeAngle);

				glideslopeOffset = MathHelper.ToDegrees(glideslopeOffset);
				glideslopeAngle = MathHelper.ToDegrees(glideslopeAngle);
			}


			string freq = string.Empty;

			if(nav1NameState != StateHandle.Invalid)
			{
				StateManager.GetValue<string>(nav1NameState, out freq);
			}

			bool tuned = false;
			if (!string.IsNullOrEmpty(freq))
				tuned = true;
			if (tuned)
			{
				// The box is 35 × 285 pixels at (584, 198). It gets a half-opacity black fill, a
				// white outline and a yellow centre reference line.
				Rectangle gsBounds = new Rectangle(584, 198, 35, 285);

				rc.PushOpacity(0.5f);
				rc.DrawRectangle(gsBounds
					, Color.Black, Color.Transparent, 1f, 0f);
				rc.Pop();

				rc.DrawRectangle(gsBounds
					, Color.Transparent, Color.White, 1f, 0f);

				rc.BeginPath();
				rc.MoveTo(gsBounds.X, gsBounds.Center.Y);
				rc.LineTo(gsBounds.Right, gsBounds.Center.Y);
				rc.Stroke(Color.Yellow, 3);
				rc.ClosePath(false);

				min = -0.8f;
				max = 0.8f;
				var r = 6;
				float ag = InstrumentUtils.ToControl(min, max, ref gsBounds, 0.7);
				rc.DrawCircle(gsBounds.Center.X, ag,
					r,
					Color.LightGray, 1.5f, 0, 360);

				ag = InstrumentUtils.ToControl(min, max, ref gsBounds, 0.35);
				rc.DrawCircle(gsBounds.Center.X, ag, r,
					Color.LightGray, 1.5f, 0, 360);

				ag = InstrumentUtils.ToControl(min, max, ref gsBounds, -0.35);
				rc.DrawCircle(gsBounds.Center.X, ag,
					r,
					Color.LightGray, 1.5f, 0, 360);

				ag = InstrumentUtils.ToControl(min, max, ref gsBounds, -0.7);
				rc.DrawCircle(gsBounds.Center.X, ag,
					r,
					Color.LightGray, 1.5f, 0, 360);

				// The pointer position is clamped to the scale. For example, a deflection of 1.0
				// degree is negated to -1.0, clamped to -0.8 and pinned at that end.
				ag = InstrumentUtils.ToControl(min, max, ref gsBounds, Math.Min(max, Math.Max(min, -glideslopeAngle)));
				int size = 7;
				int pointer = 10;
				// The pointer is built from two half-diamonds. Each is dropped once the deflection
				// passes its limit, so a pinned pointer shows only one half.
				if (glideslopeAngle < max)
				{
					rc.BeginPath();
					rc.MoveTo(gsBounds.Center.X - size, ag);
					rc.LineTo(gsBounds.Center.X, ag - pointer);
					rc.LineTo(gsBounds.Center.X + size, ag);
					rc.Stroke(InstrumentUtils.BoeingMagenta, 2);
					rc.ClosePath(false);
				}
				if (glideslopeAngle > min)
				{
					rc.BeginPath();
					rc.MoveTo(gsBounds.Center.X - size, ag);
					rc.LineTo(gsBounds.Center.X, ag + pointer);
					rc.LineTo(gsBounds.Center.X + size, ag);
					rc.Stroke(InstrumentUtils.BoeingMagenta, 2);
					rc.ClosePath(false);
				}
			}
		}

		/// <summary>
		/// Draws the attitude sphere. Without ADIRU it shows only a red ATT flag. Otherwise it
		/// draws sky and ground split at a horizon that rotates by -roll about centre ct and shifts
		/// with pitch. Pitch lines and labels fall within 25 degrees of the current pitch. A fixed
		/// roll scale, a rotating roll pointer and the fixed aircraft symbol complete it.
		/// </summary>
		static void DrawAttitudeIndicator(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
		{
			if (!state.ADIRU)
			{
				rc.DrawString("ATT", ref bounds, font22, Color.Red, VerticalAlignment.Center, HorizontalAlignment.Center);
				return;
			}

			float roll = 0;
			if (bankState != StateHandle.Invalid)
				StateManager.GetValue<float>(bankState, out roll);
			float pitch = 0;
			if (pitchState != StateHandle.Invalid)
				StateManager.GetValue<float>(pitchState, out pitch);

			float hOffs = 0;
			// Outer clip that keeps the oversized sky and ground fills inside the top 768 × 575
			// area. It is removed by the Pop after the pitch scale.
			rc.PushClip(new Rectangle(0, 0, 768, 575));

			float pitchDeg = MathHelper.ToDegrees(pitch);
			// Pixels per degree of pitch, with ±24 degrees spanning half the box. For the
			// 393-pixel box, m = 196.5/24 = 8.1875, so 10 degrees is about 81.9 pixels.
			float m = (bounds.Height / 2f) / 24f;

			Vector2 ct = new Vector2(bounds.Center.X, bounds.Center.Y - 6);

			// The three nested transforms make roll pivot about ct, not about the shifted horizon.
			// A point p becomes R(p - (0,hOffs)) + ct. With hOffs = -pitch*m and zero roll, a
			// pitch of 5 degrees puts the horizon about 40.9 pixels below ct.
			hOffs += -pitchDeg * m;
			rc.PushTranslation(ct.X, ct.Y - hOffs);
			rc.PushTranslation(0, hOffs);
			rc.PushRotation(-roll);
			rc.PushTranslation(0, -hOffs);

			// Sky and ground are each 1500 × 1500 pixels on either side of the horizon line (y =
			// 0). That is large enough to cover the clip area at any roll.
			rc.FillRectangle(-750, -1500, 1500, 1500, new Color(53, 102, 141), 0);
			rc.FillRectangle(-750, 0, 1500, 1500, InstrumentUtils.BoeingGreen, 0);

			rc.DrawLine(new Vector2(-1024f, 0), new Vector2(1024f, 0), Color.White, 2);

			float v = (bounds.Height / 2f) / 30 * 2.5f;

			float dd = 120;

			// Pitch lines are clipped to the middle band of the box, from 10% down to 92% of its
			// height. For the 393-pixel box that is y = 191 to 513.
			var clipBounds = new Rectangle(bounds.Left, bounds.Top + (int)(bounds.Height * 0.1),
				bounds.Width, (int)(bounds.Height * 0.82));
			rc.PushClip(clipBounds);

			///// Pitch markers
			rc.BeginPath();
			// Lines every 2.5 degrees from -90 to 90, skipping 0 because the horizon line replaces
			// it.
			for (float r = -90; r <= 90; r += 2.5f)
			{
				if (r == 0) continue;

				// Lines more than 25 degrees from the current pitch are skipped, which bounds the
				// number drawn each frame.
				if (Math.Abs(r - pitchDeg) > 25)
				{
					hOffs += v;
					continue;
				}

				int w = 18;

				// Line width depends on the step: 160 pixels at multiples of 10, 80 at multiples
				// of 5 and 28 at the remaining 2.5-degree steps.
				if (r % 10 == 0)
				{
					w = 160;
				}
				else if (r % 5 == 0)
				{
					w = 80;
				}
				else if (r % 2.5 == 0)
				{
					w = 28;
				}

				// A line sits r*m above the horizon in the rotated frame. For r = 10 that is dd =
				// -81.875.
				dd = -(r * m);
				rc.MoveTo(0 - w / 2, dd);
				rc.LineTo(0 + w / 2, dd);

				hOffs += v;
			}

			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);


			hOffs = 0;
			// Second pass for labels only, again limited to 25 degrees from the current pitch.
			// Only multiples of 10 are labelled, on both sides, using the unsigned degree value.
			for (float r = -90; r <= 90; r += 2.5f)
			{
				if (r == 0) continue;
				int w = 18;
				if (Math.Abs(r - pitchDeg) > 25)
				{
					hOffs += v;
					continue;
				}
				bool drawText = false;
				if (r % 10 == 0)
				{
					w = 120;
					drawText = true;
				}
				else if (r % 5 == 0)
				{
					w = 70;
				}
				else if (r % 2.5 == 0)
				{
					w = 20;
				}

				dd = -(r * m);
				if (drawText)
				{
					stringBuilder.Clear();
					stringBuilder.AppendDecimal((int)Math.Abs(r));
					// With w = 120, the left label box spans from -128 to -82 and the right label
					// starts at +82, so the labels flank the line symmetrically.
					rc.DrawString(stringBuilder, -128, (int)dd - 10, 120 - w / 2 - 14, 20, font14, Color.White, TextFormatFlags.Right | TextFormatFlags.VCenter);
					rc.DrawString(stringBuilder, w / 2 + 22, dd - 10, 120, 20, font14, Color.White, TextFormatFlags.Left | TextFormatFlags.VCenter);
				}

				hOffs += v;
			}

			// Pops the inner clip, the four horizon transforms and then the outer clip, leaving
			// the stack as it was on entry before the fixed overlays.
			rc.Pop();

			rc.Pop();
			rc.Pop();
			rc.Pop();
			rc.Pop();

			rc.Pop();

			///// Small Pointer

			int sh = 12;
			// Roll scale radius. The fixed index triangle points down at the top of the scale,
			// which is centred 4 pixels below ct.
			int ph = 180;

			rc.PushTranslation(ct.X, ct.Y + 4);
			rc.PushTranslation(0, 0);
			rc.BeginPath();
			rc.AddTriangle(0, -ph, -sh * 0.825f, -ph - sh, sh * 0.825f, -ph - sh);
			rc.Fill(Color.White);

			float angle = (float)MathHelperD.ToRadians(240);
			float angle1 = (float)MathHelperD.ToRadians(300);

			float originX = 0;
			float originY = 0;

			rc.BeginPath();
			// Each tick runs outward from radius 180. Ticks at ±30 are 24 pixels, at ±60 are 18
			// pixels and the rest are 10 pixels. Adding 270 measures from straight up, so -60
			// gives 210 degrees, upper left.
			for (int i = 0; i < degrees.Length; i++)
			{
				var rotation = degrees[i] + 270;
				var deg = Math.Abs(degrees[i]);
				int ww = 10;
				if (deg == 30)
					ww = 24;
				if (deg == 60)
					ww = 18;

				var rotation1 = MathHelper.ToRadians(rotation);
				var x = Math.Cos(rotation1);
				var y = Math.Sin(rotation1);

				float x1 = (float)(originX + x * ph);
				float y1 = (float)(originY + y * ph);

				float x2 = (float)(originX + x * (ph + ww));
				float y2 = (float)(originY + y * (ph + ww));

				rc.MoveTo(x1, y1);
				rc.LineTo(x2, y2);
			}
			rc.Stroke(Color.White, 2);
			rc.Pop();
			rc.Pop();

			// The roll pointer is a 19-pixel triangle with a 30-pixel base bar. It rotates by
			// -roll about a point 38 pixels below ct, so it tracks the horizon's bank.
			sh = 19;
			rc.PushTranslation(ct.X, ct.Y + 38);
			rc.PushRotation(-roll);
			rc.PushTranslation(0, 0);
			rc.BeginPath();
			rc.AddTriangle(-14, -ph, 0, -ph - sh, 14, -ph);
			rc.AddRectangle(-15, -ph, 30, 5);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);
			rc.Pop();
			rc.Pop();
			rc.Pop();



			float cx = ct.X;
			float cy = ct.Y;

			// The fixed aircraft symbol is a 12-pixel centre square plus two L-shaped wings.
			rc.DrawRectangle(cx - 6, cy - 6, 12, 12, Color.Black, Color.White, 3, 0);

			rc.BeginPath();
			rc.AddRectangle(cx - 6 - 148, cy - 5, 80, 8);
			rc.AddRectangle(cx - 6 - 76, cy - 5, 8, 28);
			rc.Stroke(Color.White, 4);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			rc.BeginPath();
			rc.AddRectangle(cx + 6 + 67, cy - 5, 80, 8);
			rc.AddRectangle(cx + 6 + 67, cy - 5, 8, 28);
			rc.Stroke(Color.White, 4);
			rc.Fill(Color.Black);
			rc.ClosePath(false);
		}



		/// <summary>
		/// Draws the speed tape: tape ticks and labels in knots, a red Vmo band, the autopilot
		/// target marker and readout, the Mach readout, a speed trend line and a rolling-digit
		/// readout. The tape is floored at 30 knots, so lower speeds show 30.
		/// </summary>
		static void RenderAirspeedIndicator(ref BoeingPFD.State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
		{
			Color clr = Color.LightGray;
			if (!state.ADIRU)
			{
				clr = Color.Red;
			}

			float airspeed = 0;
			float oat = 0;
			SpeedHoldMode spdMode = SpeedHoldMode.IAS;

			if (airspeedState != StateHandle.Invalid)
				StateManager.GetValue<float>(airspeedState, out airspeed);


			// Mach is rounded to two decimals, so 0.786 becomes 0.79 both in the readout and in
			// the .10 display threshold.
			float msPersec = 0f;
			if (machSpeedState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(machSpeedState, out msPersec);
				msPersec = (float)(Math.Round(msPersec * 100) / 100d);
				StateManager.GetValue<float>(trueAirspeedState, out oat);
				oat = (float)FlightSimUtils.ConvertMetersPerSecToKnots(oat);
			}


			///**** Load AP Target
			float apTarget = 0f;
			float apMach = 0f;

			// In IAS mode the target is converted from metres per second to knots. In Mach mode,
			// apMach keeps the Mach value for the top box, and apTarget becomes an airspeed for
			// the tape marker.
			if (autopilotSpeedTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotSpeedTargetState, out apTarget);

				int xValue;
				StateManager.GetValue(autopilotSpeedModeState, out xValue);

				spdMode = (SpeedHoldMode)xValue;

				if (spdMode == SpeedHoldMode.IAS)
				{
					apTarget = (float)FlightSimUtils.ConvertMetersPerSecToKnots(apTarget);
				}
				else
				{
					apMach = apTarget;

					float speedSound = 0;
					if (speedOfSoundState != StateHandle.Invalid)
						StateManager.GetValue(speedOfSoundState, out speedSound);

					float seaLevelAirDensity = 0;
					if (seaLevelAirDensityState != StateHandle.Invalid)
						StateManager.GetValue(seaLevelAirDensityState, out seaLevelAirDensity);

					float airDensity = 0;
					if (airDensityState != StateHandle.Invalid)
						StateManager.GetValue(airDensityState, out airDensity);

					// Computes Mach × speed of sound ÷ √(sea-level density ÷ density). For Mach
					// 0.8, 300 m/s and a density ratio of 4, that is 240/2 = 120 m/s before the
					// knot conversion. Zero densities yield NaN, which is mapped to 0 on the next
					// line.
					float tapTarget = Math.Max(0, apTarget * speedSound / (float)Math.Sqrt(seaLevelAirDensity / airDensity));

					tapTarget = float.IsNaN(tapTarget) ? 0 : tapTarget;

					apTarget = (float)FlightSimUtils.ConvertMetersPerSecToKnots(tapTarget);
				}
			}
			///*** End Load AP Target

			rc.PushOpacity(0.5f);
			rc.DrawRectangle(bounds, Color.Black, Color.Transparent, 1f, 0f);
			rc.Pop();

			rc.DrawRectangle(bounds, Color.Transparent, Color.White, 1f, 0f);


			// 40-pixel boxes above and below the tape: the top one holds the autopilot target and
			// the bottom one the Mach number.
			float btn = 40;
			Rectangle bounds1 = new Rectangle(bounds.X, bounds.Y - (int)btn, bounds.Width, (int)btn);
			rc.PushOpacity(0.65f);
			rc.DrawRectangle(bounds1, Color.Black, Color.Transparent, 1f, 0f);
			rc.Pop();

			rc.DrawRectangle(bounds1, Color.Transparent, Color.White, 1f, 0f);

			if (apTarget > 0)
			{
				stringBuilder.Clear();
				if (spdMode == SpeedHoldMode.IAS)
					stringBuilder.AppendDecimal((int)apTarget);
				else
					stringBuilder.AppendFixedPoint(apMach, 2);
				rc.DrawString(stringBuilder, bounds1.X, bounds1.Y, bounds1.Width, bounds1.Height, font14, Color.Magenta, TextFormatFlags.VCenter | TextFormatFlags.Center);
			}


			Rectangle bounds2 = new Rectangle(bounds.X, (int)bounds.Bottom, bounds.Width, (int)btn);


			rc.PushOpacity(0.65f);
			rc.DrawRectangle(bounds2, Color.Black, Color.Transparent, 1f, 0f);
			rc.Pop();

			rc.DrawRectangle(bounds2, Color.Transparent, Color.White, 1f, 0f);

			// Mach shows only above 0.1, as a dot and two digits. For example, 0.78 prints as .78.
			if (msPersec > 0.1d)
			{
				stringBuilder.Clear();
				stringBuilder.Append('.');
				stringBuilder.AppendDecimal((long)(msPersec * 100f), 2);
				rc.DrawString(stringBuilder, bounds2.X, bounds2.Y, bounds2.Width, bounds2.Height, font14, InstrumentUtils.GarminGreen, TextFormatFlags.VCenter | TextFormatFlags.Center);
			}

			int ww = 130;
			int hh = 30;

			// The window spans from 71 knots below the floored speed to 65 knots above it. For 250
			// knots that gives 179 to 315, and ticks start from floor(179/10)*10 = 170.
			float airspeed2 = Math.Max(hh, (float)FlightSimUtils.ConvertMetersPerSecToKnots(airspeed));

			float min = airspeed2 - (ww * 0.5f) - 6;
			float max = airspeed2 + (ww * 0.5f);

			int speed = 10;

			double v = Math.Floor(min / speed);
			v *= speed;


			///// Velocities
			if (mmoState != StateHandle.Invalid)
			{
				float mmo = 0f;
				float vmo = 0f;
				float vs = 0f;
				float vs0 = 0f;
				float vno = 0f;
				float bestgl = 0f;
				float vfe = 0;
				float vx = 0;
				float vy = 0;

				StateManager.GetValue(mmoState, out mmo);

				StateManager.GetValue(vmoState, out vmo);
				StateManager.GetValue(vsState, out vs);
				StateManager.GetValue(vs0State, out vs0);
				StateManager.GetValue(vnoState, out vno);
				StateManager.GetValue(bestglideState, out bestgl);
				StateManager.GetValue(vfeState, out vfe);
				StateManager.GetValue(vxState, out vx);
				StateManager.GetValue(vyState, out vy);

				{
					///// Max Operation Speed

					var c = new Color(66, 182, 73);

					var c1 = Color.Yellow;
					// The red band runs along the right edge from Vmo up to 1000 knots on the same
					// scale as the tape. It is drawn before the clip, so it stays outside the tape
					// box.
					var y1 = InstrumentUtils.ToControl(min, max, ref bounds, vmo);
					var y = InstrumentUtils.ToControl(min, max, ref bounds, 1000);
					rc.BeginPath();
					rc.AddRectangle(bounds.Right, y, 10, y1 - y);
					rc.Fill(Color.Red);
				}
			}
			///*** End velocities

			rc.PushClip(bounds);

			rc.BeginPath();
			// Ticks every 10 knots inside the window. Values under 30 are skipped to match the
			// tape floor. For 250 knots the ticks run from 180 to 310.
			for(double vv = Math.Max(0, v); vv <= max; vv += speed)
			{
				if (vv < hh)
				{
					continue;
				}
				int w = 10;
				if (vv >= min && vv <= max)
				{
					float y = InstrumentUtils.ToControl(min, max, ref bounds, vv);
					rc.MoveTo(bounds.Right - w, y);
					rc.LineTo(bounds.Right, y);
				}
			}
			rc.Stroke(Color.LightGray, 1);
			rc.ClosePath(false);

			for (double vv = Math.Max(0, v); vv <= max; vv += speed)
			{
				if (vv < hh)
				{
					continue;
				}
				int w = 10;
				bool ww2 = false;
				// Labels every 20 knots. For 250 knots that gives 180, 200, and so on up to 300,
				// right-aligned 10 pixels in from the tick edge.
				if (vv % 20 == 0)
				{
					ww2 = true;
				}
				if (vv >= min && vv <= max)
				{
					float y = InstrumentUtils.ToControl(min, max, ref bounds, vv);
					if (ww2)
					{
						stringBuilder.Clear();
						stringBuilder.AppendDecimal((int)vv, 2);
						var bounds3 = new Rectangle(bounds.X, (int)y - 10, (int)(bounds.Width - w), 20);
						rc.DrawString(stringBuilder, ref bounds3, font18, Color.LightGray, VerticalAlignment.Center, HorizontalAlignment.Right);
					}
				}
			}


			rc.Pop();

			int y3 = font16;

			float g = InstrumentUtils.ToControl(min, max, ref bounds, apTarget);

			// The target marker points into the tape at the target speed and is hidden while the
			// target is 0.
			if (apTarget != 0)
			{
				rc.BeginPath();
				rc.AddTriangle(bounds.Right - 5, g,
					bounds.Right + 23, g - 15,
					bounds.Right + 23, g + 13
					);
				rc.Stroke(Color.LightBlue, 3);
				rc.ClosePath(false);
			}

			// The trend line starts at y = bounds.Y + 217, level with the readout box centre. It
			// ends at speed + rate*10, floored at 0. An arrowhead is added once the projected
			// change exceeds 1 knot. Without the rate handle, the rate defaults to 10, which
			// projects 100 knots ahead.
			int dy = bounds.Y + 217;
			if (FlightSimUtils.ConvertMetersPerSecToKnots(airspeed) >= hh)
			{
				///// Draw airspeed change
				float ac = 10;
				if (airspeedChangeRateState != StateHandle.Invalid)
					StateManager.GetValue<float>(airspeedChangeRateState, out ac);

				float ac2 = airspeed2 + ac * 10f;
				ac2 = Math.Max(0.0f, ac2);
				float acy = InstrumentUtils.ToControl(min, max, ref bounds, ac2);

				rc.BeginPath();
				rc.MoveTo(bounds.Right - 12, dy);
				rc.LineTo(bounds.Right - 12, acy);
				if (Math.Abs(ac * 10) > 1)
				{
					if (ac > 0)
						rc.AddTriangle(bounds.Right - 15, acy + 6, bounds.Right - 12, acy, bounds.Right - 9, acy + 6);
					else
						rc.AddTriangle(bounds.Right - 15, acy - 6, bounds.Right - 12, acy, bounds.Right - 9, acy - 6);
				}
				rc.Stroke(InstrumentUtils.GarminGreen, 2);
				rc.ClosePath(false);
			}




			int size = 6;

			// The readout box is 74 × 76 pixels at the left of the tape, centred on y = bounds.Y +
			// 218, with a pointer on its right side. Each of the three reels draws clipped to it.
			Rectangle rr = new Rectangle(bounds.X - 4, bounds.Y + 180, 74, 76);
			rc.BeginPath();
			rc.AddRectangle(rr.X, rr.Y, rr.Width, rr.Height);
			rc.AddTriangle(rr.Right + 12, rr.Center.Y, rr.Right, rr.Center.Y + 7, rr.Right, rr.Center.Y - 7);
			rc.Stroke(Color.White, 3);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			///// Reel

			var fs = rc.MeasureString(font22, "0");
			int xm = 6;

			rc.PushClip(rr);
			// The ones reel scrolls continuously with the fractional knot, and its row spacing is
			// one glyph height (scale 1).
			var u = (float)Math.Floor(airspeed2 / 1f);
			var l = (float)airspeed2 / 1f - u;
			Rectangle bounds2_1 = new Rectangle(rr.Right - (int)(1f * fs.X) - xm, (int)(rr.Center.Y - fs.Y * 0.5f), (int)fs.X + size, (int)fs.Y);
			RenderReelNumber(rc, u, l, fs, bounds2_1, false, font22, 1);
			rc.Pop();

			rc.PushClip(rr);
			// The tens reel moves only in the last knot of each ten. At 259.5, the value/10 is
			// 25.95, so l = 1 - 0.05/0.1 = 0.5 and the reel is halfway from 5 to 6.
			u = (float)Math.Floor(airspeed2 / 10f);
			l = (float)airspeed2 / 10f - u;
			if (l >= 0.9)
			{
				l = 1f - (1f - l) / 0.1f;
			}
			else
				l = 0;
			var start = false;
			if (airspeed2 < 10)
				start = true;



			Rectangle bounds2_2 = new Rectangle(rr.Right - (int)(2f * fs.X) - xm, (int)(rr.Center.Y - fs.Y * 0.5f), (int)fs.X + size, (int)fs.Y);
			RenderReelNumber(rc, u, l, fs, bounds2_2, start, font22, 2);
			rc.Pop();

			rc.PushClip(rr);
			// The hundreds reel moves only in the last knot of each hundred. At 299.5, l = 1 -
			// 0.005/0.01 = 0.5. Below 100 knots, start hides its current digit, so no leading zero
			// is drawn.
			u = (float)Math.Floor(airspeed2 / 100f);
			l = (float)airspeed2 / 100f - u;
			if (l >= 0.99)
			{
				l = 1f - (1f - l) / 0.01f;
			}
			else
				l = 0;

			if (airspeed2 < 100)
				start = true;



			Rectangle bounds2_3 = new Rectangle(rr.Right - (int)(3f * fs.X) - xm, (int)(rr.Center.Y - fs.Y * 0.5f), (int)fs.X + size, (int)fs.Y);
			RenderReelNumber(rc, u, l, fs, bounds2_3, start, font22, 2);
			rc.Pop();
		}

		/// <summary>
		/// Draws the vertical speed arc at the lower right. It has a 175-pixel arc from 135 to 225
		/// degrees, ticks at the table rates, a needle from 67% to 95% of the radius, and a digital
		/// readout with a direction arrow once the rate exceeds 500 feet per minute.
		/// </summary>
		static void RenderVerticalSpeed(ref BoeingPFD.State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
			Rectangle bounds = new Rectangle(628, 680, 362, 337);

			float verticalSpeed = -578f;
			if (verticalSpeedState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(verticalSpeedState, out verticalSpeed);
				verticalSpeed = FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(verticalSpeed);
			}

			float altitudeAGL = 0;
			if (altitudeAGLState != StateHandle.Invalid)
				StateManager.GetValue<float>(altitudeAGLState, out altitudeAGL);

			// Rates in feet per minute paired by index with arc offsets in degrees. Each offset is
			// added to 180, so -6000 sits at 135 degrees (lower left) and +6000 at 225 degrees
			// (upper left on a y-down screen).
			float[] vth = new float[] { -6000, -4000, -2000, -1500, -1000, -500, 0, 500, 1000, 1500, 2000, 4000, 6000 };
			float[] vsp = new float[] { -45, -40, -35, -27.5f, -20, -10f, 0, 10f, 20, 27.5f, 35f, 40, 45 };
			Vector2 cp = new Vector2(bounds.X + 220, bounds.Center.Y);
			int cr2 = 175;
			rc.DrawCircle(cp.X, cp.Y, cr2, Color.White, 2, 135, 225);

			for (int i = 0; i < vth.Length; i++)
			{
				float vvv = MathHelper.ToRadians(180 + vsp[i]);
				var x = Math.Cos(vvv);
				var y = Math.Sin(vvv);

				var ox = (float)(cp.X + x * cr2);
				var oy = (float)(cp.Y + y * cr2);

				float xv2 = Math.Abs(vth[i]);
				var xx = (long)Math.Abs(xv2 / 1000f);

				int iw = 10;
				// 0, ±1000, ±2000 and ±6000 get 25-pixel ticks and a label in thousands without
				// sign. The other six rates get 10-pixel ticks.
				if (xv2 == 6000f || xv2 == 2000f || xv2 == 1000f || xv2 == 0)
				{
					iw = 25;
				}

				float ex = (float)(cp.X + x * (cr2 + iw));
				float ey = (float)(cp.Y + y * (cr2 + iw));

				var tx = (float)(cp.X + x * (cr2 + 45));
				var ty = (float)(cp.Y + y * (cr2 + 45));

				rc.BeginPath();
				rc.MoveTo(ox, oy);
				rc.LineTo(ex, ey);
				rc.Stroke(Color.White, 2);
				rc.ClosePath(false);

				if (xv2 == 6000f || xv2 == 2000f || xv2 == 1000f || xv2 == 0)
				{
					stringBuilder.Clear();
					stringBuilder.AppendDecimal(xx);
					rc.DrawString(stringBuilder, tx, ty, font12, Color.White);
				}
			}

			// InstrumentUtils.GetValue takes the current rate and the two tables and returns the
			// needle's arc offset in degrees.
			float angle = InstrumentUtils.GetValue(vth, vsp, verticalSpeed);
			var angle2 = MathHelper.ToRadians(180 + angle);
			float x2 = (float)(cp.X + Math.Cos(angle2) * cr2 * 0.67f);
			float y2 = (float)(cp.Y + Math.Sin(angle2) * cr2 * 0.67f);

			float x3 = (float)(cp.X + Math.Cos(angle2) * cr2 * 0.95f);
			float y3 = (float)(cp.Y + Math.Sin(angle2) * cr2 * 0.95f);

			rc.BeginPath();
			rc.MoveTo(x2, y2);
			rc.LineTo(x3, y3);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			rc.PushTranslation(x3, y3);
			// The arrowhead's tip sits at the needle's outer end and is rotated by the offset
			// alone, so its base opens toward the arc centre.
			rc.PushRotation((float)MathHelperD.ToRadians(angle));
			rc.BeginPath();
			rc.MoveTo(0, 0);
			rc.LineTo(10, 5);
			rc.LineTo(10, -5);
			rc.LineTo(0, 0);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);
			rc.Pop();

			rc.Pop();

			// The readout is rounded to 50 feet and printed unsigned. For example, -1234 gives
			// Math.Round(-24.68) = -25, so -1250, shown as 1250. A rotation of 0 points the arrow
			// down for descents, and 180 points it up for climbs.
			if (Math.Abs(verticalSpeed) > 500)
			{
				stringBuilder.Clear();
				stringBuilder.AppendDecimal((int)Math.Abs((int)Math.Round(verticalSpeed / 50f) * 50), 0);
				var vBounds = new Rectangle(bounds.Left + 71, bounds.Center.Y - 25, 50, 50);
				rc.DrawString(stringBuilder, vBounds.X, vBounds.Y, vBounds.Width, vBounds.Height, font12, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);
				rc.PushTranslation(vBounds.Right + 0, vBounds.Y + vBounds.Height / 2 - 2);
				rc.PushRotation((float)MathHelperD.ToRadians(verticalSpeed < 0 ? 0 : 180));
				rc.BeginPath();
				rc.AddRectangle(-2, -6, 4, 12);
				rc.AddTriangle(-5, 6f, 5, 6f, 0, 12);
				rc.Fill(Color.White);
				rc.ClosePath(false);
				rc.Pop();
				rc.Pop();
			}
		}

		/// <summary>
		/// Parsed flight-plan fixes as parallel arrays of equal length. They are static, so all
		/// instances share them. Create resets them to null, and RenderCompass rebuilds them.
		/// </summary>
		static double[] fplLatitudes;
		static double[] fplLongitudes;
		static string[] fplNames;

		/// <summary>
		/// Draws the altitude tape with 100-foot ticks, labels every 200, boxed thousands, the
		/// autopilot altitude marker and readout, the STD label, and a rolling readout built from a
		/// twenties reel plus single-digit reels for hundreds, thousands and ten-thousands.
		/// </summary>
		static void RenderAltimeter(ref BoeingPFD.State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
			Color clr = Color.LightGray;
			if (!state.ADIRU)
			{
				clr = Color.Red;
			}


			float altitude = altmeterVal;

			altmeterVal++;

			if (altitudeState != StateHandle.Invalid)
				StateManager.GetValue<float>(altitudeState, out altitude);

			Rectangle bounds = new Rectangle(645, 122, 104, 453);
			rc.PushOpacity(0.5f);
			rc.DrawRectangle(bounds, Color.Black, Color.Transparent, 1f, 0f);
			rc.Pop();


			int btn = 40;
			Rectangle bounds1 = new Rectangle(bounds.X, bounds.Y - btn, bounds.Width, btn);
			rc.PushOpacity(0.65f);
			rc.DrawRectangle(bounds1, Color.Black, Color.Transparent, 1f, 0f);
			rc.Pop();

			rc.DrawRectangle(bounds1, Color.Transparent, Color.White, 1f, 0f);


			Rectangle bounds2 = new Rectangle(bounds.X, bounds.Bottom, bounds.Width, btn);


			rc.PushOpacity(0.65f);
			rc.DrawRectangle(bounds2, Color.Black, Color.Transparent, 1f, 0f);
			rc.Pop();

			rc.DrawRectangle(bounds2, Color.Transparent, Color.White, 1f, 0f);
			int ww = 1000;

			///// Altimeter

			rc.PushClip(bounds);

			float altitude2 = altitude;

			// The window spans 500 below to 460 above the current altitude. For 3250 that gives
			// 2750 to 3710, with ticks from 2800 to 3700.
			float min = altitude2 - (ww * 0.5f);
			float max = altitude2 + (ww * 0.46f);

			int speed = 100;

			double v = Math.Floor(min / speed);
			v *= speed;

			rc.BeginPath();
			// Starting from max(0, v) means no tick below 0 is drawn.
			for (double vv = Math.Max(0, v); vv <= max; vv += speed)
			{
				int w = 10;
				if (vv >= min && vv <= max)
				{
					float y = InstrumentUtils.ToControl(min, max, ref bounds, vv);
					rc.MoveTo(bounds.Left + w, y);
					rc.LineTo(bounds.Left, y);
				}
			}
			rc.Stroke(Color.LightGray, 1);
			rc.ClosePath(false);

			for (double vv = Math.Max(0, v); vv <= max; vv += speed)
			{
				int w = 10;
				bool ww2 = false;
				// Labels are drawn every 200. For 3250 they read 2800, 3000, 3200, 3400 and 3600.
				if (vv % 200 == 0)
				{
					ww2 = true;
				}
				if (vv >= min && vv <= max)
				{
					float y = InstrumentUtils.ToControl(min, max, ref bounds, vv);
					if (ww2)
					{
						stringBuilder.Clear();
						stringBuilder.AppendDecimal((int)vv);
						var bounds3 = new Rectangle((int)(bounds.X + w), (int)y - 10, (int)(bounds.Width - 14), 20);
						
						rc.DrawString(stringBuilder, ref bounds3, font16, Color.LightGray, VerticalAlignment.Center, HorizontalAlignment.Left);

						// Multiples of 1000 get lines above and below the label, framing it. For
						// 3250 only 3000 is framed.
						if((int)vv % 1000 == 0)
						{
							rc.BeginPath();
							rc.AddLine((bounds.X + 14), bounds3.Top - 5, bounds.Right, bounds3.Top - 5);
							rc.AddLine((bounds.X + 14), bounds3.Bottom + 4, bounds.Right, bounds3.Bottom + 4);
							rc.Stroke(Color.LightGray, 1);
							rc.ClosePath(false);
						}
					}
				}
			}

			rc.Pop();

			// The clip is shifted left by half the tape width, to x = 593 to 697. The autopilot
			// altitude marker at x = 655 is cut off only above and below the window.
			var boundss = bounds;
			boundss.Offset(-bounds.Width / 2, 0);
			rc.PushClip(boundss);

			///// Altitude Pointer

			float apTarget = 0f;
			if (autopilotAltitudeTargetState != StateHandle.Invalid)
				StateManager.GetValue<float>(autopilotAltitudeTargetState, out apTarget);

			// The target is converted from metres to feet before being placed on the tape's scale.
			apTarget = FlightSimUtils.ConvertMetersToFeet(apTarget);
			float cy = InstrumentUtils.ToControl(min, max, ref bounds, apTarget);
			int cx = bounds.X + 10;
			int hh = (int)(cy);
			float a = MathHelper.ToRadians(270);
			float r = 3.25f;
			InstrumentUtils.RenderBug(rc,
				cx,
				hh,
				a,
				InstrumentUtils.BoeingMagenta,
				r,
				true,
				2
			);
			rc.Pop();

			// The readout box is 87 × 70 pixels, 30 pixels into the tape and 180 pixels down, with
			// a pointer on its left. All five reels draw clipped to it.
			Rectangle bounds2_0 = new Rectangle(bounds.X + 30, bounds.Y + 180, 87, 70);
			rc.BeginPath();
			rc.AddRectangle(bounds2_0.X, bounds2_0.Y, bounds2_0.Width, bounds2_0.Height);
			rc.AddTriangle(bounds2_0.X - 12, bounds2_0.Center.Y, bounds2_0.X, bounds2_0.Center.Y - 7, bounds2_0.X, bounds2_0.Center.Y + 7);
			rc.Stroke(Color.White, 3);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			int font = font16;
			var sz = rc.MeasureString(font, "0");
			var fs = sz;
			bool start = false;


			rc.PushClip(bounds2_0);
			// The last two digits roll in steps of 20. At 3250, q = floor(162.5) = 162, so the
			// unit is 3240 and the reel sits half a row along.
			var q = (float)Math.Floor(altitude2 / 20f);
			var z = (float)altitude2 / 20f - q;

			Rectangle bounds2_5 = new Rectangle(bounds2_0.Right - (int)fs.X * 2, (int)(bounds2_0.Center.Y - fs.Y * 0.5f), 32, (int)fs.Y);
			RenderReelAltitudeNumber(rc, q * 20, z, fs, bounds2_5, false);

			// The hundreds reel rolls only in the last 20 feet of each hundred. At 3290, z = 0.9
			// becomes 1 - 0.1/0.2 = 0.5.
			q = (float)Math.Floor(altitude2 / 100f);
			z = (float)altitude2 / 100f - q;
			if (z >= 0.8)
			{
				z = 1f - (1f - z) / 0.2f;
			}
			else
				z = 0;
			start = false;
			if (altitude2 < 100)
				start = true;



			Rectangle bounds2_6 = new Rectangle(bounds2_0.Right - (int)(3f * fs.X) - 4, (int)(bounds2_0.Center.Y - fs.Y * 0.5f), 16, (int)fs.Y);
			RenderReelNumber(rc, q, z, fs, bounds2_6, start, font22, 2);

			// The thousands reel rolls in the last 20 feet of each thousand (z ≥ 0.98). The
			// ten-thousands reel does the same over the last 20 feet of each ten thousand (z ≥
			// 0.998). All higher reels therefore turn together as the twenties reel wraps.
			q = (float)Math.Floor(altitude2 / 1000f);
			z = (float)altitude2 / 1000f - q;
			if (z >= 0.98)
			{
				z = 1f - (1f - z) / 0.02f;
			}
			else
				z = 0;
			start = false;



			Rectangle bounds2_7 = new Rectangle(bounds2_0.Right - (int)(4f * fs.X) - 6, (int)(bounds2_0.Center.Y - fs.Y * 0.5f), 16, (int)fs.Y);
			RenderReelNumber(rc, q, z, fs, bounds2_7, start, font22, 2);

			q = (float)Math.Floor(altitude2 / 10000f);
			z = (float)altitude2 / 10000f - q;
			if (z >= 0.998)
			{
				z = 1f - (1f - z) / 0.002f;
			}
			else
				z = 0;

			if (altitude2 < 10000)
				start = true;



			Rectangle bounds2_8 = new Rectangle(bounds2_0.Right - (int)(5f * fs.X) - 8, (int)(bounds2_0.Center.Y - fs.Y * 0.5f), 16, (int)fs.Y);
			RenderReelNumber(rc, q, z, fs, bounds2_8, start, font22, 2);

			// Below 10000, the ten-thousands reel hides its current digit. A green hatch of nine
			// lines rotated 60 degrees is drawn in that slot instead.
			if(start)
            {
				bounds2_8 = new Rectangle(bounds2_0.Right - (int)(5f * fs.X) - 10, (int)(bounds2_0.Center.Y - fs.Y * 0.5f), 14, (int)fs.Y);
				rc.PushClip(bounds2_8);
				rc.PushTranslation(bounds2_8.Center.X, bounds2_8.Center.Y);
				rc.PushRotation(MathHelper.ToRadians(60f));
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
				
			rc.Pop();

			// The top box shows the autopilot target altitude, converted from metres to feet and
			// rounded to a whole number.
			float apAltitudeSize = 0f;
			if(autopilotAltitudeTargetState != StateHandle.Invalid)
				StateManager.GetValue<float>(autopilotAltitudeTargetState, out apAltitudeSize);
			apAltitudeSize = FlightSimUtils.ConvertMetersToFeet(apAltitudeSize);

			stringBuilder.Clear();
			stringBuilder.AppendDecimal((int)Math.Round(apAltitudeSize));
			rc.DrawString(stringBuilder, bounds1.X, bounds1.Y, bounds1.Width, bounds1.Height, font16, InstrumentUtils.BoeingMagenta, TextFormatFlags.VCenter | TextFormatFlags.HorizontalCenter);

			stringBuilder.Clear();
			stringBuilder.Append("STD");
			rc.DrawString(stringBuilder, bounds2.X, bounds2.Y, bounds2.Width, bounds2.Height, font16, InstrumentUtils.GarminGreen, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);
		}

		/// <summary>
		/// Draws one clipped digit wheel. Row i shows (unit+i) mod 10 and is offset i rows upward,
		/// so higher digits sit above and row 0 is centred. floating is the fraction 0..1 by which
		/// the wheel has turned toward the next digit, and it moves every row down. reelStart draws
		/// only rows 1 and 2, so the current digit is hidden.
		/// </summary>
		static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font, int scale = 2)
		{
			int start = -3;
			// size.Y becomes the row pitch. Scale 2 leaves a glyph-height gap between digits, and
			// scale 1 packs them tightly.
			size.Y *= scale;
			if (reelStart)
				start = 1;
			for (int i = start; i < 3; i++)
			{
				// The wrap keeps the index in 0..9 for the digits table. For unit 25 and i = -1, g
				// = 24 % 10 = 4. For unit 0 and i = -1, g = -1, which is corrected to 9.
				double g = unit + i;
				g %= 10;
				if (g < 0)
					g = 10 + g;
				rc.DrawString(digits[(int)g],
					numberBounds.X, (numberBounds.Center.Y - size.Y * 0.5f) - i * size.Y + size.Y * floating,
					numberBounds.Width, size.Y, font, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);
			}
		}

		/// <summary>
		/// Draws the twenties reel: six rows of two-digit labels around unit, each one row apart
		/// and shifted down by floating rows. unit must be a multiple of 20 (the caller passes
		/// q*20), so every value modulo 100 is a key in twentyDigits.
		/// </summary>
		static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
		{
			if(twentyDigits == null)
            {
				twentyDigits = new Dictionary<int, StringBuilder>();
				twentyDigits.Add(00, new StringBuilder("00"));
				twentyDigits.Add(20, new StringBuilder("20"));
				twentyDigits.Add(40, new StringBuilder("40"));
				twentyDigits.Add(60, new StringBuilder("60"));
				twentyDigits.Add(80, new StringBuilder("80"));
			}


			int start = 0;
			if (reelStart)
				start = 0;
			// Starts 60 below the rounded unit, so the centred row (yy = 0) is the unit itself.
			// For unit 3240, rows 3180 to 3280 show 80, 00, 20, 40, 60, 80.
			start = (int)Math.Round((double)unit / 20, MidpointRounding.AwayFromZero) * 20 - 60;
			float yy = -3;
			for (int i = start; i < start + 120; i+= 20)
			{
				int g = i;
				g %= 100;

				Rectangle numberBounds2 = new Rectangle(numberBounds.X - 2, (int)((numberBounds.Center.Y - size.Y * 0.5f) - yy * size.Y + size.Y * floating),
					numberBounds.Width, (int)size.Y);
				// C# % keeps the sign, so near zero altitude the negative entries are skipped. For
				// unit 20, start is -40, and the -40 and -20 rows are left blank.
				if (g >= 0)
					rc.DrawString(twentyDigits[g],
						numberBounds2.X, numberBounds2.Y,
						numberBounds2.Width, numberBounds2.Height, font18, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VCenter);
				yy += 1;
			}
		}

		/// <summary>
		/// Draws an arc compass centred at (338, 873) with radius 224, clipped to a 125-pixel band
		/// at its top. It shows ±35 degrees of heading with 1.5 degrees of dial per degree of
		/// heading, plus an autopilot heading marker, a magenta target readout, a MAG label and a
		/// course line.
		/// </summary>
		static void RenderPFDCompass(ref BoeingPFD.State state, RenderingContext rc)
		{
			int r = 224;
			float course = 0;
			float crossTrackDistance = 0;
			float localizerAngle = 0;
			double waypointLongitude = 0;
			double waypointLatitude = 0;
			double altitude = 0;
			string name = string.Empty;
			double distance = 0;
			float eta = 0;
			float heading = (float)MathHelperD.ToRadians(0);
			double lat = 0, lon = 0;

			if (latitudeState != StateHandle.Invalid)
				StateManager.GetValue<double>(latitudeState, out lat);

			if (longitudeState != StateHandle.Invalid)
				StateManager.GetValue<double>(longitudeState, out lon);

			if (headingState != StateHandle.Invalid)
				StateManager.GetValue<float>(headingState, out heading);

			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(courseState, out course);
				course = MathHelper.ToRadians(
					FlightSimUtils.ConvertTrueToMagneticHeading(
						MathHelper.ToDegrees(course)
						)
					);
			}


			if (state.NavSource == NavSource.GPS)
			{
				if (gpsDesiredTrackState != StateHandle.Invalid)
				{
					StateManager.GetValue(gpsDistanceToNextState, out distance);
					StateManager.GetValue(gpsDesiredTrackState, out course);
					StateManager.GetValue(gpsCrossTrackDistanceState, out crossTrackDistance);
					StateManager.GetValue(gpsETEToNextState, out eta);
					StateManager.GetValue(flightPlanNextWptNameState, out name);
					StateManager.GetValue(gpsAltitudeState, out altitude);
					StateManager.GetValue(gpsLongitudeState, out waypointLongitude);
					StateManager.GetValue(gpsLatitudeState, out waypointLatitude);

					var brgg = MathHelper.ToRadians(
							(float)FlightSimUtils.ConvertTrueToMagneticHeading(
								(float)Geodesy.Bearing(lat, lon, waypointLatitude, waypointLongitude)
								)
							);
				}
			}
			else if (nav1CourseState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1DistanceState, out distance);
				StateManager.GetValue(nav1CourseState, out course);
				StateManager.GetValue(nav1AltitudeState, out altitude);
				StateManager.GetValue(nav1LongitudeState, out waypointLongitude);
				StateManager.GetValue(nav1LatitudeState, out waypointLatitude);
				StateManager.GetValue(nav1NameState, out name);
				StateManager.GetValue(nav1LocalizerAngleState, out localizerAngle);

				course = MathHelper.ToRadians(
					FlightSimUtils.ConvertTrueToMagneticHeading(
						MathHelper.ToDegrees(course)
						)
					);

				var brgg = MathHelper.ToRadians(
					(float)FlightSimUtils.ConvertTrueToMagneticHeading(
						(float)Geodesy.Bearing(lat, lon, waypointLatitude, waypointLongitude)
						)
					);
			}


			int sz = 338;
			int sx = 873;


			// The clip covers the dial width and runs from 25 pixels above the dial top to 100
			// pixels below it, so only the upper arc and the index triangle appear.
			Rectangle geoBounds = new Rectangle(sz - r, sx - r - 25, r * 2, 125);
			rc.PushClip(geoBounds);
			var c = Color.White;
			rc.PushTranslation(sz, sx - r);
			rc.BeginPath();
			rc.AddTriangle(0, 0, -12, -24, 12, -24);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);
			rc.Pop();

			rc.PushTranslation(sz, sx);
			
			// The -90 rotation puts angle 0 at the top, so ticks built with cos and sin of the
			// heading difference start from straight up.
			rc.PushRotation((float)MathHelperD.ToRadians(-90));
			rc.FillCircle(0, 0, r, new Color(69, 69, 85));

			// Heading 100 gives a1 = 65 and a2 = 135. The outer limits round out to floor(64/5)*5
			// = 60 and ceil(136/5)*5 = 140, so ticks cover 60 to 140 in 5-degree steps.
			double hj = MathHelperD.ToDegrees(heading);
			var a1 = hj - 35;
			var a2 = hj + 35;
			var as1 = Math.Floor((a1 - 1) / 5) * 5;
			var as2 = Math.Ceiling((a2 + 1) / 5) * 5;

			rc.BeginPath();
			for (double i = as1; i <= as2; i += 5)
			{
				// The heading difference is scaled by 1.5, so a tick 10 degrees off heading lands
				// 15 degrees around the dial.
				var it = MathHelper.ToRadians((float)((i - hj) * 1.5));

				double w = Math.Cos(it);
				double w2 = Math.Sin(it);

				var ox = (float)(0 + w * r);
				var oy = (float)(0 + w2 * r);

				var tx = (float)(0 + w * (r - 5));
				var ty = (float)(0 + w2 * (r - 5));

				var tx2 = (float)(0 + w * (r - 15));
				var ty2 = (float)(0 + w2 * (r - 15));

				if (i % 30 == 0 || i % 10 == 0)
				{
					rc.MoveTo(ox, oy);
					rc.LineTo(tx2, ty2);
				}
				else if (i % 5 == 0)
				{
					rc.MoveTo(ox, oy);
					rc.LineTo(tx, ty);
				}
			}
			rc.Stroke(c, 2);
			rc.ClosePath(false);



			for (double i = as1; i <= as2; i += 5)
			{
				stringBuilder.Clear();
				int fr = font12;
				if (i % 10 == 0)
				{
					if (i % 30 == 0)
						fr = font16;
					// Labels wrap into 1..360, so -10 shows as 35 and 0 shows as 36. Multiples of
					// 30 use the larger font.
					double un = i;
					if (un < 0)
						un = 360 + un;
					un %= 360;
					if (un == 0)
						un = 360;

					stringBuilder.AppendDecimal((long)un / 10);
					var v = rc.MeasureString(fr, stringBuilder);

					var rd = i - hj;

					var it = MathHelper.ToRadians((float)(rd * 1.5));

					double w = Math.Cos(it);
					double w2 = Math.Sin(it);

					rc.PushSnapImageToGrid(false);
					rc.PushRotation((MathHelper.ToRadians((float)(rd * 1.5f + 90))));
					rc.PushTranslation(0, -(r - v.Y * 1.4f));
					rc.PushTranslation(-v.X * 0.5f, -v.Y * 0.5f);
					rc.DrawString(stringBuilder, 0, 0, fr, Color.White);
					rc.Pop();
					rc.Pop();
					rc.Pop();
					rc.Pop();
				}
			}

			rc.Pop();

			///// Heading Bug
			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(courseState, out course);
				course = MathHelper.ToRadians(
					FlightSimUtils.ConvertTrueToMagneticHeading(
						MathHelper.ToDegrees(course)
						)
					);
			}

			float apDesiredHeading = 0f;
			if (autopilotHeadingTargetState != StateHandle.Invalid)
				StateManager.GetValue<float>(autopilotHeadingTargetState, out apDesiredHeading);

			// The marker angle is the target's offset from heading, scaled by 1.5 like the dial
			// ticks.
			var apDesiredHeading2 =
				MathHelper.ToRadians(
					(float)(MathHelper.ToDegrees(apDesiredHeading) - hj) * 1.5f
				);

			rc.PushRotation((float)(apDesiredHeading2));
			rc.PushTranslation(0, -r);
			InstrumentUtils.RenderBug(rc,
				0,
				0,
				0,
				InstrumentUtils.BoeingMagenta,
				1.5f,
				true,
				2
			);
			rc.Pop();
			rc.Pop();

			///// Heading pointer

			stringBuilder.Clear();
			// The target readout truncates to whole degrees and maps 360 to 0.
			var a23 = (long)MathHelper.ToDegrees(apDesiredHeading);
			if (a23 == 360)
				a23 = 0;
			stringBuilder.AppendDecimal(a23, 3);
			rc.DrawString(stringBuilder, -100, -r + 72, 75, 25, font18, InstrumentUtils.BoeingMagenta, TextFormatFlags.VCenter | TextFormatFlags.Right);
			stringBuilder.Clear();
			stringBuilder.Append("H");
			rc.DrawString(stringBuilder, -100, -r + 72, 88, 25, font14, InstrumentUtils.BoeingMagenta, TextFormatFlags.VCenter | TextFormatFlags.Right);

			///// Heading indicator sufix

			stringBuilder.Clear();
			stringBuilder.Append("MAG");
			rc.DrawString(stringBuilder, 0, -r + 72, 95, 25, font14, InstrumentUtils.GarminGreen, TextFormatFlags.VCenter | TextFormatFlags.Left);

			///// Course

			course = 0;
			if (courseState != StateHandle.Invalid)
			{
				StateManager.GetValue<float>(courseState, out course);
				course = MathHelper.ToRadians(
					FlightSimUtils.ConvertTrueToMagneticHeading(
						MathHelper.ToDegrees(course)
						)
					);
			}

			// The course line runs from the dial rim through the centre, with a crossbar a quarter
			// of the way in. It is rotated by the magnetic course's offset from heading, scaled by
			// 1.5.
			var a = MathHelper.ToRadians((float)(MathHelper.ToDegrees(course) - hj) * 1.5f);

			rc.PushRotation((float)(a));
			rc.PushTranslation(0, -r);
			rc.BeginPath();
			rc.MoveTo(0, 0);
			rc.LineTo(0, r);
			rc.MoveTo(-10, r * 0.25f);
			rc.LineTo(10, r * 0.25f);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);
			rc.Pop();
			rc.Pop();

			rc.Pop();
			// The last two Pops remove the dial translation and then the band clip pushed at the
			// start.
			rc.Pop();
		}

		private static float ConvertToAngle(float headingDeg, float startAngle, float v)
		{
			return 0f;
		}

		/// <summary>
		/// Returns every shared handle to Invalid and recreates the six-slot arrays. Because
		/// bankState becomes Invalid, the next Update re-resolves all of them. Fonts, the states
		/// slots and the flight-plan cache are left as they are.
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
			isOnGroundState = StateHandle.Invalid;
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
			autopilotVNavOnState = StateHandle.Invalid;
			autopilotApprOnState = StateHandle.Invalid;
			gpsNameState = StateHandle.Invalid;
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
			selectedNavSource = StateHandle.Invalid;
			navNameState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navBearingState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navGlideslopeAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navLocalizerAngleState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navCourseState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navLatitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navLongitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navAltitudeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navDistanceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navTunedState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			bearingDifferenceState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navBearingToState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navHasLocalizerState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navHasGlideSlopeState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
			navFrequencyState = new StateHandle[] { StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid, StateHandle.Invalid };
		}
	}
}
