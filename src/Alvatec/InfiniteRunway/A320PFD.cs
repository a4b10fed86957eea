/*
 * Primary display class whose static StateHandle fields cover air data, attitude, speed limits,
 * flight plan, fuel, autopilot, GPS, NAV1 and wind, with one handle per value shared by every
 * instance. Each instance's own data sits in the internal State struct inside the static states
 * array. Besides Create, Destroy, Update and Render there are private drawing helpers: the
 * screen-level ones take the State by ref together with a RenderingContext, GameTime and size, and
 * the panel-level ones take bounds as a ref Rectangle. Font ids, an attitude mask texture, lookup
 * arrays and flight-plan arrays are static too, so all instances share them.
 */
namespace Alvatec.InfiniteRunway
{
	using System;
	using System.Text;
	using System.Runtime.CompilerServices;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Alvatec.Framework;

	public static class A320PFD
	{
		/// <summary>
		/// These handles are class-wide, unlike IsOnState, IsBootedState and PageState, which each
		/// State holds for itself.
		/// </summary>
		static StateHandle speedOfSoundState;
		static StateHandle seaLevelAirDensityState;
		static StateHandle airDensityState;
		static StateHandle localTimeState;
		static StateHandle bankState;
		static StateHandle pitchState;
		static StateHandle airspeedState;
		static StateHandle machSpeedState;
		static StateHandle courseState;
		static StateHandle groundspeedState;
		static StateHandle altitudeState;
		static StateHandle altitudeAGLState;
		static StateHandle verticalSpeedState;
		static StateHandle turnRateState;
		static StateHandle headingState;
		static StateHandle trueAirspeedState;
		static StateHandle oatState;
		static StateHandle latitudeState;
		static StateHandle longitudeState;
		static StateHandle airspeedChangeRateState;
		static StateHandle isOnGroundState;
		static StateHandle mmoState;
		static StateHandle vmoState;
		/// <summary>
		/// Speed-limit handles are grouped here, from vs through vy.
		/// </summary>
		static StateHandle vsState;
		static StateHandle vs0State;
		static StateHandle vnoState;
		static StateHandle vneState;
		static StateHandle bestglideState;
		static StateHandle vfeState;
		static StateHandle vxState;
		static StateHandle vyState;
		/// <summary>
		/// flightPlanCoordinates drops the State suffix the other flight-plan handles use.
		/// </summary>
		static StateHandle flightplanUpdateTimeState;
		static StateHandle flightPlanRouteState;
		static StateHandle flightPlanCoordinates;
		static StateHandle flightPlanNextWptNameState;
		static StateHandle flightPlanNextWptIndexState;

		/// <summary>
		/// Left and right pairs for fuel amount, capacity and level.
		/// </summary>
		static StateHandle fuelLeftState;
		static StateHandle fuelRightState;
		static StateHandle fuelCapacityLeftState;
		static StateHandle fuelCapacityRightState;
		static StateHandle fuelLevelLeftState;
		static StateHandle fuelLevelRightState;

		/// <summary>
		/// Targets for altitude, heading and speed, plus on flags for each mode, for NAV and for
		/// the autopilot as a whole.
		/// </summary>
		static StateHandle autopilotAltitudeTargetState;
		static StateHandle autopilotHeadingTargetState;
		static StateHandle autopilotHeadingOnState;
		static StateHandle autopilotAltitudeOnState;
		static StateHandle autopilotOnState;
		static StateHandle autopilotSpeedTargetState;
		static StateHandle autopilotSpeedModeState;
		static StateHandle autopilotSpeedOnState;
		static StateHandle autopilotNavOnState;

		/// <summary>
		/// GPS values, each held in its own handle.
		/// </summary>
		static StateHandle gpsDistanceToNextState;
		static StateHandle gpsDesiredTrackState;
		static StateHandle gpsCrossTrackDistanceState;
		static StateHandle gpsBearingState;
		static StateHandle gpsLatitudeState;
		static StateHandle gpsLongitudeState;
		static StateHandle gpsAltitudeState;
		static StateHandle gpsETEToNextState;

		/// <summary>
		/// NAV1 values, each held in its own handle.
		/// </summary>
		static StateHandle nav1NameState;
		static StateHandle nav1BearingState;
		static StateHandle nav1GlideslopeAngleState;
		static StateHandle nav1LocalizerAngleState;
		static StateHandle nav1CourseState;
		static StateHandle nav1LatitudeState;
		static StateHandle nav1LongitudeState;
		static StateHandle nav1AltitudeState;
		static StateHandle nav1DistanceState;
		static StateHandle nav1FrequencyState;

