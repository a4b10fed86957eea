/*
 * Drives a primary-flight-style standby display in two passes. Create fills the per-handle State
 * with power, page, map and ADIRU bindings. It also rebinds the static fonts, the attitude mask
 * and the aircraft, flight-plan, radio, fuel, autopilot, GPS and wind handles that every instance
 * shares. Update refreshes State from its bindings, runs the power check, times the ADIRU flag
 * and, for the instrument named in the cockpit settings, picks the page from the panel view, then
 * stores State back. Render only reads that stored State: a booted instrument goes through
 * DrawPFDScreen's layered drawing, and any other surface is cleared black.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
	public class BoeingStandby {
		/// <summary>
		/// Copied out of states by value. Besides the power fields it carries the page, nav source,
		/// map range and mode, the timed ADIRU flag and the last flight-plan update time. Every
		/// change must be written back to states[(int)handle].
		/// </summary>
		private struct State {
			public string Name;
			public bool IsOn, IsBooted;
			public double BootTime;
			public int Page;
			public NavSource NavSource;

			public StateHandle MapRangeState { get; internal set; }
			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle MapModeState { get; internal set; }
			public StateHandle PageState;
			public StateHandle[] InputVoltageHandle { get; internal set; }
			public StateHandle[] InputAmpDrawHandle { get; internal set; }
			public float AmpDraw { get; internal set; }
			public float Voltage { get; internal set; }
			public long LastFPLUpdateTime;

			public int Range, MapMode;

			public StateHandle ADIRUState { get; internal set; }
			public bool ADIRU;
		}

		private static System.Text.StringBuilder stringBuilder;

		/// <summary>
		/// Font ids are static, so each Create reloads them for every instance. The drawing code
		/// below also passes literal ids such as 8, 11 and 16.
		/// </summary>
		private static int font6, font7, font8, font10, font11, font12, font13, font14, font16, font18, font22, fontDejaVuSansCondensedBold10, fontRenleLix12;

		private static Texture2D attitudeMask;

		/// <summary>
		/// Bound to fixed global paths in Create, so repeated Creates rebind the same paths and all
		/// instances read the same values.
		/// </summary>
		private static StateHandle
			speedOfSoundState,
			seaLevelAirDensityState,
			airDensityState,
			localTimeState,
			bankState,
			pitchState,
			airspeedState,
			machSpeedState,
			courseState,
			groundspeedState,
			altitudeState,
			altitudeAGLState,
			verticalSpeedState,
			turnRateState,
			headingState,
			trueAirspeedState,
			oatState,
			latitudeState,
			longitudeState,
			airspeedChangeRateState,
			landingGearState,
			landingGearLeverState,
			aoaState,
			mmoState,
			vmoState,
			vsState,
			vs0State,
			vnoState,
			vneState,
			bestglideState,
			vfeState,
			vxState,
			vyState,
			flightplanUpdateTimeState,
			flightPlanRouteState,
			flightPlanCoordinates,
			flightPlanNextWptNameState,
			flightPlanNextWptIndexState,
			flightPlanEtaNextState,
			flightPlanEtaDestState;

		/// <summary>
		/// Index 0 reads Nav1 and index 1 reads Nav2.
		/// </summary>
		private static StateHandle[]
			navNameState,
			navDistanceState,
			navTunedState;

		private static StateHandle
			fuelLeftState,
			fuelRightState,
			fuelCapacityLeftState,
			fuelCapacityRightState,
			fuelLevelLeftState,
			fuelLevelRightState,
			autopilotAltitudeTargetState,
			autopilotHeadingTargetState,
			autopilotHeadingOnState,
			autopilotAltitudeOnState,
			autopilotOnState,
			autopilotSpeedTargetState,
			autopilotSpeedModeState,
			autopilotSpeedOnState,
			autopilotNavOnState,
			gpsDistanceToNextState,
			gpsDesiredTrackState,
			gpsCrossTrackDistanceState,
			gpsBearingState,
			gpsLatitudeState,
			gpsLongitudeState,
			gpsAltitudeState,
			gpsETEToNextState,
			nav1NameState,
			nav1BearingState,
			nav1GlideslopeAngleState,
			nav1LocalizerAngleState,
			nav1CourseState,
			nav1LatitudeState,
			nav1LongitudeState,
			nav1AltitudeState,
			nav1DistanceState,
			nav1FrequencyState,
			windVelocityState,
			windDirectionState;

		private enum Status {
			Off,
			Booting,
			On
		}

		private enum MapMode {
			LS,
			VOR,
			NAV,
			ARC,
			PLAN
		}

		private static State[] states;

		private static double[] fplLatitudes, fplLongitudes;

		private static string[] fplNames;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static BoeingStandby() {
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BoeingStandby() {
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs) {
			// An Invalid handle starts from a blank State. Other handles reuse their slot's
			// previous contents.
			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			state.Name = name;

			stringBuilder = new System.Text.StringBuilder();

			font6 = IFace.LoadFont("DIN_Alternate12");
			font7 = IFace.LoadFont("DejaVuSansMono26");
			font8 = IFace.LoadFont("Helvetica8_MultiWidth");
			font10 = IFace.LoadFont("DejaVuSansCondensedBold25");
			font11 = IFace.LoadFont("DejaVuSans25");
			font12 = IFace.LoadFont("DejaVuSans32");
			font13 = IFace.LoadFont("DejaVuSansCondensedBold15");
			font14 = IFace.LoadFont("HelveticaNeueMed18");
			font16 = IFace.LoadFont("DejaVuSansCondensed29");
			font18 = IFace.LoadFont("DejaVuSans26");
			font22 = IFace.LoadFont("DejaVuSansCondensed30.spritefont");
			fontDejaVuSansCondensedBold10 = IFace.LoadFont("DejaVuSansCondensedBold10");
			fontRenleLix12 = IFace.LoadFont("RenleLix12");

			state.InputVoltageHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];
			state.InputAmpDrawHandle = new StateHandle[PluginApi.Framework.Wasm.UiApi.NumberOfInputs];

			for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
				state.InputVoltageHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/Voltage", name, i, inputs[i]));
				state.InputAmpDrawHandle[i] = StateManager.Bind<float>(string.Format("{0}/Input{1}/{2}/AmpDraw", name, i, inputs[i]));
			}
			// Range and mode share the MapRange prefix, with value and mode suffixes. Update
			// rereads both every frame.
			state.MapRangeState = StateManager.Bind<int>(name + "/MapRange/value");
			state.MapModeState = StateManager.Bind<int>(name + "/MapRange/mode");

			state.IsOnState = StateManager.Bind<bool>(name + "/IsOn");
			state.IsBootedState = StateManager.Bind<bool>(name + "/IsBooted");
			state.PageState = StateManager.Bind<int>(name + "/Page");
			attitudeMask = IFace.LoadTexture("AdiMask.png");

			state.ADIRUState = StateManager.Bind<bool>(name + "/ADIRU");

			speedOfSoundState = StateManager.Bind<float>("AircraftModel/SpeedOfSound");
			seaLevelAirDensityState = StateManager.Bind<float>("AircraftModel/SeaLevelAirDensity");
			airDensityState = StateManager.Bind<float>("AircraftModel/AirDensity");
			localTimeState = StateManager.Bind<double>("Global/LocalTime");
			bankState = StateManager.Bind<float>("Aircraft/Bank");
			pitchState = StateManager.Bind<float>("Aircraft/Pitch");
			airspeedState = StateManager.Bind<int>("Aircraft/Airspeed");
			machSpeedState = StateManager.Bind<string>("Aircraft/MachSpeed");
			courseState = StateManager.Bind<int>("Aircraft/Course");
			groundspeedState = StateManager.Bind<int>("Aircraft/Groundspeed");
			altitudeState = StateManager.Bind<int>("Aircraft/Altitude");
			altitudeAGLState = StateManager.Bind<int>("Aircraft/AltitudeAGL");
			verticalSpeedState = StateManager.Bind<float>("Aircraft/VerticalSpeed");
			turnRateState = StateManager.Bind<double>("Aircraft/TurnRate");
			headingState = StateManager.Bind<float>("Aircraft/Heading");
			trueAirspeedState = StateManager.Bind<float>("Aircraft/TrueAirspeed");
			oatState = StateManager.Bind<float>("Aircraft/OAT");
			latitudeState = StateManager.Bind<double>("Aircraft/Latitude");
			longitudeState = StateManager.Bind<double>("Aircraft/Longitude");
			airspeedChangeRateState = StateManager.Bind<double>("Aircraft/AirspeedChangeRate");
			landingGearState = StateManager.Bind<float>("Aircraft/LandingGear");
			landingGearLeverState = StateManager.Bind<bool>("Aircraft/LandingGearLever");
			aoaState = StateManager.Bind<float>("Aircraft/Angleofattack");
			mmoState = StateManager.Bind<int>("Aircraft/MMO");
			vmoState = StateManager.Bind<int>("Aircraft/VMO");
			vsState = StateManager.Bind<int>("Aircraft/VS");
			vs0State = StateManager.Bind<int>("Aircraft/VS0");
			vnoState = StateManager.Bind<int>("Aircraft/VNO");
			vneState = StateManager.Bind<int>("Aircraft/VNE");
			bestglideState = StateManager.Bind<int>("Aircraft/BestGlide");
			vfeState = StateManager.Bind<int>("Aircraft/VFE");
			vxState = StateManager.Bind<int>("Aircraft/VX");
			vyState = StateManager.Bind<int>("Aircraft/VY");
			flightplanUpdateTimeState = StateManager.Bind<long>("Flightplan/UpdateTime");
			flightPlanRouteState = StateManager.Bind<string>("Flightplan/Route");
			flightPlanCoordinates = StateManager.Bind<string>("Flightplan/Coordinates");
			flightPlanNextWptNameState = StateManager.Bind<string>("Flightplan/NextWptName");
			flightPlanNextWptIndexState = StateManager.Bind<int>("Flightplan/NextWptIteratorIndex");
			flightPlanEtaNextState = StateManager.Bind<int>("Flightplan/Eta/Next");
			flightPlanEtaDestState = StateManager.Bind<int>("Flightplan/Eta/Destination");

			navNameState = new StateHandle[] { StateManager.Bind<string>("Radios/Nav1/Name"), StateManager.Bind<string>("Radios/Nav2/Name") };
			navDistanceState = new StateHandle[] { StateManager.Bind<double>("Radios/Nav1/Distance"), StateManager.Bind<double>("Radios/Nav2/Distance") };
			navTunedState = new StateHandle[] { StateManager.Bind<int>("Radios/Nav1/Tuned"), StateManager.Bind<int>("Radios/Nav2/Tuned") };

			fuelLeftState = StateManager.Bind<int>("Aircraft/Fuel/Left");
			fuelRightState = StateManager.Bind<int>("Aircraft/Fuel/Right");
			fuelCapacityLeftState = StateManager.Bind<int>("Aircraft/Fuel/Left/Capacity");
			fuelCapacityRightState = StateManager.Bind<int>("Aircraft/Fuel/Right/Capacity");
			fuelLevelLeftState = StateManager.Bind<double>("Aircraft/Fuel/Level/Left");
			fuelLevelRightState = StateManager.Bind<double>("Aircraft/Fuel/Level/Right");

			autopilotAltitudeTargetState = StateManager.Bind<int>("Autopilot/AltitudeTarget");
			autopilotHeadingTargetState = StateManager.Bind<int>("Autopilot/HeadingTarget");
			autopilotHeadingOnState = StateManager.Bind<bool>("Autopilot/HeadingOn");
			autopilotAltitudeOnState = StateManager.Bind<bool>("Autopilot/AltitudeOn");
			autopilotOnState = StateManager.Bind<bool>("Autopilot/On");
			autopilotSpeedTargetState = StateManager.Bind<int>("Autopilot/SpeedTarget");
			autopilotSpeedModeState = StateManager.Bind<bool>("Autopilot/SpeedMode");
			autopilotSpeedOnState = StateManager.Bind<bool>("Autopilot/SpeedOn");
			autopilotNavOnState = StateManager.Bind<bool>("Autopilot/NavOn");

			gpsDistanceToNextState = StateManager.Bind<string>("GPS/DistanceToNext");
			gpsDesiredTrackState = StateManager.Bind<int>("GPS/DesiredTrack");
			gpsCrossTrackDistanceState = StateManager.Bind<string>("GPS/CrossTrackDistance");
			gpsBearingState = StateManager.Bind<int>("GPS/Bearing");
			gpsLatitudeState = StateManager.Bind<double>("GPS/Latitude");
			gpsLongitudeState = StateManager.Bind<double>("GPS/Longitude");
			gpsAltitudeState = StateManager.Bind<int>("GPS/Altitude");
			gpsETEToNextState = StateManager.Bind<int>("GPS/ETEToNext");

			nav1NameState = StateManager.Bind<string>("Radios/Nav1/Name");
			nav1BearingState = StateManager.Bind<int>("Radios/Nav1/Bearing");
			nav1GlideslopeAngleState = StateManager.Bind<double>("Radios/Nav1/GlideslopeAngle");
			nav1LocalizerAngleState = StateManager.Bind<double>("Radios/Nav1/LocalizerAngle");
			nav1CourseState = StateManager.Bind<int>("Radios/Nav1/Course");
			nav1LatitudeState = StateManager.Bind<double>("Radios/Nav1/Location/Latitude");
			nav1LongitudeState = StateManager.Bind<double>("Radios/Nav1/Location/Longitude");
			nav1AltitudeState = StateManager.Bind<float>("Radios/Nav1/Location/Altitude");
			nav1DistanceState = StateManager.Bind<double>("Radios/Nav1/Distance");
			nav1FrequencyState = StateManager.Bind<string>("Radios/Nav1/#Frequency");

			windVelocityState = StateManager.Bind<int>("Environment/Wind/Velocity");
			windDirectionState = StateManager.Bind<int>("Environment/Wind/Direction");

			// Zeroed so the stored flight-plan update time starts at 0 for a fresh or reused slot.
			state.LastFPLUpdateTime = 0;

			states[(int)handle] = state;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CheckPowerStatus(ref State state) {
			float voltage = 0.0f;
			float ampDraw = 0.0f;
			for (int i = 0; i < PluginApi.Framework.Wasm.UiApi.NumberOfInputs; i++) {
				float v = state.InputVoltageHandle[i].GetSingle();

				if (v > 0.0f) {
					voltage = v;
					ampDraw += state.InputAmpDrawHandle[i].GetSingle();
				}
			}
			// Two live 28 V inputs drawing 1 A each give voltage 28 and a summed draw of 2, stored
			// as 4.0 when on and 0.3 when off.
			state.AmpDraw = ampDraw * (state.IsOn ? 2.0f : 0.15f);
			state.Voltage = voltage;

			bool inApu = StateManager.Current.Time <= 30 && StateManager.Current.Time >= 0;
			bool powerAvailable = ampDraw > 0.0f && (voltage < 1.5f || voltage > 17.0f || (!StateManager.Current.OnGround && !inApu));

			if (!powerAvailable && state.IsBooted) state.IsBooted = false;

			if (state.IsOn) {
				if (powerAvailable && !state.IsBooted) {
					state.BootTime = StateManager.Current.Time;
					state.IsBooted = true;
				}
			} else {
				if (state.IsBooted) state.IsBooted = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height) {
			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			// IsOn and IsBooted are reloaded from their bindings each frame before the power
			// check, so the check starts from the externally stored flags. The IsBooted it
			// computes is kept only in states, not written to the binding.
			state.IsOn = state.IsOnState.GetBoolean();
			state.IsBooted = state.IsBootedState.GetBoolean();
			state.NavSource = StateManager.Current.NavSource;
			state.Range = state.MapRangeState.GetInt32();
			state.MapMode = state.MapModeState.GetInt32();
			CheckPowerStatus(ref state);

			// This branch runs when the binding differs from the stored timed flag. Turning on
			// jumps to page 2, both locally and in the bound Page state. Turning off stamps
			// BootTime, which is the same field CheckPowerStatus sets and which starts the
			// 22-second window below.
			bool adiru = state.ADIRUState.GetBoolean();
			if (adiru != state.ADIRU) {
                if (adiru)
                {
					state.Page = 2;
                    StateManager.Current.WriteState(state.PageState, 2);
                } else {
					state.BootTime = StateManager.Current.Time;
				}
				state.ADIRU = adiru;
			}
			// state.ADIRU becomes a timed flag: with the binding on it is true only within 1 s of
			// BootTime, and with it off it is true for 22 s. With BootTime 100 and the binding
			// off, it is true at 110 and false at 123. The next frame compares against this timed
			// value. So a binding held on with BootTime older than 1 s counts as a change again
			// and repeats the page-2 write.
			if (adiru) {
				double timeSinceADIRUStart = StateManager.Current.Time - state.BootTime;
				state.ADIRU = timeSinceADIRUStart < 1.0;
			} else {
				double timeSinceADIRUStart = StateManager.Current.Time - state.BootTime;
				state.ADIRU = timeSinceADIRUStart < 22.0;
			}

			// Only the instrument whose Name equals MfdBackgroundSethinstrument follows the panel
			// view. LeftUpper selects page 0, Main and CenterActual select page 1, and RightUpper
			// selects page 2. Body and any other view keep the current page. Each choice is also
			// written to the bound Page state.
			if (state.Name == StateManager.Current.CockpitSettings.MfdBackgroundSethinstrument) {
				switch (StateManager.Current.PanelView) {
					case PanelView.Body: break;
					case PanelView.LeftUpper:
						state.Page = 0;
						StateManager.Current.WriteState(state.PageState, 0);
						break;
					case PanelView.Main:
					case PanelView.CenterActual:
						state.Page = 1;
						StateManager.Current.WriteState(state.PageState, 1);
						break;
					case PanelView.RightUpper:
						state.Page = 2;
						StateManager.Current.WriteState(state.PageState, 2);
						break;
				}
			}

            // Stores the copy so Render and the next Update see this frame's flags, page and
            // timing.
            states[(int)handle] = state;
		}

		#region Render code

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height) {
			// Render runs no power check of its own. It draws from whatever Update last stored, so
			// an Update must come first for current boot state.
			var state = handle == InstrumentHandle.Invalid ? new State() : states[(int)handle];

			if (state.IsBooted) {
				DrawPFDScreen(ref state, rc, gameTime, width, height);
			} else {
                rc.Clear(gameTime, Color.Black, width, height);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DrawPFDScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height) {
			// The design size is 768 square, but the bounds below are raw pixels. Attitude and
			// airspeed both start at x -50, y 64. The altitude box starts 240 px inside the right
			// edge and is 270 wide, so it extends 30 px past that edge.
			const int fullScreenWidth = 768, fullScreenHeight = 768;

			var scaleX = width / ((float)fullScreenWidth);
			var scaleY = height / ((float)fullScreenHeight);

			var fullScreenBounds = new Rectangle(0, 0, width, height);
			var attitudeBounds = new Rectangle(-50, 64, 600, 600);
			var airspeedBounds = new Rectangle(-50, 64, 170, 600);
			var altBounds = new Rectangle(width - 240, 0, 270, 794);

            rc.Clear(gameTime, Color.Black, width, height);


            IFace.FillRectangle(fullScreenBounds, Color.Black);

			// Attitude goes first, so anything the later calls draw lands over the horizon and its
			// mask.
			DrawAttitudeIndicator(ref state, rc, gameTime, ref attitudeBounds);
			RenderAirspeedIndicator(ref state, rc, gameTime, ref airspeedBounds);
			RenderAltimeter(ref state, rc, ref altBounds);
			RenderPFDCompass(ref state, rc);
			RenderGlidePath(ref state, rc, ref fullScreenBounds);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds) {
			// The bar's value d is the GPS time-to-next modulo 60 when the nav source is FMS or
			// AUTO, and the Nav1 glideslope angle otherwise. An ETE of 125 gives d 5.
			var distanceFromTarget = (float)(state.NavSource == NavSource.FMS || state.NavSource == NavSource.AUTO ? gpsETEToNextState.GetInt32() % 60 : nav1GlideslopeAngleState.GetDouble());

			// The bar starts 156 px left of center and 40 px above the bottom, and is 12 px tall.
			// Its width is 156 times |d|·156/10 passed through Utilities.Clamp with bounds 0 and
			// 1. With d 0.05 that gives 0.78 and a 121 px bar, and an |d| of about 0.065 or more
			// reaches 156 px. The red and green channels scale with d.
			IFace.FillRectangle(new Rectangle(fullScreenBounds.Width / 2 - 156, fullScreenBounds.Height - 40, (int)(Utilities.Clamp(0.0f, 1.0f, (Math.Abs(distanceFromTarget) * 156) / 10) * 156), 12), new Color(0 + distanceFromTarget * 100, Math.Abs(distanceFromTarget * 100) / 10, 0, 255));
			// A fixed 6 by 12 grey marker 150 px right of center, independent of d.
			IFace.FillRectangle(new Rectangle(fullScreenBounds.Width / 2 + 150, fullScreenBounds.Height - 40, 6, 12), new Color(128, 128, 128, 255));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds) {
			var bank = bankState.GetSingle();
			var pitch = pitchState.GetSingle();
			var attitudeWidth = bounds.Width;
			var attitudeHeight = bounds.Height;

			// The horizon is rendered off-screen at the bounds' size with a new EarthHorizon each
			// frame. Bank and pitch are read once above and captured by the callback.
			IFace.DrawRenderToTexture(gameTime, bounds.X, bounds.Y, attitudeWidth, attitudeHeight, (textureContext) => {
				var earthHorizon = new EarthHorizon();
				earthHorizon.Draw(textureContext, bank, pitch, attitudeWidth, attitudeHeight);
			});

			// rc is ended before the mask is drawn through IFace and begun again afterwards, so
			// the calls that follow run on a begun context. The mask rectangle sits one pixel
			// lower than the horizon.
			rc.End();

			IFace.Draw(attitudeMask, new Rectangle(bounds.X, bounds.Y + 1, bounds.Width, bounds.Height));
			rc.Begin();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderAirspeedIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds) {
			var kias = airspeedState.GetInt32();
			var speedUnits = StateManager.Current.CockpitSettings.SpeedUnits;
			var speed = kias;
			const int font = 8;

			// Miles per hour multiplies by 1.15078 and truncates, so 100 kt gives 115. Kilometers
			// per hour goes through ConvertKilometerToNauticalMiles. The label below prints kias
			// in every case.
			if (speedUnits == SpeedUnits.KilometersPerHour) {
				speed = MathHelper.ConvertKilometerToNauticalMiles(kias);
			} else if (speedUnits == SpeedUnits.MilesPerHour) {
				speed = (int)(kias * 1.15078f);
			}

			IFace.DrawString(font, "CAS: " + kias, new Vector2(bounds.X - 120, 120), Color.White);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderAltimeter(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds) {
			// Altitude in hundreds of feet as a float: 12,345 becomes 123.45, which DrawAltReel
			// receives.
			var altitude = (altitudeState.GetInt32() / 100.0f);

			var earthhorizon = new EarthHorizon();
			earthhorizon.DrawAltReel(rc, altitude);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font, int scale = 2) {
			var num = (int)(unit);
			var deltaPixel = (float)((unit - num) * (size.Y));
			var width = (int)IFace.MeasureString(font, num.ToString()).X;
			var xpos = numberBounds.Center.X - (int)((width * 1.5) / 2);

			if (!reelStart) deltaPixel = size.Y - deltaPixel;

			IFace.DrawString(font, num.ToString(), new Vector2(xpos - 144, numberBounds.Center.Y - deltaPixel + floating), Color.White);
			IFace.DrawString(font, string.Concat(num + 1), new Vector2(xpos - 144, numberBounds.Center.Y - deltaPixel + size.Y + floating), Color.White);
			IFace.DrawString(font, string.Concat(num - 1), new Vector2(xpos - 144, numberBounds.Center.Y - deltaPixel - size.Y + floating), Color.White);
			IFace.DrawString(font, string.Concat(num - 2), new Vector2(xpos - 144, numberBounds.Center.Y - deltaPixel - 2 * size.Y + floating), Color.White);
			IFace.DrawString(font, string.Concat(num + 2), new Vector2(xpos - 144, numberBounds.Center.Y - deltaPixel + 2 * size.Y + floating), Color.White);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart) {
			// Variant for altitude: the fraction is scaled by half of size.Y and never flipped, so
			// unit 7.5 with size.Y 40 gives num 7 and deltaPixel 10. Widths are measured with font
			// id 11 but drawn with 16, and x moves 10 px left.
			var num = (int)(unit);
			var deltaPixel = (float)((unit - num) * (size.Y * 0.5f));
			var width = (int)IFace.MeasureString(11, num.ToString()).X;
			var xpos = numberBounds.Center.X - (int)((width * 1.5f) / 2);

			IFace.DrawString(16, num.ToString(), new Vector2(xpos - 10, numberBounds.Center.Y - deltaPixel + floating), Color.White);
			IFace.DrawString(16, string.Concat(num + 1), new Vector2(xpos - 10, numberBounds.Center.Y - deltaPixel + size.Y + floating), Color.White);
			IFace.DrawString(16, string.Concat(num - 1), new Vector2(xpos - 10, numberBounds.Center.Y - deltaPixel - size.Y + floating), Color.White);
			IFace.DrawString(16, string.Concat(num - 2), new Vector2(xpos - 10, numberBounds.Center.Y - deltaPixel - 2 * size.Y + floating), Color.White);
			IFace.DrawString(16, string.Concat(num + 2), new Vector2(xpos - 10, numberBounds.Center.Y - deltaPixel + 2 * size.Y + floating), Color.White);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderPFDCompass(ref State state, RenderingContext rc) {
			// Heading is wrapped to 0..360 and truncated. xTick shifts the tick strip 18 px per
			// degree past the last multiple of ten, minus 144, so heading 123 gives -(3·18)-144 =
			// -198.
			var tickHeading = (int)Utilities.Wrap(0.0f, 360.0f, headingState.GetSingle());
			var xTick = -1 * (tickHeading % 10) * 18.0f - (18.0f * 8.0f);
			// Track and course come from the GPS desired track and bearing for FMS or AUTO, and
			// from the Nav1 bearing and course otherwise.
			var groundTrack = state.NavSource == NavSource.FMS || state.NavSource == NavSource.AUTO ? gpsDesiredTrackState.GetInt32() : nav1BearingState.GetInt32();
			var groundTrackCourse = state.NavSource == NavSource.FMS || state.NavSource == NavSource.AUTO ? gpsBearingState.GetInt32() : nav1CourseState.GetInt32();
			var slideVal = -273.0f + ((float)headingState.GetSingle()) * 17.3f;
			var heading = headingState.GetSingle().ToString("000");

			var heading2 = ((int)Utilities.Wrap(0.0f, 360.0f, headingState.GetSingle())).ToString("000");
			// 19 px for each degree of fraction dropped by truncation: heading 123.4 gives
			// 19·(123-123.4) = -7.6.
			var hdgOffset = 19 * ((int)Utilities.Wrap(0.0f, 359.0f, headingState.GetSingle()) - headingState.GetSingle());

			var reelRotation = slideVal / 360.0f; //how much we have scrolled in total
			// 358 / 20 is integer division and equals 17, so the reel repeats every 17 units.
			// Heading 90 gives slideVal 1284, reelRotation 3.567, reelUnit 3.567 and deltaPixel
			// about 271.
			var reelUnit = reelRotation % (358 / 20);
			var deltaPixel = reelUnit * 19.0f * 4;
		}

		#endregion
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle) {
			// Resets the slot to a default State, dropping its bindings and timing. The static
			// handles, fonts and mask remain.
			states[(int)handle] = default;
		}


		private static readonly float[] degrees = new float[] { 0, 25, 45, 90, 135, 160 };

		/// <summary>
		/// Paired by index with vsOutputValues, nine entries each, with inputs ascending from -4000
		/// to 4000. -500 pairs with -0.2223 and 2000 with 0.6629.
		/// </summary>
		private static readonly float[] vsInputValues = new float[] { -4000, -3500, -1700, -500, 500, 1500, 2000, 3600, 4000 };

		private static readonly float[] vsOutputValues = new float[] { -1.01f, -0.9244f, -0.5926f, -0.2223f, 0.1709f, 0.5076f, 0.6629f, 0.9382f, 1.0536f };

		private static float altmeterVal = 232;


		/// <summary>
		/// twentyDigits maps keys 0..4 to the first five builders and -1 to the empty one. It holds
		/// the same instances, so changing a builder through either collection changes both.
		/// </summary>
		private static readonly StringBuilder[] digits = {
				new StringBuilder("0"),
				new StringBuilder("1"),
				new StringBuilder("1 2"),
				new StringBuilder("1 2 3"),
				new StringBuilder("2 3"),
				new StringBuilder("")
			};


		private static readonly Dictionary<int, StringBuilder> twentyDigits = new Dictionary<int, StringBuilder>{
				{ 0, digits[0] },
				{ 1, digits[1] },
				{ 2, digits[2] },
				{ 3, digits[3] },
				{ 4, digits[4] },
				{ -1, digits[5] }
			};
	}
}
