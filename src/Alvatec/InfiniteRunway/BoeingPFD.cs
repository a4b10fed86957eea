/*
 * Draws a two-page flight display, an attitude/speed/altitude page and a moving map page, for
 * instruments addressed by an InstrumentHandle used as an index into a static State array. Create
 * registers the per-instrument keys and resolves the power input handles. Update runs each frame:
 * it copies those keys into the State, decides power from the input voltages, resolves the shared
 * aircraft and simulation handles and the fonts when needed, and advances the boot timer. Render
 * then uses the boot time to pick a blank, initializing or live screen, and uses the page value to
 * pick the flight page or the map. Handles, fonts, the scratch StringBuilder and the parsed flight
 * plan are static and shared by every instance, so Update must run before Render, and Destroy on
 * one instance makes every instance resolve its handles again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Every member is static. An instrument is just its handle value cast to int and used as an
	/// index into states, so each handle value must be below 2048.
	/// </summary>
	public class BoeingPFD
	{
		public enum Status
		{
			Off,
			Booting,
			On
		}

		/// <summary>
		/// RenderCompass casts the stored map_mode integer to this enum. ARC and PLAN share the
		/// large layout anchored at the bottom of the map area; every other value uses the smaller
		/// centred layout. Create registers NAV as the default.
		/// </summary>
		public enum MapMode
		{
			LS,
			VOR,
			NAV,
			ARC,
			PLAN
		}

		/// <summary>
		/// Per-instrument data held in the states array and always reached through a ref local, so
		/// writes made while drawing persist to the next frame. The StateHandle members are the
		/// keys registered in Create, and the plain fields mirror their values after Update reads
		/// them.
		/// </summary>
		public struct State
		{
			/// <summary>
			/// The name of the state.
			/// </summary>
			public string Name;
			public bool IsOn;
			/// <summary>
			/// Seconds since power came on. Update adds the elapsed game time while powered and
			/// sets it back to 0 when power is lost. Render compares it with the 2, 15 and 25
			/// second thresholds.
			/// </summary>
			public double BootTime;
			public bool IsBooted;
			public int Page;

			/// <summary>
			/// These three keys are registered in Create as "&lt;name&gt;/on",
			/// "&lt;name&gt;/isbooted" and "&lt;name&gt;/page". Update reads them every frame and
			/// writes IsOn and IsBooted back.
			/// </summary>
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle PageState;
			/// <summary>
			/// Range in nautical miles, registered with a default of 10. The map divides pixel
			/// distances by it, so it must be nonzero.
			/// </summary>
			public StateHandle MapRangeState { get; internal set; }
			public StateHandle MapModeState { get; internal set; }
			public StateHandle MapRangeArcsState { get; internal set; }

			/// <summary>
			/// Stamp of the last flight plan update parsed by RenderCompass. Create sets it to -1,
			/// so the first map draw parses the plan unless the published stamp is also -1.
			/// </summary>
			public long LastFPLUpdateTime;

			/// <summary>
			/// RenderCompass and RenderPFDCompass read GPS handles when this equals NavSource.GPS.
			/// Any other value selects the nav 1 receiver data.
			/// </summary>
			public NavSource NavSource;

			// GPS related.
			public int Range;
			/// <summary>
			/// Holds the map_mode key value as an int and is cast to MapMode only where it is used.
			/// </summary>
			public int MapMode;
			/// <summary>
			/// A value of 1 draws full range circles on the map. Any other value draws short range
			/// ticks rotated with the course line.
			/// </summary>
			public int MapRangeArcs;

			/// <summary>
			/// One voltage handle per input named in Create, resolved as "&lt;input&gt;/voltage".
			/// CheckPowerStatus powers the display from the highest of them.
			/// </summary>
			public StateHandle[] InputVoltageHandle { get; internal set; }
			public StateHandle[] InputAmpDrawHandle { get; internal set; }

			/// <summary>
			/// Set to 2.0 by CheckPowerStatus on each frame that the voltage check passes.
			/// </summary>
			public float AmpDraw { get; internal set; }
			public float Voltage { get; internal set; }
			public StateHandle ADIRUState { get; internal set; }
			public int NavIndex { get; internal set; }

			public float MagneticDeviation;

			/// <summary>
			/// Update copies the adiru_state key into this field. Once boot time reaches 15 s,
			/// Render overwrites it every frame: false below 25 s and true from then on.
			/// DrawAttitudeIndicator shows a red ATT flag while it is false.
			/// </summary>
			public bool ADIRU;
		}

		/// <summary>
		/// Scratch buffer shared by all drawing methods, so no string is allocated per frame. Each
		/// piece of text must be built and drawn before the next Clear.
		/// </summary>
		private static StringBuilder stringBuilder = new StringBuilder();

		/// <summary>
		/// Font ids returned by rc.GetFont. A value of 0 means not loaded yet; Update loads the
		/// whole set when font6 is 0.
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
		/// Loaded once by the first Create and drawn over the attitude area after the sky, ground
		/// and pitch ladder, in unrotated coordinates.
		/// </summary>
		private static Texture2D attitudeMask;

		/// <summary>
		/// Shared handles that start Invalid. Update resolves them as a group while bankState or
		/// flightPlanNextWptNameState is Invalid, and Destroy sets them back to Invalid. They are
		/// static, so every instance reads the same aircraft 0 values.
		/// </summary>
		private static StateHandle speedOfSoundState = StateHandle.Invalid;
		private static StateHandle seaLevelAirDensityState = StateHandle.Invalid;
		private static StateHandle airDensityState = StateHandle.Invalid;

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
		private static StateHandle isOnGroundState = StateHandle.Invalid;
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

		/// <summary>
		/// Flight plan keys. The update time acts as a change stamp, the route holds
		/// comma-separated names, and the coordinates hold space-separated "lat,lon" pairs.
		/// </summary>
		private static StateHandle flightplanUpdateTimeState = StateHandle.Invalid;
		private static StateHandle flightPlanRouteState = StateHandle.Invalid;
		private static StateHandle flightPlanCoordinates = StateHandle.Invalid;
		private static StateHandle flightPlanNextWptNameState = StateHandle.Invalid;
		private static StateHandle flightPlanNextWptIndexState = StateHandle.Invalid;
		private static StateHandle flightPlanEtaNextState = StateHandle.Invalid;
		private static StateHandle flightPlanEtaDestState = StateHandle.Invalid;

		/// <summary>
		/// Six slots per array: indices 0 to 3 map to nav sources 1 to 4, and indices 4 and 5 map
		/// to adf sources 1 and 2, as set by the loop in Update.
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
		/// Our internal state.
		/// </summary>
		private static State[] states = new State[2048];

		/// <summary>
		/// Parallel arrays holding the parsed flight plan, always rebuilt together with equal
		/// lengths. They are shared by all instances, and Create nulls them so the map draws no
		/// route until a plan is parsed.
		/// </summary>
		private static double[] fplLatitudes;
		private static double[] fplLongitudes;
		private static string[] fplNames;

		/// <summary>
		/// This starting gauge description is replaced on every RenderAOA call before any of its
		/// values are read.
		/// </summary>
		private static CircularGaugeInfo aoaInfo = new CircularGaugeInfo
		{
			Colors = new Color[] { Color.White, Color.Yellow, Color.Red },
			StartValues = new float[] { 0, 100, 110 },
			EndValues = new float[] { 100, 110, 120 },
			Ticks = new float[] { 50, 60, 70, 80, 90, 100, 110, 120 },
			Labels = new float[] { 50, 100 },
			MinValue = 0,
			MaxValue = 120,
			StartAngle = 130,
			EndAngle = 350,
			Precision = 1
		};

		/// <summary>
		/// Derives power from the inputs and updates IsOn, IsBooted, Voltage, AmpDraw and BootTime
		/// in place. The display counts as powered when the highest input voltage is above 23 V.
		/// For example, inputs of 0 V and 24.5 V give 24.5 V, which powers it on, while 23.0 V
		/// exactly does not.
		/// </summary>
		private static void CheckPowerStatus(ref State state)
		{
			bool poweredOn = false;

			// Starts at zero, so an instrument created with no inputs reads 0 V and never powers
			// on.
			float maxVoltage = 0.0f;
			for (int inputIndex = 0; inputIndex < state.InputVoltageHandle.Length; inputIndex++)
			{
				float voltage;
				StateManager.GetValue(state.InputVoltageHandle[inputIndex], out voltage);
				maxVoltage = MathHelper.Max(voltage, maxVoltage);
			}
			state.Voltage = maxVoltage;


			// A strict comparison, so the threshold value itself counts as unpowered.
			if (state.Voltage > 23.00f)
			{
				poweredOn = true;
			}

			if (!poweredOn)
			{
				state.IsOn = false;
				state.IsBooted = false;
			}
			else
			{
				// BootTime is reset only on the off-to-on transition. If it were reset every
				// powered frame, the boot screen would never finish.
				if (!state.IsOn)
				{
					state.BootTime = 0.0;
					state.IsOn = true;
				}
				// IRS is always drawing 2 amps.
				state.AmpDraw = 2.0f;
			}

			// Once booted, BootTime is pinned to the float maximum, so Render skips both the
			// initializing screen and the ATT-flag period.
			if (state.IsBooted)
			{
				state.BootTime = Single.MaxValue;
			}
		}

		/// <summary>
		/// Registers this instrument's keys under the given name prefix, resolves one voltage and
		/// one amp-draw handle per input, loads the shared mask texture, clears the shared flight
		/// plan cache, and registers the map keys with defaults of range 10, NAV mode and arcs on.
		/// It must be called before Update for the same handle, and inputs must not be null.
		/// </summary>
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{
			states[(int)handle].Name = name;
			states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
			states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
			states[(int)handle].PageState = StateManager.Register(name + "/page", 0);
			states[(int)handle].ADIRUState = StateManager.Register(name + "/adiru_state", false);

			// The handle arrays are sized to the inputs, so an empty inputs array gives zero
			// voltage sources.
			states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
			states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
			for (int i = 0; i < inputs.Length; i++)
			{
				var input = inputs[i];
				states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
				states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
			}

			// The texture is shared by every instance, so it is loaded only when no earlier Create
			// has loaded it.
			if (attitudeMask == null)
			{
				attitudeMask = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Boeing_Mask");
			}

			// These arrays are static, so creating any instance drops the route of every instance
			// until the next parse. The -1 stamp asks this instance to parse on its first map
			// draw.
			fplLatitudes = null;
			fplLongitudes = null;
			fplNames = null;
			states[(int)handle].LastFPLUpdateTime = -1;

			states[(int)handle].MapRangeState = StateManager.Register(name + "/map_range", 10);
			states[(int)handle].MapModeState = StateManager.Register(name + "/map_mode", (int)MapMode.NAV);
			states[(int)handle].MapRangeArcsState = StateManager.Register(name + "/map_range_arcs", 1);
		}

		/// <summary>
		/// Runs once per frame before Render. It pulls the registered keys into the State,
		/// recomputes power, publishes IsOn, resolves shared handles and fonts when they are
		/// missing, clears the area to black, and then either resets the boot state or advances the
		/// boot timer.
		/// </summary>
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			// A ref local, so every assignment below writes into the array element and not into a
			// copy.
			ref State state = ref states[(int)handle];
			StateManager.GetValue(state.IsOnState, out state.IsOn);
			StateManager.GetValue(state.IsBootedState, out state.IsBooted);
			StateManager.GetValue(state.MapRangeState, out state.Range);
			StateManager.GetValue(state.MapModeState, out state.MapMode);
			StateManager.GetValue(state.ADIRUState, out state.ADIRU);
			StateManager.GetValue(state.PageState, out state.Page);
			StateManager.GetValue(state.MapRangeArcsState, out state.MapRangeArcs);

			// Runs after the keys are read, so the voltage check, not the value stored under the
			// on key, decides IsOn for this frame.
			CheckPowerStatus(ref state);

			// Publishes the computed power state so that other readers of the on key see the
			// result of the voltage check.
			StateManager.SetValue(state.IsOnState, state.IsOn);

			// Two handles are tested, so the whole lookup block runs again whenever either is
			// still Invalid, for example after Destroy resets them.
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

				localTimeState = StateManager.GetHandle("simulator/time_local");
				speedOfSoundState = StateManager.GetHandle("atmosphere/speed_of_sound");
				seaLevelAirDensityState = StateManager.GetHandle("atmosphere/sea_level_air_density");
				airDensityState = StateManager.GetHandle("atmosphere/air_density");

				flightplanUpdateTimeState = StateManager.GetHandle("aircraft/0/flightplan/last_update_time");
				flightPlanRouteState = StateManager.GetHandle("aircraft/0/flightplan/route");
				flightPlanCoordinates = StateManager.GetHandle("aircraft/0/flightplan/coordinates");
				flightPlanNextWptNameState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_name");
				flightPlanNextWptIndexState = StateManager.GetHandle("aircraft/0/flightplan/next_waypoint_index");

				// Builds source paths from the loop index. Index 0 gives nav/1, index 3 gives
				// nav/4, index 4 gives adf/1 and index 5 gives adf/2.
				for (int navSourceIndex = 0; navSourceIndex < 6; navSourceIndex++)
				{
					string navSource = String.Empty;
					if (navSourceIndex < 4)
					{
						navSource = "aircraft/0/systems/nav_sources/nav/" + (navSourceIndex + 1);
					}
					else
					{
						navSource = "aircraft/0/systems/nav_sources/adf/" + (navSourceIndex - 3);
					}

					navDistanceState[navSourceIndex] = StateManager.GetHandle(navSource + "/distance");
					navTunedState[navSourceIndex] = StateManager.GetHandle(navSource + "/tuned");
					navNameState[navSourceIndex] = StateManager.GetHandle(navSource + "/name");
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

			// Fonts are loaded on the first frame that has a rendering context. Later frames skip
			// this because font6 is no longer 0.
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

			Color Black = Color.Black;

			// Fills the whole instrument area with black every frame, before the power test, so an
			// unpowered display shows black.
			var bounds = new Rectangle(0, 0, width, height);
			rc.DrawRectangle(bounds, Black, Color.Transparent, 1.0f, 0.0f);

			// if power lost
			if (!states[(int)handle].IsOn)
			{
				// Power is off: the boot state is cleared and isbooted is published as false. The
				// method returns before the timer advances, so the next power-on starts counting
				// from 0.
				state.IsBooted = false;
				state.BootTime = 0.0;
				StateManager.SetValue(state.IsBootedState, state.IsBooted);
				return;
			}

			// Accumulates real elapsed seconds. Render measures the boot phases against this
			// total.
			state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
		}

		/// <summary>
		/// Chooses what to draw from BootTime, which Update must already have advanced this frame.
		/// For example, 1 s shows an empty background, 10 s adds the initializing text, 20 s shows
		/// the live page with the attitude flag, and 30 s shows the full live page.
		/// </summary>
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			ref State state = ref states[(int)handle];

			// Unpowered instruments draw nothing here and keep the black fill from Update.
			if (!states[(int)handle].IsOn)
			{
				return;
			}

			// Below 15 s only the background is drawn, and the text appears once 2 s have passed.
			var time = state.BootTime;
			if (time < 15.0)
			{
				rc.FillRectangle(0.0f, 0.0f, (float)width, (float)height, InstrumentUtils.BoeingLCDBackgroundColor, 0.0f);

				if (time > 2.0)
				{
					rc.DrawString("PFD Initializing\n\nPlease wait...", 0.0f, 0.0f, (float)width, (float)height, font16, Color.White, TextFormatFlags.CenterHorizontal | TextFormatFlags.CenterVertical);
				}
				return;
			}
			else
			{

				rc.FillRectangle(0.0f, 0.0f, (float)width, (float)height, InstrumentUtils.BoeingLCDBackgroundColor, 0.0f);
				// ADIRU is decided by boot time every live frame, which overrides the value Update
				// read from the adiru_state key.
				if (time < 25.0)
				{
					state.ADIRU = false;
				}
				else
				{
					state.ADIRU = true;
				}

				// PFD
				if (state.Page == 0)
				{
					// Page 0 draws the flight page; any other page value draws the map.
					DrawPFDScreen(ref state, rc, gameTime, width, height);
				}
				// Map
				else
				{
					DrawMapScreen(ref state, rc, gameTime, width, height);
				}

			}
		}

		/// <summary>
		/// Draws the map page: the compass, route, traffic and nav data from RenderCompass first,
		/// then the wind readout and the ground speed and true airspeed text on top of it.
		/// </summary>
		private static void DrawMapScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			RenderCompass(ref state, rc, width, height);

			// Ground Speed and True Air Speed.
			float trueAirSpeed = 0.0f;
			float groundSpeed = 0.0f;

			// Both speeds stay 0 when the groundspeed handle is Invalid. Stored speeds are in
			// metres per second and are converted to knots here.
			if (groundspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(trueAirspeedState, out trueAirSpeed);
				trueAirSpeed = (float)FlightSimUtils.ConvertMetersPerSecToKnots(trueAirSpeed);
				StateManager.GetValue(groundspeedState, out groundSpeed);
				groundSpeed = (float)FlightSimUtils.ConvertMetersPerSecToKnots(groundSpeed);
			}

			// Wind Indicator
			if (trueAirSpeed > 100.0f)
			{
				// The wind block is drawn only above 100 knots true airspeed. Heading and wind
				// direction are read in radians and turned into degrees for the magnetic
				// conversion.
				float heading = 0.0f;
				if (headingState != StateHandle.Invalid)
				{
					StateManager.GetValue(headingState, out heading);
				}

				float windDirection = 0.0f;
				if (windDirectionState != StateHandle.Invalid)
				{
					StateManager.GetValue(windDirectionState, out windDirection);
				}

				float windVelocity = 0.0f;
				if (windDirectionState != StateHandle.Invalid)
				{
					StateManager.GetValue(windVelocityState, out windVelocity);
				}
				// The magnetic wind direction in degrees is kept for the text, and the radian
				// forms are used for the arrow rotation.
				float windMagneticDirection = FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(windDirection));
				heading = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(heading)));
				windDirection = MathHelper.ToRadians(windMagneticDirection);
				windVelocity = (float)FlightSimUtils.ConvertMetersPerSecToKnots(windVelocity);

				// Sets the text origin. The arrow below is placed relative to it at (+28, +55),
				// that is at (63, 110).
				Rectangle bounds = new Rectangle(35, 55, 105, 65);

				stringBuilder.Clear();
				stringBuilder.AppendDecimal((int)windMagneticDirection, 3);
				stringBuilder.Append("° / ");
				if (trueAirSpeed > 100.0f)
				{
					stringBuilder.AppendDecimal((int)windVelocity, 0);
				}
				else
				{
					stringBuilder.Append('-');
				}
				rc.DrawString(stringBuilder, bounds.X, bounds.Y, font18, Color.White);

				// The arrow is a 40 px shaft with its head at +20 px. It is rotated by the wind
				// direction minus the heading, so it shows the wind relative to the aircraft nose.
				rc.PushTranslation(bounds.X + 28, bounds.Y + 55);
				rc.PushRotation(-(heading - windDirection));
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

			// Ground Speed
			float airspeed = 0.0f;
			if (airspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(airspeedState, out airspeed);
			}

			// The ground speed label and value are always drawn. The true airspeed pair is drawn
			// only when the indicated airspeed passes the threshold below.
			Rectangle gsRectangle = new Rectangle(35, 20, 250, 31);
			stringBuilder.Clear();
			stringBuilder.Append("GS");
			rc.DrawString(stringBuilder, gsRectangle.X, gsRectangle.Y - 1, 30, 30, font14, Color.LightGray, TextFormatFlags.CenterHorizontal | TextFormatFlags.Bottom);

			stringBuilder.Clear();
			stringBuilder.AppendDecimal((int)groundSpeed, 0);
			rc.DrawString(stringBuilder, gsRectangle.X + 23, gsRectangle.Y, 55, 30, font18, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.Bottom);

			// The raw indicated airspeed is still in metres per second here. 15.4333 m/s is 30
			// knots, because 30 × 0.514444 = 15.433.
			if (airspeed > 15.4333)
			{
				stringBuilder.Clear();
				stringBuilder.Append("TAS");
				rc.DrawString(stringBuilder, gsRectangle.X + 103, gsRectangle.Y - 1, 41, 30, font14, Color.LightGray, TextFormatFlags.CenterHorizontal | TextFormatFlags.Bottom);

				stringBuilder.Clear();
				stringBuilder.AppendDecimal((int)trueAirSpeed, 0);
				rc.DrawString(stringBuilder, gsRectangle.X + 132, gsRectangle.Y, 61, 30, font18, Color.LightGray, TextFormatFlags.Right | TextFormatFlags.Bottom);
			}
		}

		/// <summary>
		/// Draws the map, in order: the flight plan, then traffic, a background-coloured ring over
		/// anything outside the compass, the range rings and labels, the heading card rotated by
		/// the aircraft heading, the heading and course bugs, the heading box, the next-waypoint
		/// data, the ARC-only course and heading lines, the aircraft symbol, and the VOR and
		/// ground-status text. The push and pop calls are paired so that the clip and translations
		/// pushed here are all released before the method returns.
		/// </summary>
		private static void RenderCompass(ref State state, RenderingContext rc, int width, int height)
		{
			int mapSize = 900;
			int mapVerticalOffset = 492;
			// The background height is computed from the starting offset of 492, giving 132 + 492
			// = 624. ARC and PLAN keep that height, so their map centre sits at y = 624.
			Rectangle translatedBounds = new Rectangle(-(mapSize - width) / 2, 132, mapSize, mapSize);
			Rectangle backgroundBounds = new Rectangle(0, 0, width, 132 + mapVerticalOffset);

			// The layouts below depend only on whether the mode is ARC or PLAN. For those, the
			// compass radius is 550 px and it is anchored at the bottom; for other modes it is 246
			// px and centred on the whole instrument.
			MapMode mapMode = (MapMode)state.MapMode;

			//-------------------------------------------------------
			// Handle Bounds
			//-------------------------------------------------------
			if (mapMode == MapMode.ARC || mapMode == MapMode.PLAN)
			{
				mapSize = 900;
				mapVerticalOffset = 550;

				translatedBounds = new Rectangle(-(mapSize - width) / 2, 170, mapSize, mapSize);
			}
			else
			{
				mapSize = 492;
				// Halves the radius for the centred layout: 492 × 0.5 = 246 px.
				mapVerticalOffset = (int)(mapVerticalOffset * 0.5f);
				translatedBounds = new Rectangle(-(mapSize - width) / 2, 132, mapSize, mapSize);
				backgroundBounds = new Rectangle(0, 0, width, height);
			}

			// Navigation Info.
			float gpsDesiredTrack = 0.0f;
			float gpsCrossTrackDistance = 0.0f;
			float gpsBearing = 0.0f;
			double gpsLatitude = 0.0;
			double gpsLongitude = 0.0;
			double nav1Longitude = 0.0;
			double nav1Latitude = 0.0;

			float ete = 0.0f;

			double distanceToNextDest = 0.0;
			double altitude = 0;
			string nextWaypointName = String.Empty;

			// Nav Signals
			float localizerAngle = 0.0f;

			// The aircraft position and heading default to 0 when their handles are Invalid. The
			// heading stays in radians.
			double aircraftLatitude = 0;
			double aircraftLongitude = 0;
			float aircraftHeading = 0;
			float aircraftAltitude = 0;
			float course = 0;
			if (latitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(latitudeState, out aircraftLatitude);
			}
			if (longitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(longitudeState, out aircraftLongitude);
			}
			if (headingState != StateHandle.Invalid)
			{
				StateManager.GetValue(headingState, out aircraftHeading);
			}
			if (altitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(altitudeState, out aircraftAltitude);
			}
			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out course);
				course = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(course)));
			}

			// Loads the next-point data from the GPS or from nav 1, depending on NavSource. Both
			// branches turn the bearing to that point into magnetic radians.
			if (state.NavSource == NavSource.GPS)
			{
				if (gpsDesiredTrackState != StateHandle.Invalid)
				{
					StateManager.GetValue(gpsDistanceToNextState, out distanceToNextDest);

					StateManager.GetValue(gpsDesiredTrackState, out gpsDesiredTrack);
					StateManager.GetValue(gpsCrossTrackDistanceState, out gpsCrossTrackDistance);
					StateManager.GetValue(gpsETEToNextState, out ete);
					StateManager.GetValue(flightPlanNextWptNameState, out nextWaypointName);

					StateManager.GetValue(gpsAltitudeState, out altitude);
					StateManager.GetValue(gpsLongitudeState, out gpsLongitude);
					StateManager.GetValue(gpsLatitudeState, out gpsLatitude);
					// The bearing from the aircraft to the GPS point is made magnetic and then
					// converted to radians.
					gpsBearing = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(aircraftLatitude, aircraftLongitude, gpsLatitude, gpsLongitude)));
				}
			}
			else
			{
				if (nav1CourseState != StateHandle.Invalid)
				{
					StateManager.GetValue(nav1DistanceState, out distanceToNextDest);

					StateManager.GetValue(nav1CourseState, out gpsDesiredTrack);
					StateManager.GetValue(nav1AltitudeState, out altitude);
					StateManager.GetValue(nav1LongitudeState, out nav1Longitude);
					StateManager.GetValue(nav1LatitudeState, out nav1Latitude);
					StateManager.GetValue(nav1NameState, out nextWaypointName);
					StateManager.GetValue(nav1LocalizerAngleState, out localizerAngle);
					gpsDesiredTrack = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(gpsDesiredTrack)));
					gpsBearing = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(aircraftLatitude, aircraftLongitude, nav1Latitude, nav1Longitude)));
				}
			}

			// Positions of things.
			int mapCenterX = 0;
			// Both layouts share the horizontal centre. ARC and PLAN put the aircraft at the
			// bottom edge of the background, while other modes put it at the vertical centre of
			// the instrument.
			int mapCenterY = 0;

			if (mapMode == MapMode.ARC || mapMode == MapMode.PLAN)
			{
				mapCenterX = translatedBounds.Center.X;
				mapCenterY = backgroundBounds.Bottom;
			}
			else
			{
				mapCenterX = translatedBounds.Center.X;
				mapCenterY = backgroundBounds.Center.Y;
			}

			// NM/Range
			int range = state.Range;

			// Clip to the background
			rc.PushClip(backgroundBounds);

			//-------------------------------------------------------
			// Draw Flight Plan
			//-------------------------------------------------------
			StateManager.GetValue(flightplanUpdateTimeState, out long flightPlanUpdateTime);
			// The route is parsed again only when the published update stamp differs from the last
			// one parsed, not on every frame.
			StateManager.GetValue(flightPlanNextWptIndexState, out int nextWptIndex);
			// The stamp is recorded before the lengths are checked. A route whose name count and
			// coordinate count differ is skipped and not retried until the stamp changes again,
			// and the previous arrays stay in place.
			if (state.LastFPLUpdateTime != flightPlanUpdateTime)
			{
				StateManager.GetValue(flightPlanRouteState, out string route);
				StateManager.GetValue(flightPlanCoordinates, out string coordinates);
				state.LastFPLUpdateTime = flightPlanUpdateTime;

				// Empty entries are removed, so "A,,B" yields two names. Each coordinate entry
				// such as "51.5,-0.1" is split again on commas inside the loop.
				string[] routeNames = route.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				string[] fplPositions = coordinates.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (routeNames.Length == fplPositions.Length)
				{
					fplLatitudes = new double[routeNames.Length];
					fplLongitudes = new double[routeNames.Length];
					fplNames = new string[routeNames.Length];

					for (int i = 0; i < routeNames.Length; i++)
					{
						var name = routeNames[i];
						var pos = fplPositions[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						// Each coordinate entry holds two comma-separated parts. A part that is
						// missing or fails to parse leaves 0 for that value. Parsing uses the
						// invariant culture.
						if (pos.Length > 0)
							double.TryParse(pos[0], NumberStyles.Float, CultureInfo.InvariantCulture, out fplLatitudes[i]);
						if (pos.Length > 1)
							double.TryParse(pos[1], NumberStyles.Float, CultureInfo.InvariantCulture, out fplLongitudes[i]);
						fplNames[i] = name;
					}
				}
			}

			// Each waypoint is placed by its bearing and distance from the aircraft. The pixel
			// distance is the distance in nautical miles × radius ÷ range; for example, 5 NM at
			// range 10 with a 550 px radius lands 275 px from the aircraft.
			if (fplLatitudes != null)
			{
				double latitudeRadians = MathHelperD.ToRadians(aircraftLatitude);
				double longitudeRadians = MathHelperD.ToRadians(aircraftLongitude);

				// The first waypoint resets these values to its own position, so no leg is drawn
				// from the aircraft to the first waypoint.
				var previousMapX = (float)mapCenterX;
				var previousMapY = (float)mapCenterY;
				rc.PushClip(backgroundBounds);
				// Draw the rest.
				for (int i = 0; i < fplLatitudes.Length; i++)
				{
					var fplLatitudeRadians = MathHelperD.ToRadians(fplLatitudes[i]);
					var fplLongitudeRadians = MathHelperD.ToRadians(fplLongitudes[i]);

					// Geodesy here receives radians. The result is treated as degrees, since 90 is
					// subtracted from it before it is converted back to radians.
					var courseMagnetic = FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(latitudeRadians, longitudeRadians, fplLatitudeRadians, fplLongitudeRadians));
					// Despite its name, this value is in nautical miles after the conversion.
					var distanceMeters = FlightSimUtils.ConvertMetersToNauticalMiles((float)Geodesy.Distance(Ellipsoid.Default, latitudeRadians, longitudeRadians, fplLatitudeRadians, fplLongitudeRadians));

					var waypointMapDistance = distanceMeters * mapVerticalOffset / range;

					// Turns the bearing into a screen angle where 0 rad points right. Subtracting
					// 90° puts north at the top, and subtracting the heading makes the map
					// heading-up. For example, a bearing of 90° with a heading of 90° gives −90°,
					// which lands straight above the aircraft.
					var xx = MathHelperD.ToRadians(courseMagnetic - 90) - aircraftHeading;
					var cosValue = Math.Cos(xx);
					var sinValue = Math.Sin(xx);

					var wptX = (float)(mapCenterX + (cosValue * (waypointMapDistance)));
					var wptY = (float)(mapCenterY + (sinValue * (waypointMapDistance)));

					var heightGrade = 0;

					// Draw pointers before our position
					if (i == 0)
					{
						previousMapX = wptX;
						previousMapY = wptY;
					}

					// Strokes the magenta leg from the previous waypoint to this one.
					rc.BeginPath();
					rc.MoveTo((int)previousMapX, (int)previousMapY);
					rc.LineTo(wptX, wptY);
					rc.Stroke(InstrumentUtils.BoeingMagenta, 2);
					rc.ClosePath(false);

					// Traces a four-pointed star with tips 15 px from the waypoint and inner
					// corners 5 px out on the diagonals. It is stroked in white below.
					if (heightGrade == 0)
					{
						int originalDimension = 15;
						const int originalThickness = 5;
						const int spacer = 10;

						rc.MoveTo(wptX - originalThickness, wptY - originalThickness);
						rc.LineTo(wptX, wptY - (originalThickness + spacer));
						rc.LineTo(wptX + originalThickness, wptY - originalThickness);
						rc.LineTo(wptX + (originalThickness + spacer), wptY);
						rc.LineTo(wptX + originalThickness, wptY + originalThickness);
						rc.LineTo(wptX, wptY + (originalThickness + spacer));
						rc.LineTo(wptX - originalThickness, wptY + originalThickness);
						rc.LineTo(wptX - (originalThickness + spacer), wptY);
						rc.LineTo(wptX - originalThickness, wptY - originalThickness);
					}

					var drawColor = Color.White;

					if (nextWptIndex == i)
					{
						drawColor = Color.White;
					}

					rc.Stroke(drawColor, 2);
					rc.ClosePath(false);

					if (heightGrade == 0)
					{
						// The name is placed 10 px right of the waypoint and 15 px above it.
						rc.DrawString(fplNames[i], wptX + 10, wptY - 15f, font12, drawColor);
					}

					// Remembers this point as the start of the next leg.
					previousMapX = wptX;
					previousMapY = wptY;
				}
				rc.Pop();
			}

			//-------------------------------------------------------
			// Render Traffic
			//-------------------------------------------------------
			if (isOnGroundState != StateHandle.Invalid)
			{
				// Traffic is drawn only while airborne, and is scaled with the same radius and
				// range as the route.
				bool isOnGround;
				StateManager.GetValue(isOnGroundState, out isOnGround);

				if (!isOnGround)
				{
					float altMeters = 0.0f;
					if (altitudeState != StateHandle.Invalid)
					{
						StateManager.GetValue(altitudeState, out altMeters);
					}
					InstrumentUtils.DrawTraffic(rc, mapVerticalOffset, altMeters, aircraftHeading, aircraftLatitude, aircraftLongitude, mapCenterX, mapCenterY, state.Range, font14);
				}
			}

			//-------------------------------------------------------
			// Draw Background 
			//-------------------------------------------------------
			rc.DrawCircle(mapCenterX, mapCenterY, mapVerticalOffset + 135, InstrumentUtils.BoeingLCDBackgroundColor, 275f, 0, 360);

			// The range rings and their labels are drawn around the centre of translatedBounds,
			// which is not quite the aircraft position used for the route.
			rc.PushTranslation(translatedBounds.Center.X, translatedBounds.Center.Y);

			//-------------------------------------------------------
			// Draw Diameters
			//-------------------------------------------------------

			// Draw course line. Map is rotated so we don't need to draw any fancy things.
			float sinc = 0;
			// Rotation for the range ticks. When the course value is nonzero it is the magnetic
			// course minus the heading; when the course reads exactly 0 it becomes heading −
			// heading, which is 0.
			if (courseState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out gpsBearing);
				if (gpsBearing != 0)
				{
					sinc = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(gpsBearing))) - aircraftHeading;
				}
				else
				{
					StateManager.GetValue(headingState, out sinc);
					sinc = aircraftHeading - sinc;
				}
			}

			rc.BeginPath();
			// Spacing between rings, in nautical miles. ARC and PLAN use a quarter of the range
			// starting at one quarter, and other modes use half the range starting at 0.
			float thresholdNm = 1.0f;
			float originOffset = 0.0f;
			int spokes = 0;

			if (mapMode == MapMode.ARC || mapMode == MapMode.PLAN)
			{
				thresholdNm = ((float)range / 4);
				originOffset = thresholdNm;
			}
			else
			{
				thresholdNm = (float)range / 2;
			}

			// Example for ARC at range 10: rings at 2.5, 5 and 7.5 NM give radii of 137, 275 and
			// 412 px. The loop stops below the full range because the outer ring is drawn
			// separately.
			for (float i = originOffset; i < range; i += thresholdNm)
			{
				spokes = (int)(((float)i / (float)range) * mapVerticalOffset);

				// Full circles are added to one path and stroked together after the loop. Tick
				// marks are drawn one at a time, rotated by the course angle.
				if (state.MapRangeArcs == 1)
				{
					rc.AddCircle(0, 0, spokes);
				}
				else
				{
					rc.PushRotation(sinc);
					rc.DrawLine(new Vector2(-10, -spokes), new Vector2(10, -spokes), Color.White, 2.0f);
					rc.Pop();
				}
			}
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);

			// Labels go every second ring spacing, and the first step is skipped so no label sits
			// at the starting distance. At range 10 in ARC mode only "5" is drawn, 275 px straight
			// up.
			int stepCount = 0;
			for (float i = 0; i < range; i += (thresholdNm * 2))
			{
				spokes = (int)(((float)i / (float)range) * mapVerticalOffset);
				float ang = MathHelper.ToRadians(0 - 90);
				var cosValue = Math.Cos(ang);
				var sinValue = Math.Sin(ang);
				float tickX = (float)(0 + (cosValue * (spokes)));
				float tickY = (float)(0 + (sinValue * (spokes)));
				if (stepCount != 0)
				{
					stringBuilder.Clear();
					// Whole distances are printed as integers and others with one decimal. For
					// example, ARC at range 5 steps by 2.5 and prints "2.5".
					if (i % 1 == 0)
					{
						stringBuilder.AppendDecimal((int)i, 0);
					}
					else
					{
						stringBuilder.AppendFixedPoint(i, 1);
					}

					if (state.MapRangeArcs == 1)
					{
						rc.DrawString(stringBuilder, tickX - 35, tickY - 35, font18, Color.White);
					}
					else
					{
						rc.PushRotation(sinc);
						rc.DrawString(stringBuilder, tickX - 35, tickY - 35, font18, Color.White);
						rc.Pop();
					}
				}
				stepCount++;
			}
			rc.Pop();

			// Fixed Plane, Spinning Bearing
			rc.PushTranslation(mapCenterX, mapCenterY);
			// Fixed aircraft, turning card: the card is rotated by minus the heading, so the
			// current heading sits at the top.
			rc.PushRotation(-aircraftHeading);

			//-------------------------------------------------------
			// Draw Center Ticks
			//-------------------------------------------------------

			rc.BeginPath();
			// A tick every 5°: 25 px long at multiples of 10° and 10 px long otherwise. All ticks
			// point inward from the ring.
			for (int i = 0; i < 360; i += 5)
			{
				rc.PushRotation((i * MathHelper.Pi * 2) / 360.0f);
				if (i % 30 == 0 || (i % 10 == 0))
				{
					rc.MoveTo(mapVerticalOffset - 25, 0);
					rc.LineTo((float)mapVerticalOffset, 0);
				}
				else if (i % 5 == 0)
				{
					rc.MoveTo(mapVerticalOffset - 10, 0);
					rc.LineTo((float)mapVerticalOffset, 0);
				}
				rc.Pop();
			}
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			// Labels every 30° show the heading divided by 10 (0, 3, 6 … 33). Because every label
			// is a multiple of 30, all of them use the larger font.
			var tickgap = 30;
			if (mapMode == MapMode.ARC || mapMode == MapMode.PLAN)
			{
				tickgap = 30;
			}


			int cardinal = 0;
			while (cardinal < 360)
			{
				stringBuilder.Clear();
				var f = font14;
				if (cardinal % 30 == 0)
				{
					f = font22;
				}
				stringBuilder.AppendDecimal(cardinal / 10, 0);
				Vector2 size = rc.MeasureString(f, stringBuilder);
				rc.PushSnapImageToGrid(false);
				rc.PushRotation((cardinal * MathHelper.Pi * 2) / 360.0f);
				// Pushes each label out from the centre by radius − 90 + 1.4 × the text height,
				// after centring it on its own size.
				rc.PushTranslation(0, -(mapVerticalOffset - 90 + (size.Y * 1.4f)));
				rc.PushTranslation(-(size.X * 0.5f), -(size.Y * 0.5f));
				rc.DrawString(stringBuilder, 0, 0, f, Color.White);
				rc.Pop();
				rc.Pop();
				rc.Pop();
				rc.Pop();
				cardinal += tickgap;
			}
			// Releases the card rotation. The map-centre translation stays on for the bugs drawn
			// next.
			rc.Pop();

			// Draw Outer Ring
			rc.DrawCircle(0, 0, (float)mapVerticalOffset, Color.White, 2, 0, 360);

			// Target Heading
			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out gpsDesiredTrack);
				gpsDesiredTrack = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(gpsDesiredTrack)));
			}

			// The autopilot heading target is drawn as a magenta bug on the ring. Its angle is the
			// target minus the current heading, both in radians.
			float autopilotHeading = 0;
			if (autopilotHeadingTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotHeadingTargetState, out autopilotHeading);
			}
			rc.PushRotation((float)(autopilotHeading - aircraftHeading));
			rc.PushTranslation(0, -mapVerticalOffset);
			InstrumentUtils.RenderBug(rc, 0, 0, 0, InstrumentUtils.BoeingMagenta, 2, true, 2);
			rc.Pop();
			rc.Pop();

			//-------------------------------------------------------
			// Draw course pointer
			//-------------------------------------------------------
			if (courseState != StateHandle.Invalid || headingState != StateHandle.Invalid)
			{
				// The course pointer follows the magnetic course. When the raw course reads
				// exactly 0, it falls back to the heading handle.
				StateManager.GetValue(courseState, out gpsBearing);
				gpsDesiredTrack = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(gpsBearing)));
				if (gpsBearing == 0)
				{
					StateManager.GetValue(headingState, out gpsDesiredTrack);
				}
			}

			int pointerWidth = 7;
			int pointerHeight = 10;
			// The diamond sits 10 px inside the ring, rotated by the course minus the heading.
			rc.PushRotation((float)(gpsDesiredTrack - aircraftHeading));
			rc.PushTranslation(0, -(mapVerticalOffset - pointerHeight));
			rc.BeginPath();
			rc.MoveTo(0 - pointerWidth, 0);
			rc.LineTo(0, 0 - pointerHeight);
			rc.LineTo(0 + pointerWidth, 0);
			rc.LineTo(0, 0 + pointerHeight);
			rc.LineTo(0 - pointerWidth, 0);
			rc.Stroke(InstrumentUtils.GarminGreen, 2);
			rc.ClosePath(false);
			rc.Pop();
			rc.Pop();
			// Releases the map-centre translation, and then the background clip pushed before the
			// flight plan.
			rc.Pop();
			rc.Pop();

			//Draw Heading box
			long heading = 0;
			// Reads the heading again and rounds it to whole degrees, mapping 360 to 0. For
			// example, 359.6° rounds to 360 and is shown as 0.
			if (headingState != StateHandle.Invalid)
			{
				StateManager.GetValue(headingState, out aircraftHeading);
				heading = (long)Math.Round(MathHelper.ToDegrees(aircraftHeading));
				if (heading == 360)
				{
					heading = 0;
				}
			}
			// An 84 × 42 box centred horizontally, 68 px above the top of the ring, with the HDG
			// and MAG labels on either side.
			rc.DrawRectangle((width - 84) / 2, mapCenterY - mapVerticalOffset - 68, 84, 42, Color.Transparent, Color.White, 3, 0);

			stringBuilder.Clear();
			stringBuilder.AppendDecimal(heading, 3);
			rc.DrawString(stringBuilder, (width - 84) / 2, mapCenterY - mapVerticalOffset - 68, 84, 42, font18, Color.White, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
			stringBuilder.Clear();
			stringBuilder.Append("HDG");
			rc.DrawString(stringBuilder, (width - 84) / 2 - 60, mapCenterY - mapVerticalOffset - 68, 60, 42, font18, InstrumentUtils.GarminGreen, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);
			stringBuilder.Clear();
			stringBuilder.Append("MAG");
			rc.DrawString(stringBuilder, (width - 84) / 2 + 88, mapCenterY - mapVerticalOffset - 68, 60, 42, font18, InstrumentUtils.GarminGreen, TextFormatFlags.CenterVertical | TextFormatFlags.CenterHorizontal);

			//-------------------------------------------------------
			// Planned GPS/Nav
			//-------------------------------------------------------

			StateManager.GetValue(gpsDistanceToNextState, out distanceToNextDest);
			// These values come from the GPS handles whatever NavSource is, and they replace the
			// values loaded earlier.
			StateManager.GetValue(gpsBearingState, out gpsBearing);
			StateManager.GetValue(gpsETEToNextState, out ete);
			StateManager.GetValue(flightPlanNextWptNameState, out nextWaypointName);

			// The ETA is stored as a file time, converted to UTC, and printed as hours, minutes
			// and tenths of a minute. For example, 14:05:42 gives "1405.7z", because 42 ÷ 60 × 10
			// = 7.
			DateTimeOffset etaNext = DateTimeOffset.MinValue;
			if (flightPlanEtaNextState != StateHandle.Invalid)
			{
				long value;
				StateManager.GetValue(flightPlanEtaNextState, out value);
				etaNext = DateTimeOffset.FromFileTime(value).ToUniversalTime();
			}

			// The waypoint block is drawn only when a next waypoint name exists.
			if (!String.IsNullOrEmpty(nextWaypointName))
			{
				rc.DrawString(nextWaypointName, 0, 8, width - 18, 31, font18, InstrumentUtils.BoeingMagenta, TextFormatFlags.Right | TextFormatFlags.CenterVertical);

				stringBuilder.Clear();
				if (etaNext.Year == 1600)
				{
					stringBuilder.Append("------z");
				}
				else
				{
					stringBuilder.AppendDecimal(etaNext.Hour, 2);
					stringBuilder.AppendDecimal(etaNext.Minute, 2);
					stringBuilder.Append('.');
					stringBuilder.AppendDecimal((int)((etaNext.Second / 60.0f) * 10), 1);
					stringBuilder.Append('z');
				}
				rc.DrawString(stringBuilder, 650, 42, 118, 31, font18, Color.White, TextFormatFlags.Left | TextFormatFlags.CenterVertical);

				// NM Abbrev
				stringBuilder.Clear();
				// The distance is converted from metres to nautical miles with one decimal. "NM"
				// is then drawn just past the measured width of that text.
				stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertMetersToNauticalMiles((float)distanceToNextDest), 1);
				rc.DrawString(stringBuilder, 650, 71, 149, 31, font18, Color.White, TextFormatFlags.Left | TextFormatFlags.CenterVertical);

				Vector2 textSize = rc.MeasureString(font18, stringBuilder);
				rc.DrawString("NM", 650f + textSize.X, 74, 46, 31, font12, Color.White, TextFormatFlags.Left | TextFormatFlags.CenterVertical);
			}

			//-------------------------------------------------------
			// Draw course line and heading target
			//-------------------------------------------------------

			if (state.MapMode == (int)MapMode.ARC)
			{
				// ARC-only marks: a triangle 550 px above the aircraft, which is the ARC radius,
				// then the course line and the dashed heading-target line.
				rc.BeginPath();
				rc.AddTriangle(mapCenterX, mapCenterY - 550, mapCenterX + 10, mapCenterY - 565, mapCenterX - 10, mapCenterY - 565);
				rc.Stroke(Color.White, 3);
				rc.ClosePath(false);

				// Uses the same course-or-heading rule as the range ticks above. The line is drawn
				// from the aircraft to the ring in the direction of the course.
				float vorArrowHeading = 0.0f;
				if (courseState != StateHandle.Invalid)
				{
					float courseValue;
					StateManager.GetValue(courseState, out courseValue);
					if (courseValue != 0)
					{
						vorArrowHeading = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(courseValue))) - aircraftHeading;
					}
					else
					{
						StateManager.GetValue(headingState, out vorArrowHeading);
						vorArrowHeading = aircraftHeading - vorArrowHeading;
					}
				}
				rc.BeginPath();
				rc.PushTranslation(mapCenterX, mapCenterY);
				rc.PushRotation(vorArrowHeading);
				rc.DrawLine(new Vector2(0, 0), new Vector2(0, -550), Color.White, 3);
				rc.Pop();
				rc.Pop();
				rc.ClosePath(false);

				// Draw dashed heading target line
				float targetHeading = 0.0f;
				if (autopilotHeadingTargetState != StateHandle.Invalid)
				{
					StateManager.GetValue(autopilotHeadingTargetState, out targetHeading);
				}

				rc.BeginPath();
				rc.PushTranslation(mapCenterX, mapCenterY);
				// The degree round trip comes down to the target minus the heading, in radians.
				var angularHeadingDeviation = MathHelper.ToRadians(MathHelper.ToDegrees(targetHeading) - MathHelper.ToDegrees(aircraftHeading));
				rc.PushRotation(angularHeadingDeviation);

				int dashSpacing = 10;
				int dashLength = 10;
				rc.BeginPath();
				// Dashes are 10 px long with 10 px gaps, starting at the aircraft. A 550 px radius
				// gives 28 dashes, at 0, 20 … 540 px.
				for (int dashY = 0; dashY < mapVerticalOffset; dashY += dashLength + dashSpacing)
				{
					rc.MoveTo(0, -dashY);
					rc.LineTo(0, -dashY - dashLength);
				}
				rc.Stroke(InstrumentUtils.BoeingMagenta, 3);
				rc.ClosePath(false);
				rc.Pop();
				rc.Pop();
				rc.ClosePath(false);
			}

			// Draw Aircraft
			rc.BeginPath();
			// The aircraft symbol has its tip at the map centre and extends 51 px down.
			rc.AddTriangle(mapCenterX, mapCenterY, mapCenterX + 20, mapCenterY + 51, mapCenterX - 20, mapCenterY + 51);
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);

			//-------------------------------------------------------
			// Draw Nav Signals
			//-------------------------------------------------------
			if (navTunedState[0] != StateHandle.Invalid)
			{
				// Only the first two nav sources, nav 1 and nav 2, are drawn: left at x = 11 and
				// right at x = 646, and only while tuned.
				int x = 0;
				for (int i = 0; i < 2; i++)
				{
					bool tuned;
					StateManager.GetValue(navTunedState[i], out tuned);
					StateManager.GetValue(navDistanceState[i], out distanceToNextDest);
					StateManager.GetValue(navNameState[i], out nextWaypointName);

					if (i == 0)
					{
						x = 11;
					}
					else
					{
						x = 646;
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
						rc.DrawString(stringBuilder, x, 660, font18, InstrumentUtils.GarminGreen);
						stringBuilder.Clear();
						stringBuilder.Append(nextWaypointName);
						rc.DrawString(stringBuilder, x, 690, font14, InstrumentUtils.GarminGreen);
						rc.DrawString("DME", x, 715, font14, InstrumentUtils.GarminGreen);
						stringBuilder.Clear();
						// The DME distance is stored in metres and shown in nautical miles with
						// one decimal.
						stringBuilder.AppendFixedPoint(FlightSimUtils.ConvertMetersToNauticalMiles((float)distanceToNextDest), 1);
						rc.DrawString(stringBuilder, x + 48, 711, font18, InstrumentUtils.GarminGreen);
					}
				}
			}

			if (isOnGroundState != StateHandle.Invalid)
			{
				bool isOnGround;
				StateManager.GetValue(isOnGroundState, out isOnGround);

				// On the ground, an orange "TCAS OFF" text is shown.
				if (isOnGround)
				{
					stringBuilder.Clear();
					stringBuilder.Append("TCAS\nOFF");
					rc.DrawString(stringBuilder, 11, 600, font18, Color.Orange);
				}
			}
		}

		/// <summary>
		/// Intersects the infinite line through point1 and point2 with a circle, by solving the
		/// quadratic in t for point1 + t·(point2 − point1). It returns how many points were found
		/// (0, 1 or 2) and sets NaN for the unused outputs. For example, a circle at (0,0) with
		/// radius 1 and the line (−2,0) to (2,0) gives A = 16, B = −16, C = 3 and det = 64, so t =
		/// 0.75 and 0.25, which are x = 1 and x = −1.
		/// </summary>
		private static int FindLineCircleIntersections(
			float cx, float cy, float radius,
			double point1x, double point1y, double point2x, double point2y,
			out double intersection1x, out double intersection1y,
			out double intersection2x, out double intersection2y)
		{
			// https://stackoverflow.com/questions/13053061/circle-line-intersection-points

			var dx = (double)point2x - point1x;
			// t is not limited to the range 0 to 1, so intersections beyond either end of the
			// segment are returned as well.
			var dy = (double)point2y - point1y;

			var A = dx * dx + dy * dy;
			var B = 2 * (dx * (point1x - cx) + dy * (point1y - cy));
			var C = (point1x - cx) * (point1x - cx) + (point1y - cy) * (point1y - cy) - radius * radius;

			var det = B * B - 4 * A * C;

			// A near zero means the two points coincide and there is no line. A negative det means
			// the line misses the circle.
			if ((A <= 0.0000001) || (det < 0))
			{
				intersection1x = Double.NaN;
				intersection1y = Double.NaN;
				intersection2x = Double.NaN;
				intersection2y = Double.NaN;

				return 0;
			}
			else if (det == 0)
			{
				// A det of exactly zero means the line is tangent, giving one touching point.
				double t;

				t = -B / (2 * A);
				intersection1x = point1x + t * dx;
				intersection1y = point1y + t * dy;

				intersection2x = Double.NaN;
				intersection2y = Double.NaN;

				return 1;
			}
			else
			{
				// The + root is written to the first output and the − root to the second.
				double t;

				t = (float)((-B + Math.Sqrt(det)) / (2 * A));
				intersection1x = point1x + t * dx;
				intersection1y = point1y + t * dy;

				t = (float)((-B - Math.Sqrt(det)) / (2 * A));
				intersection2x = point1x + t * dx;
				intersection2y = point1y + t * dy;

				return 2;
			}
		}

		#region PFD Code
		/// <summary>
		/// Draws the flight page widgets in a fixed order, so later widgets paint over earlier
		/// ones. The attitude rectangle is shared with RenderGlidePath, which places the localizer
		/// scale below it.
		/// </summary>
		private static void DrawPFDScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			Rectangle screenBounds = new Rectangle(0, 0, width, height);
			// Attitude Indicators
			Rectangle attitudeBounds = new Rectangle(158, 178, 361, 383);
			DrawAttitudeIndicator(ref state, rc, gameTime, ref attitudeBounds);

			// Airspeed Indicator
			Rectangle airspeedIndicatorRect = new Rectangle(15, 91, 90, 590);
			RenderAirspeedIndicator(ref state, rc, gameTime, ref airspeedIndicatorRect);

			// Vertical Speed
			RenderVerticalSpeed(ref state, rc, ref screenBounds);

			// Altimeter
			RenderAltimeter(ref state, rc, ref screenBounds);

			// Compass
			RenderPFDCompass(ref state, rc);

			// Glide Path
			RenderGlidePath(ref state, rc, ref attitudeBounds);

			// Angle of Attack Indicator
			RenderAOA(ref state, rc, gameTime);

			RenderAPSection(ref state, rc, gameTime);
		}

		private static void RenderAPSection(ref State state, RenderingContext rc, GameTime gameTime)
		{
			var gray = new Color(69, 69, 85);

			// Three adjacent 147 × 56 boxes for speed, altitude and lateral mode, starting at x =
			// 121, over a single gray background.
			Rectangle speedRect = new Rectangle(121, 4, 147, 56);
			Rectangle altitudeRect = new Rectangle(268, 4, 147, 56);
			Rectangle navRect = new Rectangle(415, 4, 147, 56);

			// Main Background
			rc.BeginPath();
			rc.AddRectangle(speedRect.X, speedRect.Y, navRect.Right - speedRect.X, speedRect.Height);
			rc.Fill(gray);
			rc.ClosePath(false);

			// Border
			rc.BeginPath();
			// The two white separators sit on the right edges of the speed and altitude boxes.
			rc.MoveTo(speedRect.Right, speedRect.Y);
			rc.LineTo(speedRect.Right, speedRect.Bottom);

			rc.MoveTo(altitudeRect.Right, speedRect.Y);
			rc.LineTo(altitudeRect.Right, altitudeRect.Bottom);
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);

			bool isHeadingOn = false;
			if (autopilotHeadingOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotHeadingOnState, out isHeadingOn);
			}

			bool isAltitudeOn = false;
			if (autopilotAltitudeOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotAltitudeOnState, out isAltitudeOn);
			}

			bool isSpeedOn = false;
			if (autopilotSpeedOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotSpeedOnState, out isSpeedOn);
			}

			bool isNavOn = false;
			if (autopilotNavOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotNavOnState, out isNavOn);
			}

			bool isAP = false;
			if (autopilotOnState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotOnState, out isAP);
			}

			// NAV takes priority over HDG in the lateral box, so HDG shows only while NAV is off.
			if (isNavOn)
			{
				rc.DrawString("NAV", navRect.X, navRect.Y, navRect.Width, navRect.Height, font18, Color.LimeGreen, TextFormatFlags.CenterHorizontal | TextFormatFlags.Top);
			}
			else if (isHeadingOn)
			{
				rc.DrawString("HDG", navRect.X, navRect.Y, navRect.Width, navRect.Height, font18, Color.LimeGreen, TextFormatFlags.CenterHorizontal | TextFormatFlags.Top);
			}

			if (isAltitudeOn)
			{
				rc.DrawString("ALT", altitudeRect.X, altitudeRect.Y, altitudeRect.Width, altitudeRect.Height, font18, Color.LimeGreen, TextFormatFlags.CenterHorizontal | TextFormatFlags.Top);
			}

			if (isSpeedOn)
			{
				rc.DrawString("SPD", speedRect.X, speedRect.Y, speedRect.Width, speedRect.Height, font18, Color.LimeGreen, TextFormatFlags.CenterHorizontal | TextFormatFlags.Top);
			}
		}

		/// <summary>
		/// Draws the angle-of-attack dial at (460, 85), 82 px across, for −5° to 20°. A value maps
		/// to the screen angle 90° − 220° × (value + 5) ÷ 25; for example, 0° lands at 46° and 7.5°
		/// lands at −20°.
		/// </summary>
		private static void RenderAOA(ref State state, RenderingContext rc, GameTime gameTime)
		{
			Rectangle boundsAoa = new Rectangle(460, 85, 82, 82);

			float aoa = 0.0f;
			float airSpeed = 0.0f;
			// Airspeed is converted to knots, and below 30 knots the needle is forced to 0.
			if (airspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(airspeedState, out airSpeed);
				airSpeed = (float)FlightSimUtils.ConvertMetersPerSecToKnots(airSpeed);
			}

			if (aoaState != StateHandle.Invalid)
			{
				StateManager.GetValue(aoaState, out aoa);
				aoa = MathHelper.ToDegrees(aoa);
			}

			// Replaces the shared gauge description before use. Only Ticks, MinValue and MaxValue
			// are read below.
			aoaInfo = new CircularGaugeInfo
			{
				Colors = new Color[] { Color.White, Color.Yellow, Color.Red },
				StartValues = new float[] { },
				EndValues = new float[] { },
				Ticks = new float[] { -5, 0, 5, 10, 15, 20 },
				Labels = new float[] { },
				MinValue = -5f,
				MaxValue = 20f,
				StartAngle = 230,
				EndAngle = 90,
				Precision = 1
			};
			// Clamped to the dial range so the needle stays on the arc.
			aoa = Math.Min(20, Math.Max(-5, aoa));

			if (airSpeed < 30)
			{
				aoa = 0;
			}

			// The outline arc is drawn between the 230° and 90° angle arguments given here.
			rc.DrawCircle(boundsAoa.Center.X, boundsAoa.Center.Y, boundsAoa.Width / 2, Color.White, 3, 230, 90);

			// Draw Ticks
			for (int i = 0; i < aoaInfo.Ticks.Length; i++)
			{
				// Ticks are normalised to 0 to 1 over the dial range and then placed on the 220°
				// sweep.
				float v = aoaInfo.Ticks[i];
				var rangeStart = aoaInfo.MinValue;
				var rangeEnd = aoaInfo.MaxValue;

				float value = (v - rangeStart) / (rangeEnd - rangeStart);

				float angleDeg = 90 - (220 * value);
				float angleRad = MathHelper.ToRadians(angleDeg);
				var outerTickCos = Math.Cos(angleRad);
				var outerTickSin = Math.Sin(angleRad);

				float tickX = (float)(boundsAoa.Center.X + outerTickCos * ((boundsAoa.Width / 2) - 6));
				float tickY = (float)(boundsAoa.Center.Y + outerTickSin * ((boundsAoa.Width / 2) - 6));
				float witdh = 2.5f;

				// Multiples of 10 (0, 10 and 20, since −5 % 10 is −5) get longer and thicker
				// ticks: from radius 32 to 41, width 3.5, against radius 35 to 41, width 2.5.
				if (v % 10 == 0)
				{
					tickX = (float)(boundsAoa.Center.X + outerTickCos * ((boundsAoa.Width / 2) - 9));
					tickY = (float)(boundsAoa.Center.Y + outerTickSin * ((boundsAoa.Width / 2) - 9));
					witdh = 3.5f;
				}

				float tickXOuter = (float)(boundsAoa.Center.X + outerTickCos * (boundsAoa.Width / 2));
				float tickYOuter = (float)(boundsAoa.Center.Y + outerTickSin * (boundsAoa.Width / 2));

				rc.BeginPath();
				rc.MoveTo(tickX, tickY);
				rc.LineTo(tickXOuter, tickYOuter);
				rc.Stroke(Color.White, witdh);
				rc.ClosePath(false);
			}

			// Actual AOA
			{
				var rangeStart = aoaInfo.MinValue;
				var rangeEnd = aoaInfo.MaxValue;

				// The needle uses the same mapping as the ticks and runs from radius 32 to the
				// centre.
				float v = (aoa - rangeStart) / (rangeEnd - rangeStart);

				float angleDeg = 90 - (220 * v);
				float angleRad = MathHelper.ToRadians(angleDeg);
				var outerTickCos = Math.Cos(angleRad);
				var outerTickSin = Math.Sin(angleRad);

				float tickX = (float)(boundsAoa.Center.X + outerTickCos * ((boundsAoa.Width / 2) - 9));
				float tickY = (float)(boundsAoa.Center.Y + outerTickSin * ((boundsAoa.Width / 2) - 9));
				float witdh = 2.5f;

				rc.BeginPath();
				rc.MoveTo(tickX, tickY);
				rc.LineTo(boundsAoa.Center.X, boundsAoa.Center.Y);
				rc.Stroke(Color.White, witdh);
				rc.ClosePath(false);

				// Draw aoa number.
				stringBuilder.Clear();
				// The value is printed with one decimal in the lower-left quarter of the dial.
				stringBuilder.AppendFixedPoint((double)aoa, 1);
				rc.DrawString(stringBuilder, boundsAoa.X, boundsAoa.Center.Y, boundsAoa.Width / 2, boundsAoa.Height / 2 - 4, font14, Color.White, TextFormatFlags.Right | TextFormatFlags.CenterVertical);
			}
		}

		private static float ToControlAngle(float min, float max, float angleSpan, float startAngle, float value)
		{
			value = Math.Max(min, Math.Min(max, value));

			return startAngle + (min + (value / (max - min))) * angleSpan;
		}

		/// <summary>
		/// Shows the glideslope and localizer scales, but only when nav 1 reports a non-empty name.
		/// Both deviations are stored in radians and converted to degrees.
		/// </summary>
		private static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
			float min = -2.5f;
			float max = 2.5f;

			float glideslopeAngle = 0.0f;
			float localizerAngle = 0.0f;
			if (nav1LocalizerAngleState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1LocalizerAngleState, out localizerAngle);
				StateManager.GetValue(nav1GlideslopeAngleState, out glideslopeAngle);
				localizerAngle = MathHelper.ToDegrees(localizerAngle);
				glideslopeAngle = MathHelper.ToDegrees(glideslopeAngle);
			}

			// Despite its name, this variable holds the nav 1 name, and an empty name hides both
			// scales.
			string frequency = String.Empty;
			if (nav1NameState != StateHandle.Invalid)
			{
				StateManager.GetValue(nav1NameState, out frequency);
			}

			bool ilsOn = false;
			if (!String.IsNullOrEmpty(frequency))
			{
				ilsOn = true;
			}

			// Glide slope
			if (ilsOn)
			{
				// The vertical glideslope bar at x = 530, 288 px tall, with a yellow centre line.
				// Its scale is ±0.8° with reference dots at ±0.35° and ±0.7°.
				var rectangle = new Rectangle(530, 218, 22, 288);

				rc.BeginPath();
				rc.MoveTo(rectangle.X, rectangle.Center.Y);
				rc.LineTo(rectangle.Right, rectangle.Center.Y);
				rc.Stroke(Color.Yellow, 3);
				rc.ClosePath(false);


				min = -0.8f;
				max = 0.8f;

				float gsYGrade = (float)InstrumentUtils.ToControl(min, max, ref rectangle, 0.7);
				int gsFullGradeRadius = 6;
				rc.DrawCircle(rectangle.Center.X, gsYGrade, gsFullGradeRadius, Color.LightGray, 1.5f, 0, 360);

				gsYGrade = (float)InstrumentUtils.ToControl(min, max, ref rectangle, 0.35);
				rc.DrawCircle(rectangle.Center.X, gsYGrade, gsFullGradeRadius, Color.LightGray, 1.5f, 0, 360);

				gsYGrade = (float)InstrumentUtils.ToControl(min, max, ref rectangle, -0.35);
				rc.DrawCircle(rectangle.Center.X, gsYGrade, gsFullGradeRadius, Color.LightGray, 1.5f, 0, 360);

				gsYGrade = (float)InstrumentUtils.ToControl(min, max, ref rectangle, -0.7);
				rc.DrawCircle(rectangle.Center.X, gsYGrade, gsFullGradeRadius, Color.LightGray, 1.5f, 0, 360);

				// The pointer position uses the negated deviation, clamped to ±0.8°, so a large
				// deviation pins the pointer at the end of the scale.
				gsYGrade = (float)InstrumentUtils.ToControl(min, max, ref rectangle, Math.Min(max, Math.Max(min, -glideslopeAngle)));
				int gsGradeWidth = 7;
				int gsGradeHeight = 10;

				// Each half of the pointer is drawn only while the deviation is inside the limit
				// on its side. A pinned pointer therefore shows as an open chevron.
				if (glideslopeAngle < max)
				{
					rc.BeginPath();
					rc.MoveTo(rectangle.Center.X - gsGradeWidth, gsYGrade);
					rc.LineTo(rectangle.Center.X, gsYGrade - gsGradeHeight);
					rc.LineTo(rectangle.Center.X + gsGradeWidth, gsYGrade);
					rc.Stroke(InstrumentUtils.BoeingMagenta, 2);
					rc.ClosePath(false);
				}

				if (glideslopeAngle > min)
				{
					rc.BeginPath();
					rc.MoveTo(rectangle.Center.X - gsGradeWidth, gsYGrade);
					rc.LineTo(rectangle.Center.X, gsYGrade + gsGradeHeight);
					rc.LineTo(rectangle.Center.X + gsGradeWidth, gsYGrade);
					rc.Stroke(InstrumentUtils.BoeingMagenta, 2);
					rc.ClosePath(false);
				}


				// Localizer
				min = -1.6f;
				// The localizer scale is ±1.6° with dots at ±0.8° and ±1.6°, 300 px wide and 10 px
				// below the attitude area.
				max = 1.6f;

				Rectangle locRectangle = new Rectangle(fullScreenBounds.Center.X - 148, fullScreenBounds.Bottom + 10, 300, 22);

				rc.BeginPath();
				rc.MoveTo(locRectangle.Center.X, locRectangle.Y);
				rc.LineTo(locRectangle.Center.X, locRectangle.Bottom);
				rc.Stroke(Color.Yellow, 3);
				rc.ClosePath(false);

				float locGradeX = InstrumentUtils.ToControlX(min, max, ref locRectangle, 0.8);
				rc.DrawCircle(locGradeX, locRectangle.Center.Y, 4, Color.LightGray, 1.5f, 0, 360);

				locGradeX = InstrumentUtils.ToControlX(min, max, ref locRectangle, 1.6);
				rc.DrawCircle(locGradeX, locRectangle.Center.Y, 4, Color.LightGray, 1.5f, 0, 360);

				locGradeX = InstrumentUtils.ToControlX(min, max, ref locRectangle, -0.8);
				rc.DrawCircle(locGradeX, locRectangle.Center.Y, 4, Color.LightGray, 1.5f, 0, 360);

				locGradeX = InstrumentUtils.ToControlX(min, max, ref locRectangle, -1.6);
				rc.DrawCircle(locGradeX, locRectangle.Center.Y, 4, Color.LightGray, 1.5f, 0, 360);

				int locGradeY = 10;
				int gradeSize = 7;

				// Same rule as the glideslope: the value is clamped to the scale, and each half of
				// the pointer is dropped once the deviation reaches that side's limit.
				locGradeX = InstrumentUtils.ToControlX(min, max, ref locRectangle, Math.Min(max, Math.Max(min, localizerAngle)));

				if (localizerAngle < 1.6)
				{
					rc.BeginPath();
					rc.MoveTo(locGradeX, locRectangle.Center.Y - gradeSize);
					rc.LineTo(locGradeX - locGradeY, locRectangle.Center.Y);
					rc.LineTo(locGradeX, locRectangle.Center.Y + gradeSize);
					rc.Stroke(InstrumentUtils.BoeingMagenta, 2);
					rc.ClosePath(false);
				}

				if (localizerAngle > -1.6)
				{
					rc.BeginPath();
					rc.MoveTo(locGradeX, locRectangle.Center.Y - gradeSize);
					rc.LineTo(locGradeX + locGradeY, locRectangle.Center.Y);
					rc.LineTo(locGradeX, locRectangle.Center.Y + gradeSize);
					rc.Stroke(InstrumentUtils.BoeingMagenta, 2);
					rc.ClosePath(false);
				}

			}
		}

		/// <summary>
		/// Draws the attitude sphere, the pitch ladder and the bank scale. If ADIRU is false, it
		/// shows a red ATT flag and draws nothing else.
		/// </summary>
		private static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
		{
			if (!state.ADIRU)
			{
				rc.DrawString("ATT", ref bounds, font22, Color.Red, VerticalAlignment.Center, HorizontalAlignment.Center);
				return;
			}

			// Bank and pitch are read in radians and default to 0 when their handles are Invalid.
			float roll = 0.0f;
			if (bankState != StateHandle.Invalid)
			{
				StateManager.GetValue(bankState, out roll);
			}

			float pitch = 0.0f;
			if (pitchState != StateHandle.Invalid)
			{
				StateManager.GetValue(pitchState, out pitch);
			}

			float offset = 0;
			rc.PushClip(bounds);
			float pitchDegrees = MathHelper.ToDegrees(pitch);
			// 24° of pitch fill half the area height. With a height of 383 that is 7.98 px per
			// degree, so 5° nose up moves the horizon down about 40 px.
			float yScale = bounds.Height / 2f / 24.0f;
			Vector2 center = new Vector2(bounds.Center.X, bounds.Center.Y - 6);
			offset += ((-pitchDegrees) * yScale);
			// The first translation already includes the pitch offset. The next two translations
			// cancel it around the rotation, so the bank rotation pivots on the centre of the
			// indicator, not on the horizon.
			rc.PushTranslation(center.X, center.Y - offset);
			rc.PushTranslation(0, offset);
			rc.PushRotation(-roll);
			rc.PushTranslation(0, -offset);
			// Sky and ground rectangles 1500 px in size, so no edge shows within the clip at any
			// bank angle.
			rc.FillRectangle(-750, -1500, 1500, 1500, InstrumentUtils.BoeingBlue);
			rc.FillRectangle(-750, 0, 1500, 1500, InstrumentUtils.BoeingGreen);

			// Horizon Line
			rc.DrawLine(new Vector2(-1024, 0), new Vector2(1024, 0), Color.White, 2f);

			var pitchYGrad = bounds.Height / 2f / 30f * 2.5f;
			var pitchIterY = 120f;

			// Clip within 25° U/D
			Rectangle clipRectangle = new Rectangle(bounds.Left, bounds.Top + (int)(bounds.Height * 0.1), bounds.Width, (int)(bounds.Height * 0.82));
			// The ladder is clipped to the band from 10% to 92% of the height.
			rc.PushClip(clipRectangle);

			// UPPER HALF
			rc.BeginPath();
			for (float pitchIndicator = -90; pitchIndicator <= 90f; pitchIndicator += 2.5f)
			{
				// Only rungs within 25° of the current pitch are drawn, and 0° is skipped because
				// the horizon line marks it. Rungs sit every 2.5°: 160 px wide at multiples of
				// 10°, 80 px at 5° and 28 px otherwise.
				if (pitchIndicator != 0 && Math.Abs(pitchIndicator - pitchDegrees) <= 25f)
				{
					var tickW = 18;

					if (pitchIndicator % 10 == 0)
					{
						tickW = 160;
					}
					else if (pitchIndicator % 5 == 0)
					{
						tickW = 80;
					}
					else if (pitchIndicator % 2.5 == 0)
					{
						tickW = 28;
					}

					pitchIterY = -(pitchIndicator * yScale);
					rc.MoveTo((0 - tickW / 2), pitchIterY);
					rc.LineTo(((int)(tickW / 2.0f)), pitchIterY);
				}

				pitchIterY += pitchYGrad;
			}
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			// Text
			for (float pitchIndicator = -90; pitchIndicator <= 90f; pitchIndicator += 2.5f)
			{
				// Only the multiples of 10° get labels, on both sides. They show the absolute
				// value, so −10° is printed as 10.
				if (pitchIndicator != 0)
				{
					var tickW = 18;

					bool drawLabel = false;

					if (Math.Abs(pitchIndicator - pitchDegrees) <= 25f)
					{
						if (pitchIndicator % 10 == 0)
						{
							tickW = 120;
							drawLabel = true;
						}
						else if (pitchIndicator % 5 == 0)
						{
							tickW = 70;
						}
						else if (pitchIndicator % 2.5 == 0)
						{
							tickW = 20;
						}

						pitchIterY = -(pitchIndicator * yScale);

						if (drawLabel)
						{
							stringBuilder.Clear();
							stringBuilder.AppendDecimal((int)Math.Abs(pitchIndicator), 0);
							rc.DrawString(stringBuilder, -128, (int)pitchIterY - 10, 120 - (tickW / 2) - 14, 20, font14, Color.White, TextFormatFlags.Right | TextFormatFlags.CenterVertical);
							rc.DrawString(stringBuilder, (tickW / 2) + 22, pitchIterY - 10, 120, 20, font14, Color.White, TextFormatFlags.Left | TextFormatFlags.CenterVertical);
						}
					}
				}
			}

			// Pop clip
			rc.Pop();

			// Pop translation/rotation
			rc.Pop();
			// These pops release the rotation and the three translations, so the mask is drawn
			// unrotated inside the outer clip, and then the outer clip itself is released.
			rc.Pop();
			rc.Pop();
			rc.Pop();

			// Draw overlay
			rc.DrawImage(attitudeMask, bounds);

			// Pop background clip
			rc.Pop();

			// Draw top pointers
			var tickLength = 12;
			// The bank scale radius is 180 px. A filled triangle marks zero bank at the top, and
			// 270° in screen coordinates points straight up.
			var yOff = 180;
			rc.PushTranslation(center.X, center.Y + 4);

			rc.PushTranslation(0, 0);
			rc.BeginPath();
			rc.AddTriangle(0, -yOff, -10, -yOff - tickLength, 10, -yOff - tickLength);
			rc.Fill(Color.White);

			float midX = 0, midY = 0;

			rc.BeginPath();
			foreach (float dg in degrees)
			{
				// Each angle in degrees is turned into a tick outward from radius 180. It is 24 px
				// long at ±30°, 18 px at ±60° and 10 px otherwise.
				float adjAngle = dg + 270;
				float val = Math.Abs(dg);

				var tickLen = 10;
				if (val == 30)
				{
					tickLen = 24;
				}
				if (val == 60)
				{
					tickLen = 18;
				}

				var angle = MathHelper.ToRadians(adjAngle);
				var cosVal = Math.Cos(angle);
				var sinVal = Math.Sin(angle);

				var outerX = (float)(midX + (cosVal * yOff));
				var outerY = (float)(midY + (sinVal * yOff));
				var outer2X = (float)(midX + (cosVal * (yOff + tickLen)));
				var outer2Y = (float)(midY + (sinVal * (yOff + tickLen)));

				rc.MoveTo(outerX, outerY);
				rc.LineTo(outer2X, outer2Y);
			}
			rc.Stroke(Color.White, 2);
			rc.Pop();
			rc.Pop();


			tickLength = 19;
			rc.PushTranslation(center.X, center.Y + 38);
			// The roll pointer turns with minus the bank. It is centred 38 px lower than the
			// scale, so its tip touches the scale only at small bank angles.
			rc.PushRotation(-roll);
			rc.PushTranslation(0, 0);
			rc.BeginPath();
			rc.AddTriangle(-14, -yOff, 0, -yOff - tickLength, 14, -yOff);
			rc.AddRectangle(-15, -yOff, 30, 5);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);

			rc.Pop();
			rc.Pop();
			rc.Pop();

			// The aircraft symbol is drawn last and untransformed, so it stays fixed over the
			// moving sphere.
			float X = center.X;
			float Y = center.Y;

			// Plane
			rc.DrawRectangle(X - 6, Y - 6, 12, 12, Color.Black, Color.White, 3, 0.0f);

			// Left Wing
			rc.BeginPath();
			rc.AddRectangle(X - 154, Y - 5, 80, 8);
			rc.AddRectangle(X - 82, Y - 5, 8, 28);
			rc.Stroke(Color.White, 4);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			// Right Wing
			rc.BeginPath();
			rc.AddRectangle(X + 73, Y - 5, 80, 8);
			rc.AddRectangle(X + 73, Y - 5, 8, 28);
			rc.Stroke(Color.White, 4);
			rc.Fill(Color.Black);
			rc.ClosePath(false);
		}

		/// <summary>
		/// The bank-scale tick angles, in degrees, for each side of zero.
		/// </summary>
		private static float[] degrees = new float[] { -60, -45, -30, -20, -10, 10, 20, 30, 45, 60 };

		/// <summary>
		/// Draws the speed tape, centred on the current indicated airspeed in knots with a 130-knot
		/// window, along with the red band, the target bug, the Mach readout, the trend vector and
		/// the rolling-digit readout.
		/// </summary>
		private static void RenderAirspeedIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
		{
			float airspeed = 0.0f;

			SpeedHoldMode speedHoldMode = SpeedHoldMode.IAS;
			if (airspeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(airspeedState, out airspeed);
			}

			float machSpeed = 0.0f;
			if (machSpeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(machSpeedState, out machSpeed);
				// Mach is rounded to two decimals. For example, 0.7849 becomes 0.78, which is
				// printed below as ".78".
				machSpeed = (float)(Math.Round((machSpeed) * 100) / 100);
			}

			float target = 0;
			float targetKts = 0;
			// In IAS mode the target is stored in m/s and is converted to knots. In any other mode
			// it is a Mach number: it is kept in targetKts for the label and converted to a speed
			// for the bug.
			if (autopilotSpeedTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotSpeedTargetState, out target);
				StateManager.GetValue(autopilotSpeedModeState, out int speedMode);
				speedHoldMode = (SpeedHoldMode)speedMode;
				if (speedHoldMode == SpeedHoldMode.IAS)
				{
					target = (float)FlightSimUtils.ConvertMetersPerSecToKnots(target);
				}
				else
				{
					targetKts = target;
					float speedOfSound = 0.0f;
					if (speedOfSoundState != StateHandle.Invalid)
					{
						StateManager.GetValue(speedOfSoundState, out speedOfSound);
					}
					float seaLevelAirDensity = 0.0f;
					if (seaLevelAirDensityState != StateHandle.Invalid)
					{
						StateManager.GetValue(seaLevelAirDensityState, out seaLevelAirDensity);
					}
					float airDensity = 0.0f;
					if (airDensityState != StateHandle.Invalid)
					{
						StateManager.GetValue(airDensityState, out airDensity);
					}
					// The Mach target becomes speed × speed of sound ÷ √(sea-level density ÷
					// density). For example, 0.78 × 300 m/s ÷ √4 = 117 m/s, which is about 227
					// knots.
					float airspeedInMetersPerSecond = Math.Max(0, (target * speedOfSound) / (float)Math.Sqrt(seaLevelAirDensity / airDensity));
					// If both densities read 0, the result is NaN, and this line turns it into 0.
					airspeedInMetersPerSecond = float.IsNaN(airspeedInMetersPerSecond) ? 0 : airspeedInMetersPerSecond;
					target = (float)FlightSimUtils.ConvertMetersPerSecToKnots(airspeedInMetersPerSecond);
				}
			}

			rc.DrawRectangle(bounds, new Color(69, 69, 85), Color.Transparent, 1.0f, 0);

			// The window is never centred below 30 knots. Example at 250 knots: min = 250 − 65 − 6
			// = 179 and max = 315.
			int visibleSpeedRange = 130;
			int minimumDisplayedSpeedKnts = 30;
			float centerSpeed = Math.Max(minimumDisplayedSpeedKnts, (float)FlightSimUtils.ConvertMetersPerSecToKnots(airspeed));
			float min = (float)centerSpeed - (visibleSpeedRange * 0.5f) - 6;
			float max = (float)centerSpeed + (visibleSpeedRange * 0.5f);

			int subDivision = 10;
			// Rounds the lower edge down to a multiple of 10, so the loops start on a tick value:
			// 179 becomes 170.
			double preMin = Math.Floor(min / subDivision);
			preMin *= (float)subDivision;

			float mmo = 0;
			float vmo = 0;

			// Draw red zone if we're approaching 100% Vmo
			if (mmoState != StateHandle.Invalid)
			{
				float vs = 0;
				float vs0 = 0;
				float vno = 0;
				float bestglide = 0;
				float vfe = 0;
				float vx = 0;
				float vy = 0;
				// The red band runs from Vmo up to the 1000-knot position, at the right edge of
				// the tape.
				StateManager.GetValue(mmoState, out mmo);
				StateManager.GetValue(vmoState, out vmo);
				StateManager.GetValue(vsState, out vs);
				StateManager.GetValue(vs0State, out vs0);
				StateManager.GetValue(vnoState, out vno);
				StateManager.GetValue(bestglideState, out bestglide);
				StateManager.GetValue(vfeState, out vfe);
				StateManager.GetValue(vxState, out vx);
				StateManager.GetValue(vyState, out vy);

				float vsY = InstrumentUtils.ToControl(min, max, ref bounds, vmo);
				float redY = InstrumentUtils.ToControl(min, max, ref bounds, 1000);

				rc.BeginPath();
				rc.AddRectangle(bounds.Right, redY, 10, vsY - redY);
				rc.Fill(Color.Red);
			}

			rc.PushClip(bounds);
			rc.BeginPath();
			for (double i = Math.Max(0, preMin); i <= max; i += subDivision)
			{
				// Speeds below 30 knots get no ticks or labels. Values below the window edge are
				// skipped by the range check, so in the 250-knot example ticks run from 180 to
				// 310.
				if (i < minimumDisplayedSpeedKnts)
				{
					continue;
				}

				int tickSize = subDivision;
				if (i >= min && i <= max)
				{
					float y = InstrumentUtils.ToControl(min, max, ref bounds, i);
					rc.MoveTo(bounds.Right - tickSize, y);
					rc.LineTo(bounds.Right, y);
				}
			}
			rc.Stroke(Color.LightGray, 1.0f);
			rc.ClosePath(false);

			for (double i = Math.Max(0, preMin); i <= max; i += subDivision)
			{
				if (i < minimumDisplayedSpeedKnts)
				{
					continue;
				}

				int tickSize = subDivision;
				bool drawLabel = false;
				// Labels go every 20 knots, right-aligned beside the ticks.
				if (i % 20 == 0)
				{
					drawLabel = true;
				}

				if (i >= min && i <= max)
				{
					float y = InstrumentUtils.ToControl(min, max, ref bounds, i);

					if (drawLabel)
					{
						var textBounds = new Rectangle((int)(bounds.X), (int)y - 10, bounds.Width - (int)(tickSize) - 15, 20);

						stringBuilder.Clear();
						stringBuilder.AppendDecimal((long)i, 2);
						rc.DrawString(stringBuilder, ref textBounds, font18, Color.LightGray, VerticalAlignment.Center, HorizontalAlignment.Right);
					}
				}
			}
			rc.Pop();

			//
			// Target Speed
			//
			int textHeight = font16;

			// The target bug is placed on the same scale as the ticks.
			var speedY = InstrumentUtils.ToControl(min, max, ref bounds, target);
			int belowBoundsY = bounds.Bottom + 2;

			// A zero target hides the bug and its text. The text is shown above the tape when the
			// target is above the window and below it when the target is below.
			if (target != 0)
			{
				rc.BeginPath();
				rc.AddTriangle(bounds.Right - 5, speedY, bounds.Right + 23, speedY - 15, bounds.Right + 23, speedY + 13);
				rc.Stroke(Color.LightBlue, 3);
				rc.ClosePath(false);


				stringBuilder.Clear();
				if (speedHoldMode == SpeedHoldMode.IAS)
				{
					stringBuilder.AppendDecimal((int)target, 0);
				}
				else
				{
					stringBuilder.AppendFixedPoint(targetKts, 2);
				}

				if (target > max)
				{
					rc.DrawString(stringBuilder, bounds.X, bounds.Y - 22, bounds.Width, 20, textHeight, Color.LightBlue, TextFormatFlags.Right | TextFormatFlags.Bottom);
				}
				else if (target < min)
				{
					rc.DrawString(stringBuilder, bounds.X, belowBoundsY, bounds.Width, 20, textHeight, Color.LightBlue, TextFormatFlags.Right | TextFormatFlags.Top);
					// Moves the Mach readout down one row, so it does not overlap the target text
					// below the tape.
					belowBoundsY += 20;
				}
			}

			// Mach is shown only above 0.50, as a point followed by two digits.
			if (machSpeed > 0.50f)
			{
				stringBuilder.Clear();
				stringBuilder.Append('.');
				stringBuilder.AppendDecimal((long)(machSpeed * 100), 2);
				rc.DrawString(stringBuilder, bounds.X, belowBoundsY, bounds.Width, 35, font22, InstrumentUtils.GarminGreen, TextFormatFlags.CenterHorizontal | TextFormatFlags.Top);
			}

			// The trend vector starts at a fixed height near the middle of the readout box (236 +
			// 76 ÷ 2 = 274).
			speedY = bounds.Y + 276;

			//-------------------------------------------------------
			// Draw Acceleration Delta pointer
			//-------------------------------------------------------
			if (FlightSimUtils.ConvertMetersPerSecToKnots(airspeed) >= minimumDisplayedSpeedKnts)
			{
				float airspeedDelta = 10;
				if (airspeedChangeRateState != StateHandle.Invalid)
				{
					StateManager.GetValue(airspeedChangeRateState, out airspeedDelta);
				}

				// The vector tip is placed at the current speed plus 10 × the change rate, floored
				// at 0. An arrowhead is added only when that predicted change exceeds 1 knot.
				var airspeedLine = centerSpeed + (airspeedDelta * 10);
				airspeedLine = Math.Max(0, airspeedLine);
				var speedDeltaY = InstrumentUtils.ToControl(min, max, ref bounds, airspeedLine);

				rc.BeginPath();
				rc.MoveTo(bounds.Right - 12, speedY);
				rc.LineTo(bounds.Right - 12, speedDeltaY);

				if (Math.Abs(airspeedDelta * 10) > 1)
				{
					if (airspeedDelta > 0)
					{
						rc.AddTriangle(bounds.Right - 15, speedDeltaY + 6, bounds.Right - 12, speedDeltaY, bounds.Right - 9, speedDeltaY + 6);
					}
					else
					{
						rc.AddTriangle(bounds.Right - 15, speedDeltaY - 6, bounds.Right - 12, speedDeltaY, bounds.Right - 9, speedDeltaY - 6);
					}
				}
				rc.Stroke(InstrumentUtils.GarminGreen, 2);
				rc.ClosePath(false);
			}

			//
			// Target Box
			//
			Vector2 charSize = rc.MeasureString(font22, "0");
			int charHeight = 6;
			// The readout box is 67 × 76 at the fixed centre height, with a pointer triangle on
			// its right edge.
			Rectangle numberIndicator = new Rectangle(bounds.X - 4, bounds.Y + 236, 67, 76);

			rc.BeginPath();
			rc.AddRectangle(numberIndicator.X, numberIndicator.Y, numberIndicator.Width, numberIndicator.Height);
			rc.AddTriangle(numberIndicator.Right + 12, numberIndicator.Center.Y, numberIndicator.Right, numberIndicator.Center.Y + 7, numberIndicator.Right, numberIndicator.Center.Y - 7);
			rc.Stroke(Color.White, 3);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			bool reelStart = false;

			// Each digit column is drawn in its own clip to the box, and the clip is popped after
			// each column. The ones column rolls continuously with the fractional part of the
			// speed.
			rc.PushClip(numberIndicator);

			// First Sub Number
			{
				// int floor
				double unit = Math.Floor(centerSpeed / 1.0);

				// float
				float float1 = (centerSpeed / 1.0f) - (float)unit;

				// Render Sub-Digit
				Rectangle numberBounds1 = new Rectangle(numberIndicator.Right - (int)(1 * charSize.X) - charHeight, (int)(numberIndicator.Center.Y - charSize.Y * 0.5f), (int)charSize.X + 6, (int)charSize.Y);
				RenderReelNumber(rc, unit, float1, charSize, numberBounds1, reelStart, font22, 1);
			}
			rc.Pop();
			rc.PushClip(numberIndicator);

			// Main Number
			{

				// int floor
				double unit = Math.Floor(centerSpeed / 10);

				// float
				float float1 = (centerSpeed / 10.0f) - (float)unit;

				// The tens column moves only during the last knot before it changes. For example,
				// 259.5 gives 25.95, whose fraction 0.95 is mapped to 1 − 0.05 ÷ 0.1 = 0.5,
				// half-way from 5 to 6.
				if (float1 >= 0.9)
				{
					float1 = (float)(1 - ((1 - float1) / (0.1f)));
				}
				else
				{
					float1 = 0.0f;
				}

				if (centerSpeed < 10)
				{
					reelStart = true;
				}

				Rectangle numberBounds1 = new Rectangle(numberIndicator.Right - (int)(2 * charSize.X) - charHeight, (int)(numberIndicator.Center.Y - charSize.Y * 0.5f), (int)charSize.X + 6, (int)charSize.Y);
				RenderReelNumber(rc, unit, float1, charSize, numberBounds1, reelStart, font22, 2);
			}
			rc.Pop();
			rc.PushClip(numberIndicator);

			// Super Number
			{

				// int floor
				double unit = Math.Floor(centerSpeed / 100);

				// float
				float float1 = (centerSpeed / 100.0f) - (float)unit;

				// The hundreds column moves only during the last knot of each hundred, where the
				// fraction of speed ÷ 100 is at least 0.99.
				if (float1 >= 0.99)
				{
					float1 = (float)(1 - ((1 - float1) / (0.01f)));
				}
				else
				{
					float1 = 0.0f;
				}

				// reelStart is never cleared between columns. Once set, it also applies to every
				// higher column, which hides their current digit.
				if (centerSpeed < 100)
				{
					reelStart = true;
				}

				Rectangle numberBounds1 = new Rectangle(numberIndicator.Right - (int)(3 * charSize.X) - charHeight, (int)(numberIndicator.Center.Y - charSize.Y * 0.5f), (int)charSize.X + 6, (int)charSize.Y);
				RenderReelNumber(rc, unit, float1, charSize, numberBounds1, reelStart, font22, 2);
			}
			rc.Pop();
		}

		private static float altmeterVal;

		/// <summary>
		/// Builds the ten digit strings once, so the reels can draw "0" to "9" by index without
		/// allocating.
		/// </summary>
		static BoeingPFD()
		{
			digits = new StringBuilder[]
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
				new StringBuilder("9"),
			};
		}

		private static StringBuilder[] digits;

		/// <summary>
		/// Vertical speed scale in feet per minute, paired by index with the pixel offsets in the
		/// next array. Both arrays must keep the same length and order.
		/// </summary>
		private static float[] vsInputValues = { -6000, -3500, -2000, -1500, -1000, -500, 0, 500, 1000, 1500, 2000, 3500, 6000 };
		/// <summary>
		/// Pixel offsets from the tape centre; negative values are upward. For example, 0 fpm sits
		/// at −10, +6000 at −197 and −6000 at +197.
		/// </summary>
		private static float[] vsOutputValues = { 197, 162, 137, 114, 89, 40, -10, -50, -99, -124, -147, -172, -197 };

		private static void RenderVerticalSpeed(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
			float vsSpeed = -578;
			if (verticalSpeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(verticalSpeedState, out vsSpeed);
				// The stored rate is in metres per second and is converted to feet per minute.
				vsSpeed = (float)FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(vsSpeed);
			}

			float altAgl = 0.0f;
			if (altitudeAGLState != StateHandle.Invalid)
			{
				StateManager.GetValue(altitudeAGLState, out altAgl);
			}

			// Get X center of screen
			Rectangle borderRect = new Rectangle(700, 145, 58, 460);

			// Background.
			int arrowBottom = 65;
			// The tape is the rectangle (700, 145, 58, 460). Its top and bottom 65 px are
			// arrow-shaped triangles, with a narrow scale strip to their left.
			rc.DrawRectangle(borderRect.X, borderRect.Y + arrowBottom, borderRect.Width, borderRect.Height - (arrowBottom * 2), new Color(48, 48, 48), Color.Transparent, 1, 0);


			// Scale background
			rc.DrawRectangle(borderRect.X - 17, borderRect.Y, 18, borderRect.Height, new Color(48, 48, 48), Color.Transparent, 1, 0);

			// Up Arrow
			rc.BeginPath();
			rc.AddTriangle(borderRect.X, borderRect.Y, borderRect.Right, borderRect.Y + arrowBottom, borderRect.X, borderRect.Y + arrowBottom);
			rc.AddTriangle(borderRect.X, borderRect.Bottom, borderRect.X, borderRect.Bottom - arrowBottom, borderRect.Right, borderRect.Bottom - arrowBottom);
			rc.Fill(new Color(48, 48, 48));
			rc.ClosePath(false);

			rc.DrawRectangle(borderRect.X - 17, borderRect.Y + 167, 17, borderRect.Height - 167 - 184, Color.Black, Color.Transparent, 1, 0);

			// Vertical Speed text.
			if (Math.Abs(vsSpeed) > 400)
			{
				// The numeric rate is shown only above 400 fpm, as the absolute value rounded to
				// 10: 1234 fpm and −1234 fpm both print 1230. Climbs are printed above the tape
				// and descents below it.
				int roundedVsSpeed = (int)(Math.Round(Math.Abs(vsSpeed) / 10.0f) * 10);
				stringBuilder.Clear();
				stringBuilder.AppendDecimal(roundedVsSpeed, 0);

				if (vsSpeed < 400)
				{
					rc.DrawString(stringBuilder, borderRect.X - 17, borderRect.Bottom, borderRect.Width, 25, font16, Color.White, TextFormatFlags.Left);
				}
				else if (vsSpeed > 400)
				{
					rc.DrawString(stringBuilder, borderRect.X - 17, borderRect.Y - 25, borderRect.Width, 25, font16, Color.White, TextFormatFlags.Left);
				}
			}

			// The offset for 0 fpm, used to draw the zero reference line.
			float inputVS = InstrumentUtils.GetValue(vsInputValues, vsOutputValues, 0.0f);

			rc.BeginPath();
			rc.MoveTo(borderRect.X - 17, borderRect.Center.Y + inputVS);
			rc.LineTo(borderRect.X, borderRect.Center.Y + inputVS);
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);

			Vector2 first = Vector2.Zero;
			Vector2 second = Vector2.Zero;

			for (int i = 0; i < vsInputValues.Length; i++)
			{
				var v = vsInputValues[i];
				var tickLen = 7;

				var isMajorTick = false;
				// Labels go only at ±1000, ±2000 and ±6000, and they show thousands without a
				// sign: 1, 2 and 6.
				if (Math.Abs(v) == 1000 || Math.Abs(v) == 2000 || Math.Abs(v) == 6000)
				{
					isMajorTick = true;
				}

				float inY = InstrumentUtils.GetValue(vsInputValues, vsOutputValues, (float)v);

				first.X = borderRect.Left + tickLen;
				first.Y = borderRect.Center.Y + inY;

				second.X = borderRect.Left;
				second.Y = borderRect.Center.Y + inY;

				rc.BeginPath();
				rc.MoveTo(first.X, first.Y);
				rc.LineTo(second.X, second.Y);
				rc.Stroke(Color.White, isMajorTick ? 2 : 1);
				rc.ClosePath(false);

				if (isMajorTick)
				{
					Rectangle subLbl = new Rectangle(borderRect.X - 25, (int)first.Y - 5, 20, 10);
					string subLblStr = Math.Abs(v / 1000).ToString();
					subLblStr = subLblStr.Replace("0.", ".");

					rc.DrawString(subLblStr, ref subLbl, fontDejaVuSansCondensedBold10, Color.White, VerticalAlignment.Center, HorizontalAlignment.Right);

				}
			}
			rc.ClosePath(false);

			rc.PushClip(borderRect);
			rc.BeginPath();
			// The needle runs from the tape edge at the current rate to a point 200 px right at
			// the zero-rate height. The tape clip cuts it off, so it tilts with the rate.
			float vsValueAtV = InstrumentUtils.GetValue(vsInputValues, vsOutputValues, (float)vsSpeed);
			Color vsMarkerColor = Color.White;
			float vsInv = InstrumentUtils.GetValue(vsInputValues, vsOutputValues, 0);
			rc.MoveTo(borderRect.X, borderRect.Center.Y + vsValueAtV);
			rc.LineTo(borderRect.X + 200, borderRect.Center.Y + vsInv);
			rc.Stroke(vsMarkerColor, 8);
			rc.ClosePath(false);

			rc.Pop();
		}

		/// <summary>
		/// Draws the altitude tape with a 1000-foot window, the autopilot altitude bug and target
		/// text, and a rolling readout: the last two digits in 20-foot steps and single digits for
		/// hundreds, thousands and ten-thousands.
		/// </summary>
		private static void RenderAltimeter(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
			float alt = altmeterVal;
			altmeterVal++;

			if (altitudeState != StateHandle.Invalid)
			{
				StateManager.GetValue(altitudeState, out alt);
			}

			// The tape rectangle, 90 × 590, starting at (576, 98).
			Rectangle altimeterRect = new Rectangle(576, 98, 90, 590);

			// BOUNDS
			rc.DrawRectangle(altimeterRect, new Color(69, 69, 85), Color.Transparent, 1.0f, 0);
			rc.PushClip(altimeterRect);

			int visibleAltitudeRangeFt = 1000;

			float centerAlt = alt;
			// The window reaches 500 below the current altitude and 412 above it. For example,
			// 5000 shows 4500 to 5412.
			float minAlt = centerAlt - ((visibleAltitudeRangeFt * 0.5f));
			float maxAlt = centerAlt + ((visibleAltitudeRangeFt * 0.412f));

			int subDivisionFt = 100;

			// Rounds the lower edge down to a multiple of 100: 4500 stays 4500, and 4550 becomes
			// 4500.
			double preMin = Math.Floor(minAlt / subDivisionFt);
			preMin *= subDivisionFt;

			// Draw Lines.
			rc.BeginPath();
			for (double i = preMin; i <= maxAlt; i += subDivisionFt)
			{
				// Ticks go every 100 and are 10 px long, on the left edge of the tape.
				float tickSize = 10;
				if (i >= minAlt && i <= maxAlt)
				{
					float iY = InstrumentUtils.ToControl(minAlt, maxAlt, ref altimeterRect, i);
					rc.MoveTo(altimeterRect.Left + tickSize, iY);
					rc.LineTo(altimeterRect.Left, iY);
				}
			}
			rc.Stroke(Color.LightGray, 1);
			rc.ClosePath(false);


			// Draw Text.
			for (double i = preMin; i <= maxAlt; i += subDivisionFt)
			{
				float tickSize = 10;
				bool drawLabel = false;
				// Labels go every 200, with extra lines above and below the label at each multiple
				// of 1000.
				if (i % 200 == 0)
				{
					drawLabel = true;
				}

				if (i >= minAlt && i <= maxAlt)
				{
					float iY = InstrumentUtils.ToControl(minAlt, maxAlt, ref altimeterRect, i);

					if (drawLabel)
					{
						var textBounds = new Rectangle((int)(altimeterRect.X + tickSize), (int)iY - 10, altimeterRect.Width - 14, 20);

						stringBuilder.Clear();
						stringBuilder.Append((long)i);
						rc.DrawString(stringBuilder, ref textBounds, font16, Color.LightGray, VerticalAlignment.Center, HorizontalAlignment.Right);

						if (i % 1000 == 0)
						{
							rc.BeginPath();
							rc.AddLine(altimeterRect.X + 14, textBounds.Top - 5, altimeterRect.Right, textBounds.Top - 5);
							rc.AddLine(altimeterRect.X + 14, textBounds.Bottom + 4, altimeterRect.Right, textBounds.Bottom + 4);
							rc.Stroke(Color.LightGray, 1);
							rc.ClosePath(false);
						}
					}
				}
			}

			rc.Pop();

			// ALT BUG.
			var b = altimeterRect;
			// The bug clip is shifted left by half the tape width, so the magenta bug can overhang
			// the left edge.
			b.Offset(-altimeterRect.Width / 2, 0);

			rc.PushClip(b);

			// Alt Bug.
			float apAlt = 0.0f;
			if (autopilotAltitudeTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotAltitudeTargetState, out apAlt);
			}
			// The autopilot target is stored in metres and converted to feet for both the bug and
			// the text.
			apAlt = FlightSimUtils.ConvertMetersToFeet(apAlt);
			float apAltIndY = InstrumentUtils.ToControl(minAlt, maxAlt, ref altimeterRect, apAlt);
			int apAltIndicatorX = altimeterRect.X + 10;
			float apAltIndicatorAng = MathHelper.ToRadians(270);
			float scale = 3.25f;
			InstrumentUtils.RenderBug(rc, apAltIndicatorX, apAltIndY, apAltIndicatorAng, InstrumentUtils.BoeingMagenta, scale, true, 2);
			rc.Pop();

			// Display Altitude
			Rectangle displayAltBounds = new Rectangle(
				altimeterRect.X + 30,
				altimeterRect.Y + 232,
				87,
				70);

			// altitude rectangle
			rc.BeginPath();
			// The readout box is 87 × 70 with a pointer on its left edge.
			rc.AddRectangle(displayAltBounds.X, displayAltBounds.Y, displayAltBounds.Width, displayAltBounds.Height);
			rc.AddTriangle(displayAltBounds.X - 12, displayAltBounds.Center.Y, displayAltBounds.X, displayAltBounds.Center.Y - 7, displayAltBounds.X, displayAltBounds.Center.Y + 7);
			rc.Stroke(Color.White, 3);
			rc.Fill(Color.Black);
			rc.ClosePath(false);

			int font = font16;

			// The width of one "0" in the readout font sets the spacing between the digit columns.
			Vector2 charSize = rc.MeasureString(font, "0");

			bool reelStart = false;

			rc.PushClip(displayAltBounds);

			// 10 and 20ft
			{
				// int floor
				double unit = Math.Floor(alt / 20.0f);

				// float
				float float1 = (alt / 20.0f) - (float)unit;

				// The last two digits step in 20s. For example, 5047 gives unit 252 → 5040 and a
				// fraction of 0.35, so the reel sits a third of the way from 40 to 60.
				Rectangle numberBounds1 = new Rectangle(displayAltBounds.Right - (int)charSize.X * 2, (int)(displayAltBounds.Center.Y - charSize.Y * 0.5f), 32, (int)charSize.Y);
				RenderReelAltitudeNumber(rc, unit * 20.0f, float1, charSize, numberBounds1, reelStart);
			}
			{
				// int floor
				double unit = Math.Floor(alt / 100.0f);

				// float
				float float1 = (alt / 100.0f) - (float)unit;

				// The hundreds digit moves only in the last 20 ft of each hundred. For example,
				// 5090 gives 50.9, whose fraction 0.9 becomes 1 − 0.1 ÷ 0.2 = 0.5.
				if (float1 >= 0.8)
				{
					float1 = (float)(1 - ((1 - float1) / (0.2f)));
				}
				else
				{
					float1 = 0.0f;
				}

				// Below 100 ft, this digit and every higher one hide their current value.
				if (alt < 100)
				{
					reelStart = true;
				}

				Rectangle numberBounds1 = new Rectangle(displayAltBounds.Right - (int)(3 * charSize.X) - 4, (int)(displayAltBounds.Center.Y - charSize.Y * 0.5f), 16, (int)charSize.Y);
				RenderReelNumber(rc, unit, float1, charSize, numberBounds1, reelStart, font22);
			}

			{
				// int floor
				double unit = Math.Floor(alt / 1000f);

				// float
				float float1 = (alt / 1000f) - (float)unit;

				// The thousands digit rolls only in the last 20 ft of each thousand, from the 0.98
				// fraction onward.
				if (float1 >= 0.98)
				{
					float1 = (float)(1 - ((1 - float1) / (0.02f)));
				}
				else
				{
					float1 = 0.0f;
				}

				Rectangle numberBounds1 = new Rectangle(displayAltBounds.Right - ((int)(4 * charSize.X)) - 6, (int)(displayAltBounds.Center.Y - charSize.Y * 0.5f), 16, (int)charSize.Y);
				RenderReelNumber(rc, unit, float1, charSize, numberBounds1, reelStart, font22);
			}

			{
				// int floor
				double unit = Math.Floor(alt / 10000f);

				// float
				float float1 = (alt / 10000f) - (float)unit;

				// The ten-thousands digit rolls only in the last 20 ft of each ten thousand, from
				// the 0.998 fraction onward.
				if (float1 >= 0.998)
				{
					float1 = (float)(1 - ((1 - float1) / (0.002f)));
				}
				else
				{
					float1 = 0.0f;
				}

				if (alt < 10000)
				{
					reelStart = true;
				}

				Rectangle numberBounds1 = new Rectangle(displayAltBounds.Right - ((int)(5 * charSize.X)) - 8, (int)(displayAltBounds.Center.Y - charSize.Y * 0.5f), 16, (int)charSize.Y);
				RenderReelNumber(rc, unit, float1, charSize, numberBounds1, reelStart, font22);

				// Below 10000 ft, the empty ten-thousands slot is filled with green diagonal
				// hatching rotated 60°.
				if (reelStart)
				{
					Rectangle numberBounds2 = new Rectangle(displayAltBounds.Right - ((int)(5 * charSize.X)) - 10, (int)(displayAltBounds.Center.Y - charSize.Y * 0.5f), 14, (int)charSize.Y);
					rc.PushClip(numberBounds2);
					rc.PushTranslation(numberBounds2.Center.X, numberBounds2.Center.Y);

					rc.PushRotation(MathHelper.ToRadians(60.0f));
					rc.BeginPath();
					for (int x = -20; x <= 20; x += 5)
					{
						rc.MoveTo(20, x);
						rc.LineTo(-20, x);
					}
					rc.Stroke(InstrumentUtils.GarminGreen, 2);
					rc.ClosePath(false);

					rc.Pop();
					rc.Pop();

					rc.Pop();
				}
			}
			rc.Pop();

			float target = 0;
			if (autopilotAltitudeTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotAltitudeTargetState, out target);
			}
			target = FlightSimUtils.ConvertMetersToFeet(target);

			// bug
			stringBuilder.Clear();
			// The target altitude is printed in whole feet above the tape, in magenta.
			stringBuilder.AppendDecimal((long)Math.Round(target), 0);
			rc.DrawString(stringBuilder, altimeterRect.X - 5, altimeterRect.Y - 35, altimeterRect.Width + 5, 35, font18, InstrumentUtils.BoeingMagenta, TextFormatFlags.Right | TextFormatFlags.CenterVertical);

			// Baro SET
			stringBuilder.Clear();
			stringBuilder.Append("STD");
			rc.DrawString(stringBuilder, altimeterRect.X, altimeterRect.Bottom, altimeterRect.Width, 35, font22, InstrumentUtils.GarminGreen, TextFormatFlags.CenterHorizontal | TextFormatFlags.CenterVertical);
		}

		/// <summary>
		/// Draws one rolling digit column. It draws the digits unit + i, wrapped into 0 to 9, each
		/// one row higher per step of i and shifted down by floating rows, so the column slides
		/// between digits. For example, unit 25 with floating 0.5 puts 5 half a row below centre
		/// and 6 half a row above it.
		/// </summary>
		private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font, int scale = 2)
		{
			int startX = -3;

			// size is a struct passed by value, so scaling the row height here does not change the
			// caller's value. A scale of 2 gives rows twice the character height.
			size.Y *= scale;

			// With reelStart set, drawing begins at i = 1. The current digit and the ones below it
			// are hidden, and only the next digit can roll in from above; for example, a leading
			// zero below 10000 ft is not shown.
			if (reelStart)
			{
				startX = 1;
			}

			for (int i = startX; i < 3; i++)
			{
				double digit = unit + i;
				digit %= 10;

				// Restores a negative remainder to 0 to 9. For example, unit 0 with i = −3 gives
				// −3, which becomes 7.
				if (digit < 0)
				{
					digit = 10 + digit;
				}

				rc.DrawString(digits[(int)digit], numberBounds.X, numberBounds.Center.Y - (size.Y * 0.5f) - (i * size.Y) + (size.Y * (float)floating), numberBounds.Width, size.Y, font, Color.White, TextFormatFlags.CenterHorizontal | TextFormatFlags.CenterVertical);
			}
		}

		/// <summary>
		/// Built on first use with the labels "00" to "80", keyed by the last two digits of 20-foot
		/// steps.
		/// </summary>
		private static Dictionary<int, StringBuilder> twentyDigits = null;

		/// <summary>
		/// Draws six rows of 20-foot labels centred on unit, which the caller passes as a multiple
		/// of 20. For example, 5040 gives startX = 4980 and rows 80, 00, 20, 40, 60, 80, with "40"
		/// on the centre row (i = 0).
		/// </summary>
		private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
		{
			if (twentyDigits == null)
			{
				twentyDigits = new Dictionary<int, StringBuilder>();
				twentyDigits.Add(0, new StringBuilder("00"));
				twentyDigits.Add(20, new StringBuilder("20"));
				twentyDigits.Add(40, new StringBuilder("40"));
				twentyDigits.Add(60, new StringBuilder("60"));
				twentyDigits.Add(80, new StringBuilder("80"));
			}

			int startX = 0;

			if (reelStart)
			{
				startX = 0;
			}

			// Rounds unit to a multiple of 20 and backs off three rows, so the third row drawn is
			// the current value.
			startX = (int)Math.Round(unit / 20.0f, MidpointRounding.AwayFromZero) * 20 - 60;

			float i = -3;
			for (int x = startX; x < startX + 120; x += 20)
			{
				// The last two digits select the label. A negative altitude gives a negative
				// remainder, and that row is left empty.
				int index = x;
				index %= 100;

				Rectangle bounds = new Rectangle(numberBounds.X - 2, (int)(numberBounds.Center.Y - (size.Y * 0.5f) - (i * size.Y) + (size.Y * (float)floating)), numberBounds.Width, (int)size.Y);

				if(index >= 0)
					rc.DrawString(twentyDigits[index], bounds.X, bounds.Y, bounds.Width, bounds.Height, font18, Color.White, TextFormatFlags.CenterHorizontal | TextFormatFlags.CenterVertical);

				i++;
			}
		}

		/// <summary>
		/// Draws the heading arc at the bottom of the flight page. It is a 224 px radius dial
		/// centred at (338, 873), clipped to a 125 px band at its top, showing about 70° of heading
		/// spread by 1.5 so that it covers about 105° of arc, with the heading bug, the heading
		/// text and the course line.
		/// </summary>
		private static void RenderPFDCompass(ref State state, RenderingContext rc)
		{

			int radius = 112 * 2;
			float gpsDesiredTrack = 0;
			float gpsCrossTrackDistance = 0;
			float gpsBearing = 0;
			double waypointLongitude = 0;
			double waypointLatitude = 0;
			double waypointAltitude = 0;
			string nextWaypointName = String.Empty;
			float course = 0;
			double distanceToNextDest = 0;
			// The heading stays in radians until it is converted to degrees for the dial maths.
			float aircraftHeading = (float)MathHelperD.ToRadians(0);
			float ete = 0;
			float navBearing = 0;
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
			if (headingState != StateHandle.Invalid)
			{
				StateManager.GetValue(headingState, out aircraftHeading);
			}
			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out course);
				course = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(course)));
			}

			// Same source choice as RenderCompass: the GPS handles when NavSource is GPS, the nav
			// 1 handles otherwise.
			if (state.NavSource == NavSource.GPS)
			{
				if (gpsDesiredTrackState != StateHandle.Invalid)
				{
					StateManager.GetValue(gpsDistanceToNextState, out distanceToNextDest);

					StateManager.GetValue(gpsDesiredTrackState, out gpsDesiredTrack);
					StateManager.GetValue(gpsCrossTrackDistanceState, out gpsCrossTrackDistance);
					StateManager.GetValue(gpsETEToNextState, out ete);
					StateManager.GetValue(flightPlanNextWptNameState, out nextWaypointName);

					StateManager.GetValue(gpsAltitudeState, out waypointAltitude);
					StateManager.GetValue(gpsLongitudeState, out waypointLongitude);
					StateManager.GetValue(gpsLatitudeState, out waypointLatitude);
					gpsBearing = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(aircraftLatitude, aircraftLongitude, waypointLatitude, waypointLongitude)));
				}
			}
			else
			{
				if (nav1CourseState != StateHandle.Invalid)
				{
					StateManager.GetValue(nav1DistanceState, out distanceToNextDest);

					StateManager.GetValue(nav1CourseState, out gpsDesiredTrack);
					StateManager.GetValue(nav1AltitudeState, out waypointAltitude);
					StateManager.GetValue(nav1LongitudeState, out waypointLongitude);
					StateManager.GetValue(nav1LatitudeState, out waypointLatitude);
					StateManager.GetValue(nav1NameState, out nextWaypointName);
					StateManager.GetValue(nav1LocalizerAngleState, out navBearing);
					gpsDesiredTrack = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(gpsDesiredTrack)));
					gpsBearing = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)Geodesy.Bearing(aircraftLatitude, aircraftLongitude, waypointLatitude, waypointLongitude)));
				}
			}


			int xOff = 338;
			int yOrigin = 873;

			// The clip starts 25 px above the top of the dial, so the pointer triangle above the
			// dial is drawn as well.
			Rectangle compassBounds = new Rectangle(xOff - radius, yOrigin - radius - 25, radius * 2, (int)(125));
			rc.PushClip(compassBounds);

			Color green = Color.White;

			// Pointer.
			rc.PushTranslation(xOff, yOrigin - radius);
			rc.BeginPath();
			rc.AddTriangle(0, 0,
				-12, -24,
				12, -24);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);
			rc.Pop();

			// Compass
			rc.PushTranslation(xOff, yOrigin);
			// Rotates by −90°, so angle 0 (pointing right) now points up and the current heading
			// lands at the top.
			rc.PushRotation((float)MathHelperD.ToRadians(-90));
			rc.FillCircle(0, 0, radius, new Color(69, 69, 85));

			double heading = MathHelperD.ToDegrees(aircraftHeading);

			// 70° arc
			double chunk = heading - 35;
			double max = heading + 35;

			// Widens the visible range by 1° and snaps it to multiples of 5. For example, heading
			// 100 gives 65 to 135, which becomes 60 to 140.
			double minChunk = Math.Floor((chunk - 1) / 5.0f) * 5.0f;
			double maxChunk = Math.Ceiling((max + 1) / 5.0f) * 5.0f;

			rc.BeginPath();
			for (double i = minChunk; i <= maxChunk; i += 5.0f)
			{
				// Offsets from the heading are spread by 1.5. For example, 110° with heading 100°
				// lands 15° right of the top.
				float angle = MathHelper.ToRadians((float)((i - heading) * 1.5f));
				var cosValue = Math.Cos(angle);
				var sinValue = Math.Sin(angle);

				float origX = (float)(0 + (cosValue * radius));
				float origY = (float)(0 + (sinValue * radius));

				float x2 = (float)(0 + (cosValue * (radius - 5)));
				float y2 = (float)(0 + (sinValue * (radius - 5)));

				float x3 = (float)(0 + (cosValue * (radius - 15)));
				float y3 = (float)(0 + (sinValue * (radius - 15)));

				// Ticks at 10° and 30° are 15 px long, and 5° ticks are 5 px long.
				if (i % 30 == 0)
				{
					rc.MoveTo(origX, origY);
					rc.LineTo(x3, y3);
				}
				else if (i % 10 == 0)
				{
					rc.MoveTo(origX, origY);
					rc.LineTo(x3, y3);
				}
				else if (i % 5 == 0)
				{
					rc.MoveTo(origX, origY);
					rc.LineTo(x2, y2);
				}
			}
			rc.Stroke(green, 2);
			rc.ClosePath(false);

			for (double i = minChunk; i <= maxChunk; i += 5.0f)
			{
				stringBuilder.Clear();
				int originFont = font12;
				if (i % 10 == 0)
				{
					if (i % 30 == 0)
					{
						originFont = font16;
					}

					// Labels wrap into 1 to 360 and show tens of degrees, so 0° and 360° print
					// "36" and −10° prints "35". Labels at multiples of 30 use the larger font.
					double offsetI = i < 0 ? 360 + i : i;
					offsetI %= 360;
					if (offsetI == 0)
					{
						offsetI = 360;
					}
					stringBuilder.AppendDecimal((long)(offsetI / 10), 0);

					Vector2 textBounds = rc.MeasureString(originFont, stringBuilder);

					double delta = i - heading;

					rc.PushSnapImageToGrid(false);
					// The +90° cancels the earlier −90° rotation, so the label is moved straight
					// outward at its spread angle.
					rc.PushRotation(MathHelper.ToRadians((float)delta * 1.5f + 90));
					rc.PushTranslation(0, -(radius - textBounds.Y * 1.4f));
					rc.PushTranslation(-textBounds.X * 0.5f, -textBounds.Y * 0.5f);
					rc.DrawString(stringBuilder, 0, 0, originFont, green);
					rc.Pop();
					rc.Pop();
					rc.Pop();
					rc.Pop();
				}
			}
			// Releases the −90° rotation. The bug and course line below are drawn from the dial
			// centre with upright coordinates.
			rc.Pop();

			if (gpsDesiredTrackState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out course);
				course = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(course)));
			}

			float target = 0;
			if (autopilotHeadingTargetState != StateHandle.Invalid)
			{
				StateManager.GetValue(autopilotHeadingTargetState, out target);
			}

			// The bug angle is the target minus the heading, spread by 1.5 like the ticks. For
			// example, a target of 110° with heading 100° gives 15°.
			var turnAngle = MathHelper.ToRadians((float)(MathHelper.ToDegrees(target) - heading) * 1.5f);

			// TARGET HDG
			rc.PushRotation(turnAngle);
			rc.PushTranslation(0, -radius);
			InstrumentUtils.RenderBug(rc, 0, 0, 0, InstrumentUtils.BoeingMagenta, 1.5f, true, 2);
			rc.Pop();
			rc.Pop();

			stringBuilder.Clear();
			// The target text is truncated to whole degrees, with 360 shown as 0.
			long dgb = (long)MathHelper.ToDegrees(target);
			if (dgb == 360)
			{
				dgb = 0;
			}
			stringBuilder.AppendDecimal(dgb, 3);
			rc.DrawString(stringBuilder, -100, (-radius + 72), 75, 25, font18, InstrumentUtils.BoeingMagenta, TextFormatFlags.Right | TextFormatFlags.CenterVertical);

			stringBuilder.Clear();
			stringBuilder.Append("H");
			rc.DrawString(stringBuilder, -100, (-radius + 72), 88, 25, font14, InstrumentUtils.BoeingMagenta, TextFormatFlags.Right | TextFormatFlags.Bottom);

			stringBuilder.Clear();
			stringBuilder.Append("MAG");
			rc.DrawString(stringBuilder, 0, (-radius + 72), 95, 25, font14, InstrumentUtils.GarminGreen, TextFormatFlags.Right | TextFormatFlags.Bottom);

			course = 0;
			if (courseState != StateHandle.Invalid)
			{
				StateManager.GetValue(courseState, out course);
				course = MathHelper.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading(MathHelper.ToDegrees(course)));
			}

			// The course line uses the same 1.5 spread, based on the magnetic course.
			turnAngle = MathHelper.ToRadians((float)(MathHelper.ToDegrees(course) - heading) * 1.5f);

			// COURSE CDI
			rc.PushRotation(turnAngle);
			rc.PushTranslation(0, -radius);
			// The line runs from the dial edge to the centre, with a crossbar a quarter of the way
			// in.
			rc.BeginPath();
			rc.MoveTo(0, 0);
			rc.LineTo(0, radius);

			rc.MoveTo(-10, radius * 0.25f);
			rc.LineTo(10, radius * 0.25f);
			rc.Stroke(Color.White, 2);
			rc.ClosePath(false);
			rc.Pop();
			rc.Pop();

			// Releases the dial translation and the compass clip.
			rc.Pop();
			rc.Pop();
		}

		private static float ConvertToAngle(float headingDeg, float startAngle, float v)
		{
			return 0;
		}
		#endregion

		/// <summary>
		/// Sets every shared handle back to Invalid, so the next Update for any instance resolves
		/// them again. The handle argument is not read, and per-instance keys, fonts, the mask and
		/// the nav source arrays are left as they are; the nav arrays are reassigned when Update
		/// repeats its lookup.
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
