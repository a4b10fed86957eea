/*
 * Static instrument class that keeps a State per instrument in the shared states array, with
 * Create, Update, Render, Destroy and a by-ref CheckPowerStatus. DrawPanel and DrawAltimeter, by
 * contrast, take the State by value, so they work on a copy and anything they write to it does not
 * reach the array. Each State carries a Side number and an AutopilotSectionState handle, and the
 * nested Section and Status enums give names to small integer values.
 */
namespace Alvatec.InfiniteRunway
{
	using Alvatec.Framework;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using System.Runtime.CompilerServices;
	using System.Text;

	public static class A350EFISCP
	{
		static StringBuilder stringBuilder;

		static State[] states;

		/// <summary>
		/// Font ids shared by all instances; the suffixes match the DejaVu set in A320PFD, from 6
		/// to 22.
		/// </summary>
		static int font6;
		static int font7;
		static int font8;
		static int font10;
		static int font11;
		static int font12;
		static int font13;
		static int font14;
		static int font16;
		static int font18;
		static int font22;

		/// <summary>
		/// A separate font id outside the numbered set.
		/// </summary>
		static int fontRenleLix12;

		/// <summary>
		/// Two further font ids, a full-size one and a small one.
		/// </summary>
		static int fontLcd;
		static int fontLcdSmall;

		/// <summary>
		/// Runs once, before the first use of any member of the class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static A350EFISCP()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CheckPowerStatus(ref State state)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
		{
		}

		/// <summary>
		/// The bounds come in by ref but the State comes in by value, so changes to the bounds
		/// reach the caller and changes to the state do not.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DrawPanel(RenderingContext rc, ref Rectangle mainPanelBounds, State state)
		{

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DrawAltimeter(RenderingContext rc, ref Rectangle altimeterBounds, State state)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle)
		{

		}

		private struct State
		{
			public string Name;
			public bool IsOn;
			public double BootTime;
			public bool IsBooted;

			public StateHandle IsOnState;
			public StateHandle IsBootedState;
			/// <summary>
			/// A per-instance handle, unlike the class-wide fonts.
			/// </summary>
			public StateHandle AutopilotSectionState;
			/// <summary>
			/// A plain int with no enum, so the range of values it can take is not limited by its
			/// type.
			/// </summary>
			public int Side;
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
		/// SpeedHdg is 0 and AltVs is 1.
		/// </summary>
		enum Section
		{
			SpeedHdg = 0,
			AltVs = 1,
		}

		/// <summary>
		/// Only Off is given a value; Booting and On follow implicitly as 1 and 2.
		/// </summary>
		enum Status
		{
			Off = 0,
			Booting,
			On,
		}
	}
}