		/// <summary>
		/// Wind is held as a velocity handle and a direction handle.
		/// </summary>
		static StateHandle windVelocityState;
		static StateHandle windDirectionState;

		static State[] states;

		/// <summary>
		/// Static, so every instance shares one text buffer.
		/// </summary>
		static StringBuilder stringBuilder;

		/// <summary>
		/// Font ids kept as ints; the numeric suffixes run from 6 to 22, with 9, 15, 17 and 19 to
		/// 21 absent.
		/// </summary>
		static int fontDejaVuSansCondensedBold6;
		static int fontDejaVuSansCondensedBold7;
		static int fontDejaVuSansCondensedBold8;
		static int fontDejaVuSansCondensedBold10;
		static int fontDejaVuSansCondensedBold11;
		static int fontDejaVuSansCondensedBold12;
		static int fontDejaVuSansCondensedBold13;
		static int fontDejaVuSansCondensedBold14;
		static int fontDejaVuSansCondensedBold16;
		static int fontDejaVuSansCondensedBold18;
		static int fontDejaVuSansCondensedBold22;

		/// <summary>
		/// An XNA Texture2D held statically, so all instances share one mask.
		/// </summary>
		static Texture2D attitudeMask;
		/// <summary>
		/// Two separate arrays, so any code that pairs them by index depends on both having the
		/// same length.
		/// </summary>
		static float[] vsInputValues;
		static float[] vsOutputValues;

		/// <summary>
		/// Kept as three separate arrays, so an index only refers to one consistent entry if all
		/// three are filled together.
		/// </summary>
		static double[] fplLatitudes;
		static double[] fplLongitudes;
		static string[] fplNames;

		/// <summary>
		/// A field initializer, so these 13 ascending values from 0 to 360 are in place before the
		/// static constructor body runs.
		/// </summary>
		static float[] degrees = new float[13]
		{ 
			0, 30, 56, 76, 90, 
			104, 124, 150, 180, 
			210, 236, 256, 360 
		};

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{

		}

		/// <summary>
		/// Update and Render share the same parameter list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{

		}

		/// <summary>
		/// Takes the State by ref, so power flag changes land in the caller's variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CheckPowerStatus(ref State state)
		{
		}

		/// <summary>
		/// The screen-level helpers take the whole State by ref along with GameTime and the pixel
		/// size.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DrawMapScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderCompass(ref State state, RenderingContext rc, int width, int height)
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DrawPFDScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height)
		{

		}
		/// <summary>
		/// Rectangle is a struct, so passing it by ref avoids a copy and also lets the callee
		/// change the caller's bounds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DrawTopPanel(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderGlidePath(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderVerticalSpeed(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderAltimeter(ref State state, RenderingContext rc, ref Rectangle fullScreenBounds)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderHeadingIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle allBounds)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderAirspeedIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
		{

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DrawAttitudeIndicator(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
		{

		}

		/// <summary>
		/// numberBounds and size are passed by value, so any change to them stays inside the call,
		/// and the font id is chosen by the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderReelNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart, int font)
		{

		}

		/// <summary>
		/// Same as RenderReelNumber but without a font parameter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderReelAltitudeNumber(RenderingContext rc, double unit, float floating, Vector2 size, Rectangle numberBounds, bool reelStart)
		{
		}

		/// <summary>
		/// Runs once before the class is first used, after the degrees field initializer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static A320PFD()
		{

		}

		/// <summary>
		/// Internal, where the other instruments' State structs are private, so other code in the
		/// assembly can name this type.
		/// </summary>
		internal struct State
		{
			public string Name;
			public bool IsOn;
			public double BootTime;
			public bool IsBooted;
			public int Page;
			/// <summary>
			/// A long, where BootTime is a double.
			/// </summary>
			public long LastFPLUpdateTime;

			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			public StateHandle PageState;
			public NavSource NavSource;
			/// <summary>
			/// Range and MapMode are plain ints kept beside the MapRangeState and MapModeState
			/// handles.
			/// </summary>
			public int Range;
			public int MapMode;

			public StateHandle MapRangeState
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}

			public StateHandle MapModeState
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}

			public StateHandle[] InputVoltageHandle
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}
			public StateHandle[] InputAmpDrawHandle
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}
			public float AmpDraw
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}
			public float Voltage
			{
				get;
				[MethodImpl(MethodImplOptions.NoInlining)]
				internal set;
			}
		}

		/// <summary>
		/// Named values 0 to 4; State.MapMode is an int, so it needs a cast to this enum, and a
		/// value outside 0 to 4 has no named member.
		/// </summary>
		enum MapMode
		{
			LS = 0,
			VOR = 1,
			NAV = 2,
			ARC = 3,
			PLAN = 4,
		}
	}
}
