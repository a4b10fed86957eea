/*
 * Static instrument class that keeps a State per instrument in the shared states array, with
 * Create, Destroy, Update, Render and a by-ref CheckPowerStatus. The zulu time and flight time
 * handles are static, so all instances read them through the same handles, while each State has
 * its own on and booted handles. The font ids and a single StringBuilder are also shared
 * class-wide.
 */
namespace Alvatec.InfiniteRunway
{
	using System.Text;
	using System.Runtime.CompilerServices;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Alvatec.Framework;

	public static class A320Timer
	{

		/// <summary>
		/// One zulu time handle and one flight time handle for the whole class.
		/// </summary>
		static StateHandle zuluTimeState;
		static StateHandle flightTimeState;
		static State[] states;
		/// <summary>
		/// Two int ids declared in one statement; labelFont sits apart from them.
		/// </summary>
		static int font, lcd;
		static StringBuilder stringBuilder;
		static int labelFont;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Create(InstrumentHandle handle, string name, string[] inputs)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Destroy(InstrumentHandle handle)
		{
		}

		/// <summary>
		/// The by-ref parameter lets changes to the power flags reach the entry in states.
		/// </summary>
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		static A320Timer()
		{

		}

		/// <summary>
		/// Private to A320Timer and holds only power and boot data, with no page or mode field.
		/// </summary>
		private struct State
		{
			public string Name;
			public bool IsOn;
			public double BootTime;
			public bool IsBooted;

			public StateHandle IsOnState;
			public StateHandle IsBootedState;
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
	}



}
