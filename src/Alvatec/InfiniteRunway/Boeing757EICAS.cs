/*
 * Drives one or more engine-indication displays from simulator state. Create registers each
 * instance's on, isbooted and page states and resolves its power-wire handles. Update reads those
 * states, decides power from wire voltage and advances a boot timer. Render then draws either a
 * boot message or the page selected by the page state. Per-instance data lives in a fixed array
 * indexed by the instrument handle, while the aircraft state handles, fonts, gauge settings and
 * text buffer are static and shared by every instance. Update needs to run before Render, because
 * it loads the fonts, resolves the shared handles and sets the power flag that Render checks.
 */
using System;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Every public method takes the InstrumentHandle that selects the slot in states. All other
	/// fields are static, so all instances share them.
	/// </summary>
	public static class Boeing757EICAS
	{
		#region Instance States
		/// <summary>
		/// These are StateManager handles and all start as Invalid. Several draw paths compare a
		/// handle with Invalid and, if so, fall back to zero or skip a section. A handle left
		/// unresolved therefore blanks or zeroes only part of the display.
		/// </summary>
		private static StateHandle localTimeState = StateHandle.Invalid;
		private static StateHandle pitchState = StateHandle.Invalid;
		private static StateHandle airspeedState = StateHandle.Invalid;
		private static StateHandle courseState = StateHandle.Invalid;
		private static StateHandle groundspeedState = StateHandle.Invalid;
		private static StateHandle altitudeState = StateHandle.Invalid;
		private static StateHandle altitudeAGLState = StateHandle.Invalid;
		private static StateHandle verticalSpeedState = StateHandle.Invalid;
		private static StateHandle turnRateState = StateHandle.Invalid;
		private static StateHandle headingState = StateHandle.Invalid;
		private static StateHandle trueAirspeedState = StateHandle.Invalid;
		private static StateHandle oatState = StateHandle.Invalid;
		private static StateHandle machSpeedState = StateHandle.Invalid;
		private static StateHandle flapsState = StateHandle.Invalid;
		private static StateHandle flapsStopsState = StateHandle.Invalid;
		private static StateHandle flapsAngleState = StateHandle.Invalid;
		/// <summary>
		/// Holds one angle per flap stop. It is filled once when Update resolves the handles, with
		/// its length taken from the stops value read at that moment.
		/// </summary>
		private static float[] flapsAngles = new float[0];
		private static StateHandle apuRPMState = StateHandle.Invalid;
		private static StateHandle apuState = StateHandle.Invalid;
		private static StateHandle spoilersState = StateHandle.Invalid;
		private static StateHandle isOnGroundState = StateHandle.Invalid;
		private static StateHandle isOnRunwayState = StateHandle.Invalid;
		private static StateHandle seatbeltSignState = StateHandle.Invalid;
		private static StateHandle noSmokingSignState = StateHandle.Invalid;
		private static StateHandle strobeLightState = StateHandle.Invalid;
		private static StateHandle landingLightState = StateHandle.Invalid;
		private static StateHandle parkingBrakeState = StateHandle.Invalid;
		private static StateHandle airspeedChangeRateState = StateHandle.Invalid;
		private static StateHandle landingGearState = StateHandle.Invalid;
		private static StateHandle landingGearLeverState = StateHandle.Invalid;

		private static StateHandle totalFuelRemainingState = StateHandle.Invalid;
		/// <summary>
		/// Holds five engine fuel-flow handles, where index i maps to
		/// aircraft/0/systems/engines/i/fuel_flow. The lower page reads only indices 0 and 1.
		/// </summary>
		private static StateHandle[] fuelFlowState = new StateHandle[]
		{
			StateHandle.Invalid,
			StateHandle.Invalid,
			StateHandle.Invalid,
			StateHandle.Invalid,
			StateHandle.Invalid,
		};
		/// <summary>
		/// Holds three tank handles, where index i maps to
		/// aircraft/0/systems/fuel/tank/i/fuel_remaining.
		/// </summary>
		private static StateHandle[] fuelTankRemainingState = new StateHandle[]
		{
			StateHandle.Invalid,
			StateHandle.Invalid,
			StateHandle.Invalid
		};
		private static StateHandle engine1N1State = StateHandle.Invalid;
		private static StateHandle engine2N1State = StateHandle.Invalid;
		private static StateHandle engine1TargetN1State = StateHandle.Invalid;
		private static StateHandle engine2TargetN1State = StateHandle.Invalid;
		private static StateHandle engine1EGTState = StateHandle.Invalid;
		private static StateHandle engine2EGTState = StateHandle.Invalid;
		private static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
		private static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
		private static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
		private static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
		private static StateHandle autopilotOnState = StateHandle.Invalid;
		private static StateHandle autopilotSpeedTargetState = StateHandle.Invalid;
		private static StateHandle autopilotSpeedOnState = StateHandle.Invalid;
		private static StateHandle autopilotNavOnState = StateHandle.Invalid;
		private static StateHandle gpsDistanceToNextState = StateHandle.Invalid;
		private static StateHandle gpsDesiredTrackState = StateHandle.Invalid;
		private static StateHandle gpsCrossTrackDistanceState = StateHandle.Invalid;
		private static StateHandle gpsNameState = StateHandle.Invalid;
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
		private static StateHandle rollState = StateHandle.Invalid;
		private static StateHandle rudderState = StateHandle.Invalid;
		/// <summary>
		/// Holds the data for one instance. Methods reach it through ref into the states array, so
		/// their writes land in the array element and not in a copy of the struct.
		/// </summary>
		private struct State
		{
			/// <summary>
			/// This is the prefix under which Create registers the three per-instance states. It is
			/// kept so that Destroy can rebuild the same names and unregister them.
			/// </summary>
			public string Name;
			public bool IsOn;
			/// <summary>
			/// Counts seconds since power came on. Render shows the boot screen while this value is
			/// below 7. CheckPowerStatus pins it to float.MaxValue while IsBooted is set, which
			/// skips the boot screen.
			/// </summary>
			public double BootTime;
			public bool IsBooted;
			/// <summary>
			/// Selects what Render draws: 0 draws the upper engine page, 1 or 2 draws the lower
			/// page, and any other value leaves just the background.
			/// </summary>
			public int Page;

			/// <summary>
			/// These handles point at the instance's own registered states. Update reads them at
			/// its start and writes IsOn and IsBooted back after the power check.
			/// </summary>
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle PageState;

			/// <summary>
			/// There is one handle per input wire, in the same order as the inputs array given to
			/// Create.
			/// </summary>
			public StateHandle[] InputVoltageHandle { get; internal set; }
			public StateHandle[] InputAmpDrawHandle { get; internal set; }
			public float AmpDraw { get; internal set; }
			public float Voltage { get; internal set; }
		};
		#endregion

		/// <summary>
		/// Has 2048 slots indexed by (int)handle, so a handle outside 0..2047 throws
		/// IndexOutOfRangeException. Destroy unregisters a slot's states but leaves the slot's
		/// fields as they were.
		/// </summary>
		private static State[] states = new State[2048];
		private enum Status
		{
			Off = 0,
			Booting = 1,
			On = 2,
		}

		/// <summary>
		/// This buffer is shared by every draw method. Each use starts with Clear, so no text
		/// carries over from one gauge or instance to the next.
		/// </summary>
		private static StringBuilder stringBuilder = new StringBuilder();
		/// <summary>
		/// These fields hold font ids from rc.GetFont, all loaded as B612-Regular at the size given
		/// by the trailing number. A value of 0 means not yet loaded, and Update tests only the
		/// 6-point field for this.
		/// </summary>
		private static int fontDejaVuSansCondensedBold6;
		private static int fontDejaVuSansCondensedBold12;
		private static int fontDejaVuSansCondensedBold13;
		private static int fontDejaVuSansCondensedBold14;
		private static int fontDejaVuSansCondensedBold18;
		private static int fontDejaVuSansCondensedBold22;
		/// <summary>
		/// These gauge settings are shared by both engines' gauges. Draw methods set Value and
		/// BlueDot just before each DrawGauge call, so each assignment must stay directly ahead of
		/// the call that uses it.
		/// </summary>
		private static CircularGaugeInfo n1Info;
		private static CircularGaugeInfo egtInfo;
		private static CircularGaugeInfo fuelFlowInfo;

		/// <summary>
		/// Sets starting gauge settings. DrawUpperScreen and DrawLowerScreen overwrite most of
		/// these fields on every draw. DrawUpperScreen leaves egtInfo's StartValues and EndValues
		/// alone, so the 0–900 and 900–1000 arcs set here are the ones drawn on the EGT gauges.
		/// </summary>
		static Boeing757EICAS()
		{
			n1Info = new CircularGaugeInfo()
			{
				Colors = new Microsoft.Xna.Framework.Color[] { Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Yellow, Microsoft.Xna.Framework.Color.Red },
				StartValues = new float[] { 0, 100, 110 },
				EndValues = new float[] { 100, 110, 120 },
				Ticks = new float[] { 50, 60, 70, 80, 90, 100, 110, 120 },
				Labels = new float[] { 50, 100 },
				MinValue = 0,
				MaxValue = 120,
				StartAngle = 130,
				EndAngle = 350,
				Precision = 1,
			};
			egtInfo = new CircularGaugeInfo()
			{
				Colors = new Microsoft.Xna.Framework.Color[] { Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Red },
				StartValues = new float[] { 0, 900 },
				EndValues = new float[] { 900, 1000 },
				Ticks = new float[] { 0, 600, 1000 },
				Labels = new float[] { },
				MinValue = 0,
				MaxValue = 1000,
				StartAngle = 180,
				EndAngle = 360,
				Precision = 1,
			};

			fuelFlowInfo = new CircularGaugeInfo()
			{
				Colors = new Microsoft.Xna.Framework.Color[] { Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Red },
				StartValues = new float[] { 0, 900 },
				EndValues = new float[] { 900, 1000 },
				Ticks = new float[] { 0, 600, 1000 },
				Labels = new float[] { },
				MinValue = 0,
				MaxValue = 1000,
				StartAngle = 180,
				EndAngle = 360,
				Precision = 1,
			};
		}

		/// <summary>
		/// Unregisters the instance's three states by rebuilding their names from the stored
		/// prefix, then resets the shared handles to Invalid. Because those handles are static,
		/// this affects every instance. The next Update of any instance finds gpsNameState Invalid
		/// and resolves them all again.
		/// </summary>
		public static void Destroy(InstrumentHandle handle)
		{
			string prefix = states[(int)handle].Name;
			StateManager.Unregister(prefix + "/on");
			StateManager.Unregister(prefix + "/isbooted");
			StateManager.Unregister(prefix + "/page");

			localTimeState = StateHandle.Invalid;
			pitchState = StateHandle.Invalid;
			airspeedState = StateHandle.Invalid;
			courseState = StateHandle.Invalid;
			groundspeedState = StateHandle.Invalid;
			altitudeState = StateHandle.Invalid;
			altitudeAGLState = StateHandle.Invalid;
			verticalSpeedState = StateHandle.Invalid;
			turnRateState = StateHandle.Invalid;
			headingState = StateHandle.Invalid;
			trueAirspeedState = StateHandle.Invalid;
			oatState = StateHandle.Invalid;
			machSpeedState = StateHandle.Invalid;
			flapsState = StateHandle.Invalid;
			flapsStopsState = StateHandle.Invalid;
			flapsAngleState = StateHandle.Invalid;
			spoilersState = StateHandle.Invalid;
			isOnGroundState = StateHandle.Invalid;
			isOnRunwayState = StateHandle.Invalid;
			seatbeltSignState = StateHandle.Invalid;
			noSmokingSignState = StateHandle.Invalid;
			strobeLightState = StateHandle.Invalid;
			landingLightState = StateHandle.Invalid;
			parkingBrakeState = StateHandle.Invalid;
			airspeedChangeRateState = StateHandle.Invalid;
			totalFuelRemainingState = StateHandle.Invalid;
			engine1N1State = StateHandle.Invalid;
			engine2N1State = StateHandle.Invalid;
			engine1TargetN1State = StateHandle.Invalid;
			engine2TargetN1State = StateHandle.Invalid;
			engine1EGTState = StateHandle.Invalid;
			engine2EGTState = StateHandle.Invalid;
			// Both arrays are replaced with fresh Invalid-filled arrays of the same lengths. The
			// resolve loops in Update size themselves from these lengths.
			fuelFlowState = new StateHandle[]
			{
				StateHandle.Invalid,
				StateHandle.Invalid,
				StateHandle.Invalid,
				StateHandle.Invalid,
				StateHandle.Invalid,
			};
			fuelTankRemainingState = new StateHandle[]
			{
				StateHandle.Invalid,
				StateHandle.Invalid,
				StateHandle.Invalid
			};
			autopilotAltitudeTargetState = StateHandle.Invalid;
			autopilotHeadingTargetState = StateHandle.Invalid;
			autopilotHeadingOnState = StateHandle.Invalid;
			autopilotAltitudeOnState = StateHandle.Invalid;
			autopilotOnState = StateHandle.Invalid;
			autopilotSpeedTargetState = StateHandle.Invalid;
			autopilotSpeedOnState = StateHandle.Invalid;
			autopilotNavOnState = StateHandle.Invalid;
			gpsDistanceToNextState = StateHandle.Invalid;
			gpsDesiredTrackState = StateHandle.Invalid;
			gpsCrossTrackDistanceState = StateHandle.Invalid;
			gpsNameState = StateHandle.Invalid;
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
			apuRPMState = StateHandle.Invalid;
			apuState = StateHandle.Invalid;
			pitchState = StateHandle.Invalid;
			rollState = StateHandle.Invalid;
			rudderState = StateHandle.Invalid;
		}

		/// <summary>
		/// Stores the name and registers on and isbooted (both false) and page (0) under it. It
		/// then resolves a voltage and an amp_draw handle for each input wire name. inputs must not
		/// be null, since its Length is read. An empty array gives an instance whose highest
		/// voltage stays 0, so it can never power on.
		/// </summary>
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{
			states[(int)handle].Name = name;
			states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
			states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
			states[(int)handle].PageState = StateManager.Register<int>(name + "/page", 0);
			
			// The arrays are sized to inputs so that CheckPowerStatus reads exactly one voltage
			// handle per wire.
			states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
			states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
			for (int i = 0; i < inputs.Length; i++)
			{
				string wireState = inputs[i];
				states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(wireState + "/voltage");
				states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(wireState + "/amp_draw");
			}
		}

		/// <summary>
		/// Resolves the shared handles and fonts when needed, then refreshes this instance's power
		/// and boot state. It draws nothing, even though it receives a RenderingContext.
		/// </summary>
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			// gpsNameState acts as the flag for the whole block. It is Invalid before the first
			// Update and after Destroy, and it is assigned inside the block along with the other
			// handles.
			if(gpsNameState == StateHandle.Invalid)
			{
				airspeedState = StateManager.GetHandle("aircraft/0/indicated_airspeed");
				courseState = StateManager.GetHandle("aircraft/0/course");
				groundspeedState = StateManager.GetHandle("aircraft/0/groundspeed");
				trueAirspeedState = StateManager.GetHandle("aircraft/0/true_airspeed");
				altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
				altitudeAGLState = StateManager.GetHandle("aircraft/0/altitude_agl");
				verticalSpeedState = StateManager.GetHandle("aircraft/0/vertical_speed");
				turnRateState = StateManager.GetHandle("aircraft/0/turn_rate");
				headingState = StateManager.GetHandle("aircraft/0/heading_magnetic");
				oatState = StateManager.GetHandle("aircraft/0/oat");
				machSpeedState = StateManager.GetHandle("aircraft/0/mach_speed");
				spoilersState = StateManager.GetHandle("aircraft/0/systems/spoilers/state");
				isOnGroundState = StateManager.GetHandle("aircraft/0/is_on_ground");
				isOnRunwayState = StateManager.GetHandle("aircraft/0/is_on_runway");
				seatbeltSignState = StateManager.GetHandle("aircraft/0/systems/signs/seatbelt");
				noSmokingSignState = StateManager.GetHandle("aircraft/0/systems/signs/no_smoking");
				strobeLightState = StateManager.GetHandle("aircraft/0/systems/electrical_switch/strobe_lights_switch/state");
				landingLightState = StateManager.GetHandle("aircraft/0/systems/electrical_switch/landing_lights_switch/state");
				parkingBrakeState = StateManager.GetHandle("aircraft/0/systems/parking_brake/state");
				airspeedChangeRateState = StateManager.GetHandle("aircraft/0/airspeed_change_rate");
				flapsStopsState = StateManager.GetHandle("aircraft/0/configuration/flaps/stops");
				flapsState = StateManager.GetHandle("aircraft/0/systems/flaps/state");
				flapsAngleState = StateManager.GetHandle("aircraft/0/systems/flaps/left_flap_angle");
				apuRPMState = StateManager.GetHandle("aircraft/0/systems/apu/apu/rpm");
				apuState = StateManager.GetHandle("aircraft/0/systems/apu/apu/state");

				// The flap stop count is read once here. Angles are then loaded from
				// configuration/flaps/{i}/angle for i from 0 to count−1, so 4 stops load indices
				// 0..3. A count of 0 leaves an empty array.
				int flapCount = 0;
				StateManager.GetValue(flapsStopsState, out flapCount);

				flapsAngles = new float[flapCount];
				for(int i = 0; i < flapCount; i++)
				{
					StateManager.GetValue(StateManager.GetHandle(string.Format("aircraft/0/configuration/flaps/{0}/angle", i)), out flapsAngles[i]);
				}

				totalFuelRemainingState = StateManager.GetHandle("aircraft/0/systems/fuel/fuel_remaining");
				string stateRoot = "aircraft/0/systems/engines/";
				// Builds engine names engines/0 through engines/4 from the array length.
				for(int i = 0; i < fuelFlowState.Length; i++)
				{
					string engineState = stateRoot + i;
					fuelFlowState[i] = StateManager.GetHandle(engineState + "/fuel_flow");
				}
				stateRoot = "aircraft/0/systems/fuel/tank/";
				for(int i = 0; i < fuelTankRemainingState.Length; i++)
				{
					string tankStateRoot = stateRoot + i;
					fuelTankRemainingState[i] = StateManager.GetHandle(tankStateRoot + "/fuel_remaining");
				}
				localTimeState = StateManager.GetHandle("simulator/time_local");
				engine1N1State = StateManager.GetHandle("aircraft/0/systems/engines/0/n1");
				engine2N1State = StateManager.GetHandle("aircraft/0/systems/engines/1/n1");
				engine1TargetN1State = StateManager.GetHandle("aircraft/0/systems/engines/0/n1_target");
				engine2TargetN1State = StateManager.GetHandle("aircraft/0/systems/engines/1/n1_target");
				engine1EGTState = StateManager.GetHandle("aircraft/0/systems/engines/0/egt");
				engine2EGTState = StateManager.GetHandle("aircraft/0/systems/engines/1/egt");
				autopilotAltitudeTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/target");
				autopilotHeadingTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/target");
				autopilotSpeedTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/target");
				autopilotAltitudeOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/on");
				autopilotHeadingOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/on");
				autopilotSpeedOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/on");
				autopilotNavOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/nav/on");
				autopilotOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/on");

				gpsDesiredTrackState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/desired_track");
				gpsCrossTrackDistanceState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/xtrack_distance");
				gpsNameState = StateManager.GetHandle("aircraft/0/systems/nav_sources/gps/next_waypoint_name");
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

				// The pitch, roll and yaw axis handles are only resolved when not replaying.
				// During a replay they stay Invalid, and the control-surface diagrams draw all
				// three pointers at a value of 0.
				if (InfiniteRunwayCore.Instance.ReplayManager.PlayState != PlayState.Replay)
				{
					pitchState = StateManager.GetHandle("aircraft/0/systems/axes/pitch");
					rollState = StateManager.GetHandle("aircraft/0/systems/axes/roll");
					rudderState = StateManager.GetHandle("aircraft/0/systems/axes/yaw");
				}
			}

			// Fonts are loaded here because GetFont needs the RenderingContext passed in. The
			// 6-point id doubles as the loaded flag.
			if (fontDejaVuSansCondensedBold6 == 0)
			{
				fontDejaVuSansCondensedBold6 = rc.GetFont("B612-Regular", 6);
				fontDejaVuSansCondensedBold12 = rc.GetFont("B612-Regular", 12);
				fontDejaVuSansCondensedBold13 = rc.GetFont("B612-Regular", 13);
				fontDejaVuSansCondensedBold14 = rc.GetFont("B612-Regular", 14);
				fontDejaVuSansCondensedBold18 = rc.GetFont("B612-Regular", 18);
				fontDejaVuSansCondensedBold22 = rc.GetFont("B612-Regular", 22);
			}

			// Takes a ref so that the out parameters below and CheckPowerStatus write into the
			// array slot itself.
			ref State state = ref states[(int)handle];
			// Reading the registered states first picks up any value written to them since the
			// last call, such as a page change.
			StateManager.GetValue(state.IsOnState, out state.IsOn);
			StateManager.GetValue(state.IsBootedState, out state.IsBooted);
			StateManager.GetValue(state.PageState, out state.Page);
			// CheckPowerStatus may flip IsOn, clear IsBooted and reset or pin BootTime. IsOn is
			// written back so other readers of the on state see the power decision.
			CheckPowerStatus(ref state);
			StateManager.SetValue(state.IsOnState, state.IsOn);

			// While unpowered, this clears the booted flag and the timer, so the next power-up
			// starts the boot sequence from 0.
			if (!states[(int)handle].IsOn)
			{
				state.IsBooted = false;
				state.BootTime = 0;
				StateManager.SetValue(state.IsBootedState, state.IsBooted);
				return;
			}

			// While powered, the timer accumulates the frame's elapsed seconds. Render adds to the
			// same timer.
			state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
		}

		/// <summary>
		/// Draws one frame for the instance. Nothing is drawn while unpowered, the boot screen is
		/// drawn during the first seven seconds of BootTime, and the selected page is drawn after
		/// that.
		/// </summary>
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
			ref State state = ref states[(int)handle];
			// An unpowered instance draws nothing, not even the background.
			if (!states[(int)handle].IsOn)
				return;

			// Lays out the boot timeline. From 0 to 2 seconds only the background is shown, from 2
			// to 7 seconds the initializing message is added, and from 7 seconds onward the page
			// is drawn. For example, a BootTime of 3.5 shows the message.
			state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
			double newTime = state.BootTime;
			if (newTime < 7)
			{
				rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor, 0);
				if (newTime > 2)
					rc.DrawString("EICAS Initializing\n\nPlease wait...", 0, 0, width, height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
				return;
			}

			rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor, 0);

			// Pages 1 and 2 both draw the lower screen. Any other value outside 0..2 leaves only
			// the cleared background.
			switch(state.Page)
			{
				case 0:
					DrawUpperScreen(ref state, rc, gameTime, width, height);
					break;
				case 1:
					DrawLowerScreen(ref state, rc, gameTime, width, height);
					break;
				case 2:
					DrawLowerScreen(ref state, rc, gameTime, width, height);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Draws a STATUS header at fixed coordinates, independent of width and height. Below it
		/// goes a horizontal rule at y 50 from x 417 to 563 and a vertical divider at x 487 from y
		/// 65 to 488.
		/// </summary>
		private static void DrawStatusPage(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			rc.BeginPath();
				rc.MoveTo(417, 50);
				rc.LineTo(563, 50);
				rc.MoveTo(487, 65);
				rc.LineTo(487, 488);
				rc.Stroke(Microsoft.Xna.Framework.Color.LightGray, 3);
			rc.ClosePath(false);
			rc.DrawString("STATUS", 417, 13, 140, 29, fontDejaVuSansCondensedBold22, Microsoft.Xna.Framework.Color.LightGray, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
		}

		/// <summary>
		/// Takes the highest voltage across the input wires and treats the instance as on when that
		/// voltage is strictly above 23. For example, wires at 0 and 28 give 28 and the instance is
		/// on, while exactly 23 leaves it off.
		/// </summary>
		private static void CheckPowerStatus(ref State state)
		{
			bool newIsOn = false;

			float voltage = 0;
			for (int i = 0; i < state.InputVoltageHandle.Length; i++)
			{
				StateManager.GetValue(state.InputVoltageHandle[i], out float newVoltage);
				voltage = System.Math.Max(newVoltage, voltage);
			}
			state.Voltage = voltage;

			if (state.Voltage > 23)
				newIsOn = true;

			if (!newIsOn)
			{
				state.IsOn = false;
				state.IsBooted = false;
			}
			else
			{
				// The timer is reset only on an off-to-on transition. An instance that stays
				// powered keeps accumulating from where it was.
				if (!state.IsOn)
				{
					state.BootTime = 0;
					state.IsOn = true;
				}
				state.AmpDraw = 2;
			}

			// A booted instance has BootTime pinned to float.MaxValue on every call, so Render's
			// 7-second check fails and the pages draw at once. Adding frame time to it keeps it
			// far above 7.
			if (state.IsBooted)
				state.BootTime = float.MaxValue;
		}

		/// <summary>
		/// Draws two fuel-flow gauges in the third gauge row, plus a control-surface diagram in a
		/// 254-pixel column at the left. The diagram shows left and right aileron, rudder and
		/// elevator pointers.
		/// </summary>
		private static void DrawLowerScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			int y = 32;
			int y2 = 150;
			int offset = 165;
			
			// Adding the row offset twice moves the gauges to the third row, where y becomes
			// 32+165+165 = 362 and y2 becomes 150+330 = 480.
			y += offset;
			y2 += offset;

			y += offset;
			y2 += offset;

			// Configures a scale from 0 to 27 thousand over 200 degrees. It has one 0–27 arc and
			// one zero-length 27–27 arc. Ticks is empty, so RenderCircularScale never indexes
			// Colors.
			fuelFlowInfo.Colors = new Color[]{ Color.White, Color.White };
			fuelFlowInfo.Ticks = new float[] { };
			fuelFlowInfo.StartValues = new float[] { 0, 27 };
			fuelFlowInfo.EndValues = new float[] { 27, 27 };
			fuelFlowInfo.Labels = new float[0];
			fuelFlowInfo.MinValue = 0;
			fuelFlowInfo.MaxValue = 27;
			fuelFlowInfo.StartAngle = 0;
			fuelFlowInfo.EndAngle = 200;
			fuelFlowInfo.Precision = 1;

			StateManager.GetValue(fuelFlowState[0], out float fuelFlow1Lbs);
			StateManager.GetValue(fuelFlowState[1], out float fuelFlow2Lbs);

			// The kilogram value is converted by FlightSimUtils.ConvertKgsToLbs and divided by
			// 1000 to fit the 0–27 scale. A converted 11,000 reads as 11.0 and puts the needle at
			// 11/27 of the 200-degree span, about 81.5 degrees, less the 1-degree needle offset.
			fuelFlowInfo.Value = (float)FlightSimUtils.ConvertKgsToLbs(fuelFlow1Lbs) / 1000f;
			Rectangle instrumentBounds = new Rectangle(380, y, 144, 144);
			DrawGauge(rc, gameTime, instrumentBounds, fuelFlowInfo);

			fuelFlowInfo.Value = (float)FlightSimUtils.ConvertKgsToLbs(fuelFlow2Lbs) / 1000f;
			instrumentBounds = new Rectangle(580, y, 144, 144);
			DrawGauge(rc, gameTime, instrumentBounds, fuelFlowInfo);

			Rectangle titleRect = new Rectangle(380, y2, 344, 40);
			stringBuilder.Clear().Append("FF");
			rc.DrawString(stringBuilder, ref titleRect, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, VerticalAlignment.Center, HorizontalAlignment.Center);

			// Overwriting width pins the diagram to a 254-wide column regardless of the instrument
			// width, which puts center.X at 127. center.Y is height/2 with integer division.
			width = 254;
			// control surfaces
			Vector2 center = new Vector2(width / 2, height / 2);
			int aileronLength = 150;
			float rollValue = 0;
			if (rollState != StateHandle.Invalid)
				StateManager.GetValue(rollState, out rollValue);
			// Maps roll from −1000..1000 onto 0..150 pixels below the top of the scale at
			// center.Y+50. A roll of 0 gives 75, the midline tick, and 1000 gives 150, the bottom
			// end.
			float rollY1 = center.Y + 50 + ((rollValue + 1000) / 2000) * aileronLength;
			rc.BeginPath();
			rc.AddTriangle(25, rollY1 - 10, 45, rollY1, 25, rollY1 + 10);
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(50, center.Y + 50), new Vector2(50, center.Y + 50 + aileronLength), Color.White, 3);
			rc.DrawLine(new Vector2(40, center.Y + 50), new Vector2(50, center.Y + 50), Color.White, 3);
			rc.DrawLine(new Vector2(40, center.Y + 50 + aileronLength), new Vector2(50, center.Y + 50 + aileronLength), Color.White, 3);
			rc.DrawLine(new Vector2(40, center.Y + 50 + aileronLength / 2), new Vector2(60, center.Y + 50 + aileronLength / 2), Color.White, 3);
			rc.DrawString("AIL", 35, center.Y + 70 + aileronLength, 35, 20, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			// The right aileron is mirrored: a roll of 1000 gives offset 0 at the top and −1000
			// gives 150 at the bottom, so the two aileron pointers move in opposite directions.
			float rollY2 = center.Y + 50 + ((rollValue / 2000) * (-aileronLength) + (aileronLength / 2));
			rc.BeginPath();
			rc.AddTriangle(width - 45, rollY2, width - 25, rollY2 - 10, width - 25, rollY2 + 10);
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(width - 50, center.Y + 50), new Vector2(width - 50, center.Y + 50 + aileronLength), Color.White, 3);
			rc.DrawLine(new Vector2(width - 50, center.Y + 50), new Vector2(width - 40, center.Y + 50), Color.White, 3);
			rc.DrawLine(new Vector2(width - 50, center.Y + 50 + aileronLength), new Vector2(width - 40, center.Y + 50 + aileronLength), Color.White, 3);
			rc.DrawLine(new Vector2(width - 60, center.Y + 50 + aileronLength / 2), new Vector2(width - 40, center.Y + 50 + aileronLength / 2), Color.White, 3);
			rc.DrawString("AIL", width - 70, center.Y + 70 + aileronLength, 35, 20, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			float rudderValue = 0;
			if (rudderState != StateHandle.Invalid)
				StateManager.GetValue(rudderState, out rudderValue);
			float rudderHeight = aileronLength;
			// This fixed rudder row puts the horizontal scale at y 315, the pointer tip on it with
			// its base at y 335, and the label at y 350.
			int rudderTopY = 375;
			// A rudder value of 1000 moves the pointer to center.X−75, the left end of the
			// 150-wide scale, and −1000 moves it to the right end.
			float rudderX = center.X + (rudderValue / 2000 * -aileronLength);
			rc.BeginPath();
			rc.AddTriangle(rudderX - 10, rudderTopY - 40, rudderX, rudderTopY - 60, rudderX + 10, rudderTopY - 40);
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(center.X - rudderHeight / 2, rudderTopY - 60), new Vector2(center.X + rudderHeight / 2, rudderTopY - 60), Color.White, 3);
			rc.DrawLine(new Vector2(center.X - rudderHeight / 2, rudderTopY - 60 - 10), new Vector2(center.X - rudderHeight / 2, rudderTopY - 60 + 10), Color.White, 3);
			rc.DrawLine(new Vector2(center.X, rudderTopY - 60 - 10), new Vector2(center.X, rudderTopY - 60 + 10), Color.White, 3);
			rc.DrawLine(new Vector2(center.X + rudderHeight / 2, rudderTopY - 60 - 10), new Vector2(center.X + rudderHeight / 2, rudderTopY - 60 + 10), Color.White, 3);
			rc.DrawString("RUDDER", center.X - 50, rudderTopY - 25, 100, 20, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			float pitchValue = 0;
			if (pitchState != StateHandle.Invalid)
				StateManager.GetValue(pitchState, out pitchValue);
			// Pitch uses the same mapping as the left aileron. The two triangles meet at the scale
			// from both sides.
			float pitchY = center.Y + 50 + ((pitchValue + 1000) / 2000) * aileronLength;
			rc.BeginPath();
			rc.AddTriangle(center.X - 20, pitchY - 10, center.X, pitchY, center.X - 20, pitchY + 10);
			rc.AddTriangle(center.X + 20, pitchY - 10, center.X, pitchY, center.X + 20, pitchY + 10);
			rc.Stroke(Color.White, 3);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(center.X, center.Y + 50), new Vector2(center.X, center.Y + 50 + aileronLength), Color.White, 3);
			rc.DrawLine(new Vector2(center.X - 10, center.Y + 50), new Vector2(center.X + 10, center.Y + 50), Color.White, 3);
			rc.DrawLine(new Vector2(center.X - 10, center.Y + 50 + aileronLength), new Vector2(center.X + 10, center.Y + 50 + aileronLength), Color.White, 3);
			// The midline tick is drawn in red as the neutral reference, unlike the white end
			// ticks.
			rc.DrawLine(new Vector2(center.X - 10, center.Y + 50 + aileronLength / 2), new Vector2(center.X + 10, center.Y + 50 + aileronLength / 2), Color.Red, 3);
			rc.DrawString("ELEV", center.X - 30, center.Y + 70 + aileronLength, 60, 20, fontDejaVuSansCondensedBold12, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
		}

		/// <summary>
		/// Draws a hydraulic block with fixed text values and brake outlines. It also draws a
		/// larger control-surface diagram scaled to 200 pixels, laid out across the full width and
		/// height, plus flight spoiler pointers.
		/// </summary>
		private static void DrawLowerHydraulicsScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			// titleRect anchors the block. The frame starts 140 pixels to its left and 10 pixels
			// below its top, so the background-filled title box drawn next covers the frame's top
			// edge behind the label.
			Rectangle titleRect = new Rectangle(290, 50, 170, 20);
			rc.DrawRectangle(titleRect.X - 140, titleRect.Y + 10, 450, 125, Color.Transparent, InstrumentUtils.GarminBlue, 3, 8, 8, 8, 8);
			rc.DrawRectangle(titleRect.X, titleRect.Y, titleRect.Width, titleRect.Height, InstrumentUtils.BoeingLCDBackgroundColor, Color.Transparent, 3, 8, 8, 8, 8);
			rc.DrawString("HYDRAULIC", titleRect.X, titleRect.Y, titleRect.Width, titleRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawString("A", titleRect.X + 10, titleRect.Y + 30, 150, titleRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawString("B", titleRect.X + 130, titleRect.Y + 30, 150, titleRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawString("QTY %", titleRect.X - 120, titleRect.Y + 60, 150, titleRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			rc.DrawString("98", titleRect.X + 10, titleRect.Y + 60, 150, titleRect.Height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawString("98", titleRect.X + 130, titleRect.Y + 60, 150, titleRect.Height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawString("PRESS", titleRect.X - 120, titleRect.Y + 100, 150, titleRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			rc.DrawString("2930", titleRect.X + 10, titleRect.Y + 100, 150, titleRect.Height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawString("2930", titleRect.X + 130, titleRect.Y + 100, 150, titleRect.Height, fontDejaVuSansCondensedBold22, Color.White, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			// Moves the anchor down to y 250 for the brake row. The line drawn at mid-title height
			// is again partly hidden by the title box.
			titleRect = new Rectangle(290, 250, 170, 20);
			rc.DrawLine(new Vector2(titleRect.X - 70, titleRect.Y + 10), new Vector2(titleRect.X + 240, titleRect.Y + 10), InstrumentUtils.GarminBlue, 3);
			rc.DrawRectangle(titleRect.X, titleRect.Y, titleRect.Width, titleRect.Height, InstrumentUtils.BoeingLCDBackgroundColor, Color.Transparent, 3, 8, 8, 8, 8);
			rc.DrawString("BRAKE TEMP", titleRect.X, titleRect.Y, titleRect.Width, titleRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawString("L", titleRect.X - 90, titleRect.Y, 10, titleRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawString("R", titleRect.X + 260, titleRect.Y, 10, titleRect.Height, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
			rc.DrawRectangle(130, 330, 10, 40, Color.Yellow, Color.Transparent, 3, 1, 1, 1, 1);
			rc.DrawRectangle(140, 300, 60, 100, InstrumentUtils.BoeingLCDBackgroundColor, InstrumentUtils.GarminBlue, 3, 30, 30, 30, 30);
			rc.DrawLine(new Vector2(200, 350), new Vector2(230, 350), InstrumentUtils.GarminBlue, 3);
			rc.DrawRectangle(280, 330, 10, 40, Color.Yellow, Color.Transparent, 3, 1, 1, 1, 1);
			rc.DrawRectangle(220, 300, 60, 100, InstrumentUtils.BoeingLCDBackgroundColor, InstrumentUtils.GarminBlue, 3, 30, 30, 30, 30);

			rc.DrawRectangle(470, 330, 10, 40, Color.Yellow, Color.Transparent, 3, 1, 1, 1, 1);
			rc.DrawRectangle(480, 300, 60, 100, InstrumentUtils.BoeingLCDBackgroundColor, InstrumentUtils.GarminBlue, 3, 30, 30, 30, 30);
			rc.DrawLine(new Vector2(540, 350), new Vector2(560, 350), InstrumentUtils.GarminBlue, 3);
			rc.DrawRectangle(620, 330, 10, 40, Color.Yellow, Color.Transparent, 3, 1, 1, 1, 1);
			rc.DrawRectangle(560, 300, 60, 100, InstrumentUtils.BoeingLCDBackgroundColor, InstrumentUtils.GarminBlue, 3, 30, 30, 30, 30);

			// control surfaces
			Vector2 center = new Vector2(width / 2, height / 2);
			int aileronLength = 200;
			float rollValue = 0;
			if (rollState != StateHandle.Invalid)
				StateManager.GetValue(rollState, out rollValue);
			// Uses the same roll mapping as the lower screen, over 200 pixels: a roll of 0 lands
			// at 100, the midline.
			float rollY1 = center.Y + 50 + ((rollValue + 1000) / 2000) * aileronLength;
			rc.BeginPath();
			rc.AddTriangle(25, rollY1 - 10, 45, rollY1, 25, rollY1 + 10);
			rc.Fill(InstrumentUtils.GarminBlue);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(50, center.Y + 50), new Vector2(50, center.Y + 50 + aileronLength), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(40, center.Y + 50), new Vector2(60, center.Y + 50), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(40, center.Y + 50 + aileronLength), new Vector2(60, center.Y + 50 + aileronLength), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(40, center.Y + 50 + aileronLength / 2), new Vector2(60, center.Y + 50 + aileronLength / 2), InstrumentUtils.GarminBlue, 3);
			rc.DrawString("AIL", 35, center.Y + 70 + aileronLength, 35, 20, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			float rollY2 = center.Y + 50 + ((rollValue / 2000) * (-aileronLength) + (aileronLength / 2));
			rc.BeginPath();
			rc.AddTriangle(width - 45, rollY2, width - 25, rollY2 - 10, width - 25, rollY2 + 10);
			rc.Fill(InstrumentUtils.GarminBlue);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(width - 50, center.Y + 50), new Vector2(width - 50, center.Y + 50 + aileronLength), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(width - 60, center.Y + 50), new Vector2(width - 40, center.Y + 50), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(width - 60, center.Y + 50 + aileronLength), new Vector2(width - 40, center.Y + 50 + aileronLength), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(width - 60, center.Y + 50 + aileronLength / 2), new Vector2(width - 40, center.Y + 50 + aileronLength / 2), InstrumentUtils.GarminBlue, 3);
			rc.DrawString("AIL", width - 70, center.Y + 70 + aileronLength, 35, 20, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			float rudderValue = 0;
			if (rudderState != StateHandle.Invalid)
				StateManager.GetValue(rudderState, out rudderValue);
			float rudderHeight = aileronLength;
			// The rudder row is placed relative to height: the scale sits 60 pixels above the
			// bottom and the label 25 pixels above it.
			float rudderX = center.X + (rudderValue / 2000) * (-aileronLength);
			rc.BeginPath();
			rc.AddTriangle(rudderX - 10, height - 40, rudderX, height - 60, rudderX + 10, height - 40);
			rc.Fill(InstrumentUtils.GarminBlue);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(center.X - rudderHeight / 2, height - 60), new Vector2(center.X + rudderHeight / 2, height - 60), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X - rudderHeight / 2, height - 70), new Vector2(center.X - rudderHeight / 2, height - 50), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X, height - 70), new Vector2(center.X, height - 50), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X + rudderHeight / 2, height - 70), new Vector2(center.X + rudderHeight / 2, height - 50), InstrumentUtils.GarminBlue, 3);
			rc.DrawString("RUDDER", center.X - 50, height - 25, 100, 20, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			float pitchValue = 0;
			if (pitchState != StateHandle.Invalid)
				StateManager.GetValue(pitchState, out pitchValue);
			float pitchY = center.Y + 50 + ((pitchValue + 1000) / 2000) * aileronLength;
			rc.BeginPath();
			rc.AddTriangle(center.X - 20, pitchY - 10, center.X, pitchY, center.X - 20, pitchY + 10);
			rc.Fill(InstrumentUtils.GarminBlue);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(center.X, center.Y + 50), new Vector2(center.X, center.Y + 50 + aileronLength), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X - 10, center.Y + 50), new Vector2(center.X + 10, center.Y + 50), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X - 10, center.Y + 50 + aileronLength), new Vector2(center.X + 10, center.Y + 50 + aileronLength), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X - 10, center.Y + 50 + aileronLength / 2), new Vector2(center.X + 10, center.Y + 50 + aileronLength / 2), InstrumentUtils.GarminBlue, 3);
			rc.DrawString("ELEV", center.X - 30, center.Y + 70 + aileronLength, 60, 20, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			//flight spoilers
			int spoilerState = 0;
			if (spoilersState != StateHandle.Invalid)
				StateManager.GetValue(spoilersState, out spoilerState);
			bool isOnGround = false;
			if (isOnGroundState != StateHandle.Invalid)
				StateManager.GetValue(isOnGroundState, out isOnGround);

			// The spoilers count as extended for state 1, and for state 2 only while on the
			// ground. Any other state, or state 2 in the air, draws them retracted.
			bool spoilersExtended = false;
			if (spoilerState == 1)
				spoilersExtended = true;
			else if (spoilerState == 2 && isOnGround)
				spoilersExtended = true;
			// With aileronLength 200 the offset is 100 or 0, so the pointer sits either at the
			// bottom or at the top of the 100-long spoiler scale, with no position in between.
			float spoilerYOffset = spoilersExtended ? aileronLength / 2 : 0;
			rc.BeginPath();
			rc.AddTriangle(center.X - 170, center.Y + 50 + spoilerYOffset - 10, center.X - 150, center.Y + 50 + spoilerYOffset, center.X - 170, center.Y + 50 + spoilerYOffset + 10);
			rc.Fill(InstrumentUtils.GarminBlue);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(center.X - 150, center.Y + 50), new Vector2(center.X - 150, center.Y + 50 + aileronLength / 2), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X - 160, center.Y + 50), new Vector2(center.X - 140, center.Y + 50), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X - 160, center.Y + 50 + aileronLength / 2), new Vector2(center.X - 140, center.Y + 50 + aileronLength / 2), InstrumentUtils.GarminBlue, 3);
			rc.DrawString("FLT\nSPLR", center.X - 180, center.Y + 70 + aileronLength / 2, 60, 50, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

			rc.BeginPath();
			rc.AddTriangle(center.X + 150, center.Y + 50 + spoilerYOffset, center.X + 170, center.Y + 50 + spoilerYOffset - 10, center.X + 170, center.Y + 50 + spoilerYOffset + 10);
			rc.Fill(InstrumentUtils.GarminBlue);
			rc.ClosePath(false);
			rc.DrawLine(new Vector2(center.X + 150, center.Y + 50), new Vector2(center.X + 150, center.Y + 50 + aileronLength / 2), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X + 160, center.Y + 50), new Vector2(center.X + 140, center.Y + 50), InstrumentUtils.GarminBlue, 3);
			rc.DrawLine(new Vector2(center.X + 160, center.Y + 50 + aileronLength / 2), new Vector2(center.X + 140, center.Y + 50 + aileronLength / 2), InstrumentUtils.GarminBlue, 3);
			rc.DrawString("FLT\nSPLR", center.X + 120, center.Y + 70 + aileronLength / 2, 60, 50, fontDejaVuSansCondensedBold18, InstrumentUtils.GarminBlue, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
		}

		/// <summary>
		/// Draws two N1 gauges and two EGT gauges in stacked rows and the APU, seatbelt and TCAS
		/// message area. It also draws the TAT readout computed from outside air temperature and
		/// Mach.
		/// </summary>
		private static void DrawUpperScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{
			float engine1Value = 0;
			float engine2Value = 0;
			float engine1TargetValue = 0;
			float engine2TargetValue = 0;
			float engine1EGTValue = 0;
			float engine2EGTValue = 0;
			// All six engine handles are resolved in the same Update block, so checking one guards
			// the reads of all six.
			if (engine1N1State != StateHandle.Invalid)
			{
				StateManager.GetValue(engine1N1State, out engine1Value);
				StateManager.GetValue(engine2N1State, out engine2Value);
				StateManager.GetValue(engine1TargetN1State, out engine1TargetValue);
				StateManager.GetValue(engine2TargetN1State, out engine2TargetValue);
				StateManager.GetValue(engine1EGTState, out engine1EGTValue);
				StateManager.GetValue(engine2EGTState, out engine2EGTValue);
			}


			int y = 32;
			int y2 = 150;
			int offset = 165;
			// The N1 scale is rebuilt on every draw: 0–100 percent over 0–200 degrees, with a
			// single tick at 100. Colors holds exactly one entry to match the single tick.
			n1Info.Colors = new Microsoft.Xna.Framework.Color[] { Microsoft.Xna.Framework.Color.Red };
			n1Info.StartValues = new float[] { 0 };
			n1Info.EndValues = new float[] { 100 };
			n1Info.Ticks = new float[] { 100 };
			n1Info.Labels = new float[] { };
			n1Info.MinValue = 0;
			n1Info.MaxValue = 100;
			n1Info.StartAngle = 0;
			n1Info.EndAngle = 200;
			n1Info.Precision = 1;

			// The EGT ticks at 900 and 1000 take orange and red, index for index. StartValues and
			// EndValues are not set here.
			egtInfo.Colors = new Microsoft.Xna.Framework.Color[] { Microsoft.Xna.Framework.Color.Orange, Microsoft.Xna.Framework.Color.Red };
			egtInfo.Ticks = new float[] { 900, 1000 };
			egtInfo.Labels = new float[] { };
			egtInfo.MinValue = 0;
			egtInfo.MaxValue = 1000;
			egtInfo.StartAngle = 0;
			egtInfo.EndAngle = 200;
			egtInfo.Precision = 1;

			// Scales the fraction by 100: a value of 0.92 shows as 92 and puts the needle at 184
			// degrees, less the 1-degree offset. The target marker goes through the same scaling.
			n1Info.BlueDot = engine1TargetValue * 100;
			n1Info.Value = engine1Value * 100;
			Rectangle instrumentBounds = new Rectangle(380, y, 144, 144);
			DrawGauge(rc, gameTime, instrumentBounds, n1Info);

			n1Info.BlueDot = engine2TargetValue * 100;
			n1Info.Value = engine2Value * 100;
			instrumentBounds = new Rectangle(580, y, 144, 144);
			DrawGauge(rc, gameTime, instrumentBounds, n1Info);

			Rectangle titleRect = new Rectangle(380, y2, 344, 40);
			stringBuilder.Clear().Append("N1");
			rc.DrawString(stringBuilder, ref titleRect, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, VerticalAlignment.Center, HorizontalAlignment.Center);

			y += offset;
			y2 += offset;

			// A BlueDot of −1 suppresses the target marker, because DrawGauge draws it only for
			// values of 0 or more.
			egtInfo.BlueDot = -1;
			egtInfo.Value = engine1EGTValue;
			instrumentBounds = new Rectangle(380, y, 144, 144);
			DrawGauge(rc, gameTime, instrumentBounds, egtInfo);

			egtInfo.BlueDot = -1;
			egtInfo.Value = engine2EGTValue;
			instrumentBounds = new Rectangle(580, y, 144, 144);
			DrawGauge(rc, gameTime, instrumentBounds, egtInfo);

			titleRect = new Rectangle(380, y2, 344, 40);
			stringBuilder.Clear().Append("EGT");
			rc.DrawString(stringBuilder, ref titleRect, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, VerticalAlignment.Center, HorizontalAlignment.Center);

			// The whole message block depends on apuState being resolved. The other handles read
			// inside it come from the same resolve block in Update.
			if (apuState != StateHandle.Invalid)
			{
				StateManager.GetValue(apuState, out int apuStateValue);
				GenericAPU.APUState apuStatus = (GenericAPU.APUState)apuStateValue;

				StateManager.GetValue(isOnGroundState, out bool isOnGround);
				StateManager.GetValue(isOnRunwayState, out bool isOnRunway);
				StateManager.GetValue(seatbeltSignState, out bool seatbelts);
				StateManager.GetValue(noSmokingSignState, out bool noSmoking);
				StateManager.GetValue(strobeLightState, out int strobesSwitch);
				StateManager.GetValue(landingLightState, out int landingSwitch);
				StateManager.GetValue(parkingBrakeState, out bool parkingBrake);
				StateManager.GetValue(verticalSpeedState, out float verticalSpeed);
				StateManager.GetValue(airspeedChangeRateState, out float airspeedRate);
				StateManager.GetValue(altitudeAGLState, out float altitudeAGL);

				{
					Rectangle rect = new Rectangle(20, 20, 420, 340);


					stringBuilder.Clear();
					// Each message line ends with a newline, so the lines stack in the order they
					// are appended.
					if (apuStatus != GenericAPU.APUState.Off)
					{
						if (apuStatus == GenericAPU.APUState.Cooldown)
							stringBuilder.Append("APU COOLDOWN\n");
						else
							stringBuilder.Append("APU RUNNING\n");
					}

					if (seatbelts)
						stringBuilder.Append("SEATBELTS ON\n");

					// Removes the trailing newline so that the bottom-aligned text ends on its
					// last line. For example, "APU RUNNING\nSEATBELTS ON\n" becomes "APU
					// RUNNING\nSEATBELTS ON". An empty buffer is left as it is.
					string text = stringBuilder.ToString();
					if (!string.IsNullOrEmpty(text))
					{
						text = text.Substring(0, text.Length - 1);
						stringBuilder.Clear().Append(text);
					}
					rc.DrawString(stringBuilder, rect.X, rect.Y, rect.Width, rect.Height, fontDejaVuSansCondensedBold13, Color.White, TextFormatFlags.Left | TextFormatFlags.Bottom);

					stringBuilder.Clear();
					// TCAS OFF is drawn top-aligned in orange within the same rectangle, so it
					// shares the area with the bottom-aligned list without overlapping it in the
					// usual case.
					if (isOnGround)
						stringBuilder.Append("TCAS OFF\n");
	
					rc.DrawString(stringBuilder, rect.X, rect.Y, rect.Width, rect.Height, fontDejaVuSansCondensedBold13, Color.Orange, TextFormatFlags.Left | TextFormatFlags.Top);
				}
			}

			//Calculate total air temp for mach
			float oatKelvin = 0;
			// The value read here is passed to CelciusToKelvin, so the code treats it as Celsius
			// despite the variable name.
			if (oatState != StateHandle.Invalid)
				StateManager.GetValue(oatState, out oatKelvin);

			float speedMach = 0;
			if (machSpeedState != StateHandle.Invalid)
			{
				StateManager.GetValue(machSpeedState, out speedMach);
				// Rounds Mach to two decimals before it is used, so 0.784 becomes 0.78.
				speedMach = (float)(System.Math.Round(speedMach * 100d) / 100d);
			}

			rc.DrawString("TAT", 320, 20, 112, 50, fontDejaVuSansCondensedBold14, InstrumentUtils.GarminBlue, TextFormatFlags.Left | TextFormatFlags.Top);
			float staticAirTemp = FlightSimUtils.CelciusToKelvin(oatKelvin);
			// Computes total air temperature as SAT·(1 + 0.2·M²). For example, a static air
			// temperature of 233 K at Mach 0.78 gives 233 × 1.12168 ≈ 261.4 K, which is then
			// converted back to Celsius.
			float totalAirCelsius = FlightSimUtils.KelvinToCelcius(staticAirTemp * 0.2f * speedMach * speedMach + staticAirTemp);

			stringBuilder.Clear();
			if (totalAirCelsius >= 0)
				stringBuilder.Append("+");
			// The cast to long truncates toward zero, so −11.6 shows as −11. The plus sign is
			// added for zero and above, so 0.4 shows as "+0c".
			stringBuilder.AppendDecimal((long)totalAirCelsius, 0);
			stringBuilder.Append("c");

			rc.DrawString(stringBuilder, 367, 15, 112, 50, fontDejaVuSansCondensedBold18, Color.White, TextFormatFlags.Left | TextFormatFlags.Top);
		}

		/// <summary>
		/// Draws the arcs and ticks through RenderCircularScale, then a needle, an optional target
		/// marker and a boxed numeric readout. Value and BlueDot come from the info passed in.
		/// </summary>
		private static void DrawGauge(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
		{
			float drawAngleSpan = (info.EndAngle - info.StartAngle);
			RenderCircularScale(rc, gameTime, instrumentBounds, info);

			// The needle angle is offset by −1 degree before conversion to radians. Its tip lies
			// half the width plus 8 pixels from the center, which is 80 pixels for the 144-pixel
			// boxes used here.
			float angle = (float)MathHelper.ToRadians(ToControlAngle(info.MinValue, info.MaxValue, drawAngleSpan, info.StartAngle, info.Value) - 1f);

			double c = System.Math.Cos(angle);
			double s = System.Math.Sin(angle);

			float x = (float)(instrumentBounds.Center.X + c * (instrumentBounds.Width / 2 + 8));
			float y = (float)(instrumentBounds.Center.Y + s * (instrumentBounds.Width / 2 + 8));

			rc.BeginPath();
			rc.MoveTo(instrumentBounds.Center.X, instrumentBounds.Center.Y);
			rc.LineTo(x, y);
			rc.Stroke(Color.White, 4);
			rc.ClosePath(false);


			// Draws the marker in a frame rotated to the marker angle, so plain x distances act as
			// radii. A line runs from 72 to 80 pixels, then a chevron reaches 88. The two Pops
			// undo the translation and the rotation pushed just before.
			if (info.BlueDot >= 0)
			{
				float markerValue = ToControlAngle(info.MinValue, info.MaxValue, drawAngleSpan, info.StartAngle, info.BlueDot);
				rc.PushTranslation(instrumentBounds.Center.X, instrumentBounds.Center.Y);
				rc.PushRotation(MathHelper.ToRadians(markerValue));
				rc.BeginPath();
				rc.MoveTo(instrumentBounds.Width / 2, 0);
				rc.LineTo(instrumentBounds.Width / 2 + 8, 0);
				rc.LineTo(instrumentBounds.Width / 2 + 16, -8);
				rc.MoveTo(instrumentBounds.Width / 2 + 8, 0);
				rc.LineTo(instrumentBounds.Width / 2 + 16, 8);
				rc.Stroke(InstrumentUtils.GarminGreen, 4);
				rc.ClosePath(false);
				rc.Pop();
				rc.Pop();
			}

			// For a gauge at (380, 32), Center is (452, 104) and markSize.Top is 64. The readout
			// box is then 100×35 at (442, 62), right-aligned, and it extends past the gauge's
			// right edge at 524.
			Rectangle markSize = new Rectangle(instrumentBounds.X, instrumentBounds.Center.Y - 35 - 5, instrumentBounds.Width - 3, 22);

			stringBuilder.Clear();
			stringBuilder.AppendFixedPoint(info.Value, info.Precision);
			Rectangle textRect = new Rectangle(instrumentBounds.Center.X - 10, markSize.Top - 2, 100, 35);
			TextFormatFlags flags = TextFormatFlags.Right;
			rc.DrawRectangle(textRect, Color.Transparent, Color.LightGray, 2, 0);
			rc.DrawString(stringBuilder, textRect.X, textRect.Y, textRect.Width, textRect.Height, fontDejaVuSansCondensedBold18, Color.White, flags | TextFormatFlags.VerticalCenter);
		}

		/// <summary>
		/// Draws one arc per StartValues/EndValues pair on a circle of half the box width, then one
		/// radial tick per Ticks entry. Each tick runs from 2 pixels inside the circle to 13 pixels
		/// outside it.
		/// </summary>
		private static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
		{
			float drawAngleSpan = (info.EndAngle - info.StartAngle);
			for (int i = 0; i < info.StartValues.Length; i++)
			{
				float start = info.StartValues[i];
				float end = info.EndValues[i];
				Color color = Color.White;

				float startAngle = ToControlAngle(info.MinValue, info.MaxValue, drawAngleSpan, info.StartAngle, start);
				float endAngle = ToControlAngle(info.MinValue, info.MaxValue, drawAngleSpan, info.StartAngle, end);
				// Every arc is stroked in white; the Colors array affects only the ticks.
				rc.DrawCircle(instrumentBounds.Center.X, instrumentBounds.Center.Y, instrumentBounds.Width / 2, color, 3, startAngle, endAngle);
			}

			for (int i = 0; i < info.Ticks.Length; i++)
			{
				float tick = info.Ticks[i];
				float angle = ToControlAngle(info.MinValue, info.MaxValue, drawAngleSpan, info.StartAngle, tick);
				// Colors is indexed by tick position, so it needs at least as many entries as
				// Ticks.
				Color color = info.Colors[i];
				rc.PushTranslation(instrumentBounds.Center.X, instrumentBounds.Center.Y);
				rc.PushRotation(MathHelper.ToRadians(angle));

				rc.BeginPath();
				rc.MoveTo(instrumentBounds.Width / 2 - 2, 0);
				rc.LineTo(instrumentBounds.Width / 2 + 13, 0);
				rc.Stroke(color, 4);
				rc.ClosePath(false);

				rc.Pop();
				rc.Pop();
			}
		}

		/// <summary>
		/// Converts a gauge value to an angle in degrees, measured from the same zero as
		/// startAngle.
		/// </summary>
		private static float ToControlAngle(float min, float max, float angleSpan, float startAngle, float value)
		{
			// Clamps the value into [min, max] first, so readings off the scale pin the needle to
			// an end.
			value = System.Math.Max(min, System.Math.Min(max, value));
			// With min at 0, as in every gauge here, this reduces to startAngle +
			// value/max·angleSpan. For example, an EGT of 450 out of 1000 over 200 degrees gives
			// 90 degrees, and an EGT of 1200 is clamped to give 200 degrees.
			return startAngle + (min + (value) / (max - min)) * angleSpan;
		}
	}
}
